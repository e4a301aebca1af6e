using UnityEngine;

/// <summary>
/// Our qualeVex implementation doesn't support handling the Android Back Button, so we add the mechanism here.
/// </summary>
public class AndroidEvents : MonoBehaviour {
    
    public delegate void HandlerDelegate();
    public static event HandlerDelegate BackButtonReleased;

	/// <summary>
	/// On Android the back key arrives as Escape. The event fires once, on the frame the key is
	/// released, and only while this component is active in a scene.
	/// </summary>
	private void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
		    if (BackButtonReleased != null) BackButtonReleased();
		}
	}
}
