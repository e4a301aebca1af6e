/*
 * Adds a body label to the confirm dialog, set either from a string ID (uppercased, wrapped at 23)
 * or as raw text.
 */
using System;
using GameCenterPlugin;
using UnityEngine;

public class Alert : ConfirmScreen {
	public GameObject lblBody;
	
	public void SetBody(string stringID) 
	{
		string strRep = Language.Get(stringID).ToUpper();
		lblBody.GetComponent<SimpleText>().SetText(WordWrap.Wrap(strRep, 23));
	}
	
	public void SetBodyText(string str) 
	{
		lblBody.GetComponent<SimpleText>().SetText(str);
	}
}
