/*
 * Unity component that holds one scene object assigned from outside.
 */
using UnityEngine;
using Prime31;


public class FacebookGUIManager : MonoBehaviourGUI
{
	/// <summary>
	/// Public, so Unity serializes it and the Inspector can set it.
	/// </summary>
	public GameObject cube;
}
