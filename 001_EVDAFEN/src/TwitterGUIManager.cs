/*
 * Empty subclass of MonoBehaviourGUI that adds no fields or methods.
 */
using UnityEngine;
using Prime31;


public class TwitterGUIManager : MonoBehaviourGUI
{
}
