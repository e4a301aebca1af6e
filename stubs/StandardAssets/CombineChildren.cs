// Stand-in for Unity's standard-assets CombineChildren script, which merges the meshes of its
// children into one to batch their drawing. Nothing is drawn here: on Start it only leaves a
// renderer on its object that shares its children's material, as the merged mesh does; the level
// loader adds it to its batch parents and ParallaxLayer fades that material.
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
    void Start()
    {
        foreach (Renderer child in GetComponentsInChildren<Renderer>())
        {
            if (child.gameObject == gameObject || child.sharedMaterial == null) continue;
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = child.sharedMaterial;
            return;
        }
    }
}
