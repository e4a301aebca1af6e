/*
 * Shows a calibration prompt. Its calibrate button calls UserSettings.I.Calibrate, hides every
 * label except the title (which now reads CALIBRATED!), hides both buttons and schedules a go-back
 * two real-time seconds later. The back button and Escape raise EventGoBack at once. OnEnable
 * undoes the hiding each time the screen is shown, so the screen can be reused.
 */
using Vectrosity;
using UnityEngine;

/// <summary>
/// Calibration screen.
/// </summary>
public class CalibrateScreen : MonoBehaviour
{
	/// <summary>
	/// Triggered when this screen goes back
	/// </summary>
	public event HandlerDelegate EventGoBack;
	
	public delegate void HandlerDelegate();
	
	public GameObject ButtonCalibrate;
	public GameObject ButtonGoBack;
	
	public GameObject Title;
	
	SimpleText _titleText;
	
	
	/// <summary>
	/// Real-time moment at which Update raises EventGoBack; 0 means nothing is scheduled.
	/// </summary>
	float _triggerGoBackAtTime;
	
	void Start()
	{
		foreach (SimpleText st in GetComponentsInChildren<SimpleText>())
		{
			st.UseCurrentTextAsStringID();
		}
		
		this.ButtonCalibrate.GetComponent<SimpleButton>().ButtonUpEvent += (a) => { 
			
			
			UserSettings.I.Calibrate();
			
			foreach (SimpleText st in GetComponentsInChildren<SimpleText>())
			{
				st.renderer.enabled = false;
			}
			
			Title.GetComponent<SimpleText>().SetStringID("CALIBRATED!");
			Title.renderer.enabled = true;
			
			this.ButtonGoBack.SetActive(false);
			this.ButtonCalibrate.SetActive(false);
			
			_triggerGoBackAtTime = Time.realtimeSinceStartup+2;
		};
		
		this.ButtonGoBack.GetComponent<SimpleButton>().ButtonUpEvent += (a) => { 
			
			OnGoBack();
		};
		
		_titleText = Title.GetComponent<SimpleText>();
		
	}
	void OnEnable()
	{
		_triggerGoBackAtTime = 0;
		foreach (SimpleText st in GetComponentsInChildren<SimpleText>())
		{
			st.renderer.enabled = true;
		}
		
		// Null on the first enable, because OnEnable runs before Start caches it.
		if (_titleText != null)
		{
			_titleText.SetStringID("CALIBRATE");
		}
		
		this.ButtonGoBack.SetActive(true);
		this.ButtonCalibrate.SetActive(true);
	}
	
	void OnGoBack()
	{
		if (EventGoBack != null)
		{
			EventGoBack.Invoke();
		}
	}
	
	public virtual void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			OnGoBack();
		}
		
		// Once the moment has passed the value stays set, so EventGoBack is raised every frame
		// until the object is disabled and OnEnable clears it.
		if (_triggerGoBackAtTime == 0||_triggerGoBackAtTime > Time.realtimeSinceStartup)
			return;
		
		OnGoBack();
	}
	
	
	
	
}
