/*
 * A two-state toggle widget. A tap on either side button flips one boolean, relabels the value
 * text with the on or off string ID, raises EventValueChanged with the new value and replays a
 * short letter-spacing animation. Init supplies the starting value and the three string IDs;
 * without it the value starts false and the labels are "ON" and "OFF". Enabled gates both buttons
 * and shows the Overlay while disabled, and Start reapplies it so the overlay matches the stored
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlipperButton : MonoBehaviour {
	public GameObject Title;
	public GameObject Value;
	public GameObject ButtonLeft;
	public GameObject ButtonRight;
	public GameObject Overlay;

    public delegate void HandlerDelegate(bool value);
    public event HandlerDelegate EventValueChanged;

	private bool _value;
    private string _on = "ON";
    private string _off = "OFF";
    private bool _enabled = true;
    public bool LastTapWasLeft;
	
    /// <summary>
    /// -19 plus the 12 added over the animation ends at -7, so the text springs back to its normal
    /// spacing.
    /// </summary>
    const float originalSpacing = -7;
    const float zeroSpacing = -19;
	// Use this for initialization
	void Start () {
		ButtonLeft.GetComponent<SimpleButton>().ButtonUpEvent += OnToggleLeft;
		ButtonRight.GetComponent<SimpleButton>().ButtonUpEvent += OnToggleRight;

		foreach (var sprite in GetComponentsInChildren<tk2dSprite>()) {
			Align(sprite.gameObject);
		}
        Enabled = _enabled;
	}

	private void Align(GameObject go) {
		var pos = go.transform.position;
		// Snaps to the nearest half unit: x = 3.26 doubles to 6.52, rounds to 7 and halves to 3.5.
		pos.x = Mathf.Round(pos.x * 2) * 0.5f;
		pos.y = Mathf.Round(pos.y * 2) * 0.5f;
		go.transform.position = pos;
	}

    public void UseTitleOnly() {
        ButtonLeft.SetActive(false);
        ButtonRight.SetActive(false);
        foreach(var sprite in GetComponentsInChildren<tk2dSprite>()) {
            sprite.gameObject.renderer.enabled = false;
        }
        Value.SetActive(false);
        // Turned back on after the loop above, which may have hidden it along with every other
        // child sprite.
        Title.renderer.enabled = true;

        Title.transform.Translate(Vector3.down * 28);

    }

    public bool Enabled { 
		get { return _enabled; }
		set { 
			_enabled = value;
			ButtonLeft.GetComponent<SimpleButton>().enabled = value;
			ButtonRight.GetComponent<SimpleButton>().enabled = value;
			Overlay.renderer.enabled = !value; 
		}
	}

	public void Init(bool value, string onStringID, string offStringID, string titleStringID) {
		_value = value;
        _on = onStringID;
        _off = offStringID;
		Title.GetComponent<SimpleText>().SetStringID(titleStringID);
		if(_value) Value.GetComponent<SimpleText>().SetStringID(_on);
		else Value.GetComponent<SimpleText>().SetStringID(_off);
    }

	private void OnToggleLeft(SimpleButton source)
	{
		OnToggle(true);
	}

	private void OnToggleRight(SimpleButton source)
	{
		OnToggle(false);
	}

	private void OnToggle(bool isLeft)
	{
		// Both sides flip the same value; only LastTapWasLeft records which side was tapped.
		_value = !_value;
		LastTapWasLeft = isLeft;
		
		if(_value)
			Value.GetComponent<SimpleText>().SetStringID(_on);
		else
			Value.GetComponent<SimpleText>().SetStringID(_off);

        if (EventValueChanged != null)
            EventValueChanged(_value);

		
		// Stopping by name first makes a quick second tap restart the animation from -19 instead
		// of running two at once.
		StopCoroutine("AnimateSpacing");
		StartCoroutine("AnimateSpacing");
	}

	IEnumerator AnimateSpacing() {
		float begin = Time.realtimeSinceStartup;
		float duration = 0.2f;
		while(begin + duration > Time.realtimeSinceStartup) {
			float elapsed = Time.realtimeSinceStartup - begin;
			float percent = elapsed/duration;
            Value.GetComponent<SimpleText>().Spacing = zeroSpacing + 12 * percent;
			yield return null;
		}
        Value.GetComponent<SimpleText>().Spacing = originalSpacing;
	}
	
}
