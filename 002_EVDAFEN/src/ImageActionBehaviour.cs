using UnityEngine;

/// <summary>
/// The HUD's full-screen image; while one runs (Hud.ImageActionRunning) a tap does not pause.
/// </summary>
public class ImageActionBehaviour : MonoBehaviour
{
}
