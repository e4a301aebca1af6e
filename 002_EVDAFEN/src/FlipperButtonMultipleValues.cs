/*
 * A left/right selector that cycles through a list of labels, wrapping at both ends. It shows the
 * current label, reports the new index through EventValueChanged, and briefly animates the label's
 * letter spacing. Init must run before either button is pressed, because the label list is only
 * set there.
 */
using UnityEngine;
using System.Collections;

public class FlipperButtonMultipleValues : MonoBehaviour {
	public GameObject		Title;
	public GameObject		Value;
	public GameObject		ButtonLeft;
	public GameObject		ButtonRight;
	public GameObject		Overlay;

	private const float originalSpacing = -7.0f;
	private const float zeroSpacing = -19.0f;

	private string[]		_names;
	private int				_currentIndex;

	private bool			_enabled = true;

	public event HandlerDelegate		EventValueChanged;
	public delegate void HandlerDelegate(int value);

	// Use this for initialization
	void Start () {
		ButtonLeft.GetComponent<SimpleButton>().ButtonUpEvent += OnLeft;
		ButtonRight.GetComponent<SimpleButton>().ButtonUpEvent += OnRight;

		foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>())
		{
			Align(sprite.gameObject);
		}

		// Re-applies the stored flag so the buttons and overlay match any Enabled value assigned
		// before Start ran.
		Enabled = _enabled;
	}

	void Align(GameObject go)
	{
		Vector3 pos = go.transform.position;
		// Snaps to the nearest half unit, e.g. 3.3 becomes Round(6.6) * 0.5 = 3.5.
		pos.x = Mathf.Round(pos.x * 2) * 0.5f;
		pos.y = Mathf.Round(pos.y * 2) * 0.5f;
		go.transform.position = pos;
	}

	public bool Enabled
	{
		get
		{
			return _enabled;
		}
		set
		{
			_enabled = value;

			ButtonLeft.GetComponent<SimpleButton>().enabled = value;
			ButtonRight.GetComponent<SimpleButton>().enabled = value;

			Overlay.renderer.enabled = !value;
		}
	}

	/// <summary>
	/// pCurrentKeyValue must be a valid index into pNames; it is used unchecked.
	/// </summary>
	public void Init(int pCurrentKeyValue, string[] pNames, string titleStringID)
	{
		_currentIndex = pCurrentKeyValue;
		_names = pNames;
		Title.GetComponent<SimpleText>().SetStringID(titleStringID);
		Value.GetComponent<SimpleText>().SetText(_names[_currentIndex]);
	}

	private void OnLeft(SimpleButton source)
	{
		_currentIndex -= 1;
		
		if(_currentIndex < 0)
		{
			_currentIndex = _names.Length - 1;
		}

		UpdateValue();
	}

	private void OnRight(SimpleButton source)
	{
		_currentIndex += 1;
		
		if(_currentIndex >= _names.Length)
		{
			_currentIndex = 0;
		}
		
		UpdateValue();
	}

	private void UpdateValue()
	{
		Value.GetComponent<SimpleText>().SetText(_names[_currentIndex]);

		if(EventValueChanged != null)
		{
			EventValueChanged(_currentIndex);
		}
		// Stopping first restarts the animation if the value changes again mid-animation; the
		// name-based start is what lets StopCoroutine find it.
		StopCoroutine("AnimateSpacing");
		StartCoroutine("AnimateSpacing");
	}

	private IEnumerator AnimateSpacing()
	{
		float begin = Time.realtimeSinceStartup;
		float duration = 0.2f;
		// Real time keeps the animation running even when Time.timeScale is zero.
		while(begin + duration > Time.realtimeSinceStartup)
		{
			float elapsed = Time.realtimeSinceStartup - begin;
			float percent = elapsed / duration;
			// Spacing grows from -19 to -7 over 0.2 s, since -19 + 12 * 1 = -7.
			Value.GetComponent<SimpleText>().Spacing = zeroSpacing + (12.0f * percent);
			yield return null;
		}
		Value.GetComponent<SimpleText>().Spacing = originalSpacing;

	}
}
