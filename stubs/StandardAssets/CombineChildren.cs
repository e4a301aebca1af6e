// Stand-in for Unity's standard-assets CombineChildren script, which merges the meshes of its
// children into one to batch their drawing. Nothing is drawn here, so it does nothing; the level
// loader adds it to its batch parents and ParallaxLayer looks it up (finding no renderer on it).
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
}
