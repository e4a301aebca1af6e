/*
 * Turns a SimpleScreen into a yes/no dialog. btn0 shows the yes string ID and raises EventYES on
 * release, btn1 shows the no ID and raises EventNO, and Escape also raises EventNO.
 */
using UnityEngine;

public class ConfirmScreen : SimpleScreen 
{
	/// <summary>
	/// Default label IDs applied in Start; SetYes and SetNo replace them and relabel the button
	/// immediately.
	/// </summary>
	private string _yesID = "YES";
	private string _noID = "NO";
	void Start () 
	{
		btn0.GetComponentInChildren<SimpleText>().SetStringID(_yesID);
		btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => { EventYES.Invoke(); };
		
		btn1.GetComponentInChildren<SimpleText>().SetStringID(_noID);
		btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => { EventNO.Invoke(); };
	}
	
	public void SetTitle(string stringID)
	{
		lblTitle.GetComponentInChildren<SimpleText>().SetStringID(stringID);
	}

	public void SetTitleText(string str)
	{
		lblTitle.GetComponentInChildren<SimpleText>().SetText(str);
	}

	public void SetYes(string stringID) 
	{
		_yesID = stringID;
		btn0.GetComponentInChildren<SimpleText>().SetStringID(_yesID);
	}
	
	public void SetNo(string stringID) 
	{
		_noID = stringID;
		btn1.GetComponentInChildren<SimpleText>().SetStringID(_noID);
	}
	
	public event SimpleScreen.HandlerDelegate EventYES;
	public event SimpleScreen.HandlerDelegate EventNO;
	
	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			EventNO.Invoke();
		}
	}
	
}
