using UnityEngine;

/// <summary>
/// Stretches this object's renderer so it covers exactly what HudCamera sees.
/// </summary>
public class ScaleToScreen : MonoBehaviour
{
    // Scales an object to fit the whole screen
    // Useful for back walls and the like.

    public Camera HudCamera;

    // Use this for initialization
    void Start()
    {
        UpdateScale();
    }

    void UpdateScale()
    {
        // Reset to unit scale first so bounds give the unscaled size; without it each call would
        // compound the previous scale.
        transform.localScale = Vector3.one;
        Vector3 transformSize = renderer.bounds.size;
        
        Vector3 startPosition = HudCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 endPosition = HudCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector2 screenSize = new Vector2(endPosition.x - startPosition.x, endPosition.y - startPosition.y);

        // Z stays 1; a zero-size renderer axis would divide by zero here.
        transform.localScale = new Vector3(screenSize.x / transformSize.x, screenSize.y / transformSize.y, 1);
    }
}
