// Stand-in for 2D Toolkit's text mesh: keeps its text, colour, letter spacing and character scale.
// Commit() would rebuild the mesh in Unity; here nothing is drawn, so it does nothing. The object
// gets a MeshRenderer, as with tk2d, since callers hide texts through renderer.enabled.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    public string text = string.Empty;
    public Color color = Color.white;
    public float spacing;
    public Vector3 charScale = Vector3.one;

    public void Commit()
    {
    }
}
