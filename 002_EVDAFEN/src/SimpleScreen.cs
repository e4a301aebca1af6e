/*
 * Holds four button slots and a title label for subclasses to wire.
 */
using UnityEngine;

public class SimpleScreen : MonoBehaviour {
	public GameObject btn0;
	public GameObject btn1;
	public GameObject btn2;
	public GameObject btn3;
	public GameObject lblTitle;

    public delegate void HandlerDelegate();
}
