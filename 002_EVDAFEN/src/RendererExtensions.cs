using UnityEngine;

public static class RendererExtensions
{
	/// <summary>
	/// Shows or hides every renderer on the component's object and its children.
	/// </summary>
	public static void SetRenderersEnabled(this Component pComponent, bool pEnabled)
	{
		foreach (Renderer r in pComponent.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = pEnabled;
		}
	}
}
