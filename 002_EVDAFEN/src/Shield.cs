using UnityEngine;

/// <summary>
/// A shield pickup: while shown, touching it restores the vessel's shield and hides it.
/// </summary>
public class Shield : MonoBehaviour
{
	private bool _visible = true;

	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}

	private void SetVisible(bool pVisible)
	{
		_visible = pVisible;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = pVisible;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (_visible && other.CompareTag(Constants.TagPlayer) && World.vessel.TriggerGiveShield())
		{
			Hide();
		}
	}
}
