/*
 * On Start, gives each active MeshRenderer object under this one, including itself, a
 * MeshDistortion unless it already has one.
 */
using UnityEngine;

public class MeshDistortionParent : MonoBehaviour {

	void Start()
	{
		foreach(var mr in GetComponentsInChildren<MeshRenderer>())
		{
			if (mr.gameObject.GetComponent<MeshDistortion>() == null)
				mr.gameObject.AddComponent<MeshDistortion>();
		}
	}
}
