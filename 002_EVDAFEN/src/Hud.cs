/*
 * Drives the in-game HUD. SimpleButton polls the left mouse button, raycasts against its own
 * collider, and raises down, auto-fire and up events, swapping sprites and playing sounds as it
 * does. The Hud singleton wires the pause, options, calibrate, confirm and game-over screens
 * together in Awake, shows the lives and orb counters, and turns touches, key presses and lost
 * focus into Pause. The remaining classes are pooled text entities. Hud or other code takes them
 * from ObjectPool, and each animates itself and returns itself to the pool after a fixed time.
 */
using UnityEngine;
using System;

#region SimpleButton

/// <summary>
/// Works from per-frame input polling rather than pointer callbacks. A press counts only if it
/// begins on this button's collider, and holding it fires OnButtonPressed on every frame.
/// </summary>
public class SimpleButton : MonoBehaviour
{	
	#region Public Properties

	/// <summary>
	/// When left empty, Start looks for a camera on this object or its ancestors, then on an object
	/// named "Hud Camera", and finally uses Camera.main.
	/// </summary>
	public Camera viewCamera;
	/// <summary>
	/// Start turns these sprite names into ids. An empty name leaves the id at -1, and then that
	/// state never changes the sprite. The pressed state uses the up sprite by default.
	/// </summary>
	public string buttonDownSprite = "button_down";
	public string buttonUpSprite = "button_up";
	public string buttonPressedSprite = "button_up";
	public AudioClip buttonDownSound;
	public AudioClip buttonUpSound;
	public AudioClip buttonPressedSound;
	public delegate void ButtonHandlerDelegate(SimpleButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent;
	/// <summary>
	/// Raised on every frame the button is held with focus, together with ButtonPressedEvent.
	/// </summary>
	public event ButtonHandlerDelegate ButtonAutoFireEvent;
	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;
	/// <summary>
	/// When set, receives SendMessage(messageName) on every held frame.
	/// </summary>
	public GameObject targetObject;
	public string messageName = string.Empty;
	
	#endregion
	
	#region Private Data
	private tk2dBaseSprite sprite;
	private bool isButtonDown = false;
	/// <summary>
	/// Set only when the press began on this button. A press that starts elsewhere and is dragged
	/// onto the button never fires, because the down branch requires the first click frame.
	/// </summary>
	private bool _buttonHasFocus = false;
	
	private int buttonDownSpriteId = -1;
	private int buttonUpSpriteId = -1;
	private int buttonPressedSpriteId = -1;
	
	/// <summary>
	/// Shared by all buttons and cycling 0..4, so sounds play on the channels "button0" to
	/// "button4", and a sixth overlapping sound reuses "button0".
	/// </summary>
	private static int audioIndex = 0;
	#endregion

	#region Behaviour Messages
	// Use this for initialization
	public virtual void Start () {
		if(viewCamera == null)
		{
			Transform t = this.transform;
			// t.camera is the legacy shortcut for the Camera component. A null Transform ends the
			// walk at the root.
			while( t && t.camera == null ) // looking for a local camera
				t = t.parent;
			if( t && t.camera != null )
				viewCamera = t.camera;
			if( viewCamera == null ) // looking for a Hud Camera (global)
			{
				var camObj = GameObject.Find("Hud Camera");
				if(camObj != null)
					viewCamera = camObj.camera;
			}
			if( viewCamera == null ) // Still Nothing? Use the main global camera, the last hope !
				viewCamera = Camera.main; 
		}
		sprite = GetComponent<tk2dBaseSprite>();
		
		if(sprite)
		{
			if(buttonDownSprite.Length>0) buttonDownSpriteId = sprite.GetSpriteIdByName(buttonDownSprite);
			if(buttonUpSprite.Length>0) buttonUpSpriteId = sprite.GetSpriteIdByName(buttonUpSprite);
			if(buttonPressedSprite.Length>0) buttonPressedSpriteId = sprite.GetSpriteIdByName(buttonPressedSprite);
		}
		// Adds a box collider when there is none, so that the Raycast calls in Update have
		// something to hit.
		if(collider == null)
		{
			var col = gameObject.AddComponent<BoxCollider>();
			var ext = col.extents;
			ext.z = .2f; // mobile implementation for raycasting. You can't use transparent part of your buttons, wasted call to Raycast.
			col.extents = ext;
		}	
	}

	void PlaySound (AudioClip source) {
		if (source) {
			EVDAFEN.Audio.Play ("button" + audioIndex, source);
			audioIndex = (audioIndex + 1) % 5;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetMouseButton(0))
		{
			var ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
						
			if( collider.Raycast(ray, out hit, 100000000.0F) )
			{
				if(hit.collider == this.collider ) // hitting this button
				{
					if(!isButtonDown)
					{
						// GetMouseButtonDown is true only on the frame the click starts. Later
						// frames of a hold that began off the button never set isButtonDown.
						if(Input.GetMouseButtonDown (0)) // actual first frame of the click
						{	
							_buttonHasFocus = true;
							isButtonDown = true;
							OnButtonDown();
						}	
					}
					else if( _buttonHasFocus ) // holding the click
						OnButtonPressed();
				}
			}
			else
			{
				// Sliding off restores the up sprite but keeps isButtonDown and focus, so sliding
				// back on resumes auto-fire.
				SetNormalSprite();
			}
		}
		else
		{
			// On release, the up event fires only if the pointer is still over the button.
			// Otherwise only the sprite resets. In both cases focus is cleared.
			if(isButtonDown && _buttonHasFocus) // release, it's a trigger type !
			{
				var ray = viewCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(collider.Raycast(ray, out hit, 100000000.0F))
				{
					if(hit.collider == this.collider)
						OnButtonUp();	
				}
				else SetNormalSprite();

				_buttonHasFocus = false; 

			}
			// Cleared on each frame without the button held, so the next press has to start fresh.
			isButtonDown = false;
		}
	}
	#endregion
	
	#region SimpleButton implementation
	public virtual void OnButtonDown () {
		PlaySound (buttonDownSound);
		if (buttonDownSpriteId != -1)
			sprite.spriteId = buttonDownSpriteId;
		if (ButtonDownEvent != null)
			ButtonDownEvent(this);
	}

	/// <summary>
	/// Order on each held frame: auto-fire event, sound, pressed sprite, SendMessage, pressed
	/// event.
	/// </summary>
	void OnButtonPressed () {
		if (ButtonAutoFireEvent != null)
			ButtonAutoFireEvent (this);
		PlaySound (buttonPressedSound);
		
		if (buttonPressedSpriteId != -1)
			sprite.spriteId = buttonPressedSpriteId;
		
		if (targetObject)
			targetObject.SendMessage (messageName);
		if (ButtonPressedEvent != null)
			ButtonPressedEvent (this);
	}

	public void OnButtonUp () {
		PlaySound (buttonUpSound);
		if (buttonUpSpriteId != -1)
			sprite.spriteId = buttonUpSpriteId;
		if (ButtonUpEvent != null)
			ButtonUpEvent(this);
	}
	

	
	void SetNormalSprite()
	{
		if(buttonUpSpriteId!=-1) 
			sprite.spriteId = buttonUpSpriteId;
	}

	#endregion
}
#endregion

/// <summary>
/// Scene singleton for the in-game overlay. Static fields let the static methods reach the pause
/// and game-over screens without a reference.
/// </summary>
public class Hud : MonoBehaviour
{
	/// <summary>
	/// Screen fractions used by FixAspect: the orb icon goes at 6% of the width, the lives icon at
	/// 85%, and both at 95.5% of the height.
	/// </summary>
	private const float right = 0.85f;
	private const float left = 0.06f;
	private const float top = 0.955f;
	
	public GameObject GfxTextLives;
	public GameObject GfxTextOrbs;
	
	public GameObject GfxIconLifeOrb;
	public GameObject GfxIconLives;
	public ImageActionBehaviour ImageScreen;
	
	private tk2dTextMesh _textLives;
	private tk2dTextMesh _textOrbs;
	private TextMessage _message;
	private ShieldMessage _shieldMessage;
	private ShieldMessageDown _shieldMessageDown;
	public IngameOptionScreen _optionScreen;
	public CalibrateScreen _calibrateScreen;
	public ConfirmScreen confirmScreen;
	private static ConfirmScreen _confirmScreen;
	private static GameOverScreen _gameOverScreen;
	public static RemoveAdsScreen _removeAdsScreen;
	public static PauseScreen _pauseScreen=null;
	
	
	/// <summary>
	/// Set in Awake. If several Hud objects wake, the last one is kept.
	/// </summary>
	public static Hud Instance;
	
	private enum State {
		Playing=1,
		Pause
	}

	private State state = State.Playing;

	
	/// <summary>
	/// Offsets from each icon to its counter text, so FixAspect can move an icon and keep its text
	/// beside it.
	/// </summary>
	Vector3 orbDiff;
	Vector3 lifeDiff;
	bool _hasSampledHudDiff;
	private float _screenShrinkPercent;
	
	void OnDestroy ( ) {
		_textLives = null;
		_textOrbs = null;
		GfxTextLives = null;
		GfxTextOrbs = null;
		GfxIconLifeOrb = null;
		GfxIconLives = null;
		_message = null;
	}
	
	/// <summary>
	/// Only the first call measures, which happens before FixAspect has moved anything, so the
	/// offsets come from the authored layout.
	/// </summary>
	void SampleHudDiff() {
		if( _hasSampledHudDiff )
			return ;
		
		_hasSampledHudDiff = true;
		orbDiff = GfxIconLifeOrb.transform.localPosition - GfxTextOrbs.transform.localPosition;
		lifeDiff = GfxIconLives.transform.localPosition - GfxTextLives.transform.localPosition;
	}
	
	/// <summary>
	/// None of the screen fields or GetComponentInChildren results are null-checked. Every screen
	/// has to exist, either assigned in the inspector or as a child, or Awake throws. Each screen
	/// starts hidden with its handlers subscribed.
	/// </summary>
	void Awake() {			
		Instance = this;
		_textLives = GfxTextLives.GetComponent<tk2dTextMesh>();
		_textOrbs = GfxTextOrbs.GetComponent<tk2dTextMesh>();
		
		_pauseScreen = GetComponentInChildren<PauseScreen>();
		_pauseScreen.gameObject.SetActive(false);
		_pauseScreen.EventResumeGame += onResumeGame;
		_pauseScreen.EventLaunchOptions += onLaunchOptions;


		
		_optionScreen.SpheroConnectScreen.gameObject.SetActive(false);
		_optionScreen.gameObject.SetActive(false);
		_optionScreen.EventGoBack += onCloseIngameOptions;
		_optionScreen.EventLaunchCalibrateControls += onLaunchCalibrateScreen;
		
		_calibrateScreen.gameObject.SetActive(false);
		_calibrateScreen.EventGoBack += onCloseCalibrateScreen;
		
		_confirmScreen = confirmScreen;
		_confirmScreen.gameObject.SetActive(false);
		
		
		_removeAdsScreen = GetComponentInChildren<RemoveAdsScreen>();
		_removeAdsScreen.gameObject.SetActive(false);
		
		_gameOverScreen = GetComponentInChildren<GameOverScreen>();
		_gameOverScreen.gameObject.SetActive(false);
		_gameOverScreen.EventResume += onResumeGame;
		_gameOverScreen.EventMainMenu += delegate {
			World.LoadLevel("MainMenu",.5f);
		};
		// Continue reloads the current level by passing its number to the LoadLevel scene through
		// LoadLevelScreen.LevelToLoad.
		_gameOverScreen.EventContinue += delegate {
			Debug.Log("onRestartGame Level"+World.levelNum);
			LoadLevelScreen.LevelToLoad = World.levelNum;
			World.LoadLevel("LoadLevel",.5f);
			
		};
		
	
		_pauseScreen.confirmScreen=_confirmScreen;
		UpdateLives();
		UpdateOrbs();			
		
		// In matrix mode the counters start hidden. ShowHudIcons can show them again.
		if(World.isInMatrixMode) {
			GfxIconLifeOrb.renderer.enabled = false;
			GfxIconLives.SetActive(false);
			GfxTextLives.renderer.enabled = false;
			GfxTextOrbs.renderer.enabled = false;
		}
		FixAspect();
	}

	public static void disablePauseMenu ( ) {
		if(_pauseScreen!=null){
			_pauseScreen.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Both pause and focus loss open the pause menu, and the state check keeps them from pausing
	/// twice.
	/// </summary>
	void OnApplicationPause( bool pPaused ) {
		if( pPaused && state != State.Pause )
			Pause( );
	}
	
	void OnApplicationFocus( bool pFocus ) {	
		Debug.Log("OnApplicationFocus "+pFocus);
		if( !pFocus && state != State.Pause )
			Pause( );
	}
	
		
	/// <summary>
	/// Maps the screen fractions to world points 515 units in front of the child camera. On a
	/// 320x480 screen, topLeft comes from pixel (19.2, 458.4).
	/// </summary>
	private void FixAspect() {
		Camera cam = GetComponentInChildren<Camera>();
		Vector3 topRight = cam.ScreenToWorldPoint(new Vector3(Screen.width*right, Screen.height*top, 515));
		Vector3 topLeft = cam.ScreenToWorldPoint(new Vector3(Screen.width*left, Screen.height*top, 515));
		
		SampleHudDiff();
				
		GfxIconLifeOrb.transform.position = topLeft;
		GfxTextOrbs.transform.position = topLeft - orbDiff;
		GfxIconLives.transform.position = topRight;
		GfxTextLives.transform.position = topRight - lifeDiff;
	}
	
	public void ShowHudIcons(bool show=true) {
		GfxIconLifeOrb.renderer.enabled = show;
		GfxIconLives.SetActive(show);
		GfxTextLives.renderer.enabled = show;
		GfxTextOrbs.renderer.enabled = show;
		FixAspect();
	}
	
	
	private void onLaunchCalibrateScreen () {
		_optionScreen.SetEnabled(false);
		_calibrateScreen.gameObject.SetActive(true);
		SolmeLioMetrics.StartScreen (SolmeLioMetrics.Screens.Pause_Calibrate);

	}
	
	private void onCloseCalibrateScreen () {
		_calibrateScreen.gameObject.SetActive(false);
		_optionScreen.SetEnabled(true);
	}
	
	private void onLaunchOptions () {
		
		_optionScreen.gameObject.SetActive(true);
	}
	
	private void onCloseIngameOptions () {
		_optionScreen.gameObject.SetActive(false);
		_pauseScreen.SetEnabled(true);
	}
	
	/// <summary>
	/// These two timers use different clocks: _lastCalibration follows scaled Time.time, while
	/// hasCalibratedThisTouch follows real time.
	/// </summary>
	float _lastCalibration = 0f;
	float hasCalibratedThisTouch = 0f;
	public static bool ImageActionRunning=false;
	/// <summary>
	/// Input is handled only while Playing. Two or more touches recalibrate at most once per 4
	/// seconds. A release pauses only if more than 1 real second has passed since the last
	/// multi-touch, so lifting the fingers after calibrating does not pause.
	/// </summary>
	void Update() {
		if(state==State.Playing) {
			if( Input.touchCount>1 ) {
				if(_lastCalibration+4 < Time.time) {
					_lastCalibration = Time.time;
					World.hud.ShowMessage(Language.Get("CALIBRATED!"));
					UserSettings.I.Calibrate();
				}
				hasCalibratedThisTouch = Time.realtimeSinceStartup;
			}
			else if( Input.GetMouseButtonUp(0) && hasCalibratedThisTouch < Time.realtimeSinceStartup - 1 ) {
				if( !ImageActionRunning && IsMouseWithinMargin( 40 ) )
					Pause();
			}				
			
			if( Input.GetKeyUp(KeyCode.Menu) || (Input.GetKeyUp(KeyCode.Escape) ) )
				Pause();
			
			if(lifeOrbScale>1) {
				// Shrinks 0.075*30 = 2.25 per second, so the 2.2 set by AddOrb gets back to 1 in
				// about 0.53 s.
				lifeOrbScale -= 0.075f*Time.deltaTime*30;
			} else {
				lifeOrbScale = 1;
			}
			GfxIconLifeOrb.transform.localScale = Vector3.one*lifeOrbScale;
		}
		// On the last life the lives icon blinks. floor(realtime*2)%2 flips every half second, and
		// real time keeps it blinking while paused.
		if(Vessel.Lives>1) {
			GfxIconLives.renderer.enabled = true;
		} else if(Mathf.FloorToInt(Time.realtimeSinceStartup*2)%2==0) {
			GfxIconLives.renderer.enabled = true;
		} else {
			GfxIconLives.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Maps the pointer to a 320x480 reference space and rejects a border band of the given width.
	/// On a 640x960 screen, x=60 maps to 30, which is under 40, so it returns false.
	/// </summary>
	private bool IsMouseWithinMargin( float margin ) {
		var x = Input.mousePosition.x / Screen.width * 320;
		var y = Input.mousePosition.y / Screen.height * 480;
		if( x < margin )
			return false;
		if( y < margin )
			return false;
		if( y > 480 - margin )
			return false;
		if( x > 320 - margin )
			return false;
		return true;
	}

	/// <summary>
	/// The time scale and state change even when there is no pause screen, so gameplay freezes and
	/// Update stops handling input either way.
	/// </summary>
	public void Pause () {
		Time.timeScale = 0;
		state = State.Pause;
		if( _pauseScreen == null )
			return;
		SolmeLioMetrics.StartScreen (SolmeLioMetrics.Screens.Pause);
		_pauseScreen.gameObject.SetActive(true);
		EVDAFEN.Audio.PauseMusic( 1.5f );
		SleepTimeoutManager.AllowSleepIn (60f);
	}
	
	/// <summary>
	/// Also reached from the game-over screen's resume event. It undoes Pause and tells the device
	/// it must never sleep.
	/// </summary>
	public void onResumeGame () {
		_pauseScreen.gameObject.SetActive(false);
		state = State.Playing;
		Time.timeScale = 1;
		World.ResumeMusic();
		SolmeLioMetrics.StartLevelScreen (SolmeLioMetrics.LevelScreens.Level_, World.levelNum);
		SleepTimeoutManager.NeverSleep ();
	}
	
	/// <summary>
	/// Enlarged by AddOrb and shrunk back to 1 in Update, which makes the orb icon pulse.
	/// </summary>
	float lifeOrbScale = 1;
	public void AddOrb () {
		lifeOrbScale = 2.2f;

		UpdateOrbs();
	}
	
	public void UpdateLives() {
		if(_textLives==null)
			return;
		// Shows the lives beyond the current one, clamped at zero: 3 lives shows "X2", and 0 lives
		// shows "X0".
		int _amount = Vessel.Lives-1;
		_amount = _amount<0? 0 : _amount;
		_textLives.text = "X"+_amount;
		_textLives.Commit();
	}

	
	public void UpdateOrbs() {
		if(_textOrbs==null)
			return;
		_textOrbs.text = Vessel.Orbs+"/100";
		_textOrbs.Commit();
	}
	
	/// <summary>
	/// Only one message is tracked at a time. Any previous one goes back to the pool first. The
	/// text is upper-cased before display.
	/// </summary>
	public void ShowMessage(string message, bool red=false) {
		destroyMessage();

		_message = ObjectPool.instance.GetObjectForType<TextMessage>(); 
		_message.transform.parent = transform;
		//any scale factor is applied to the _screenShrinkPercent
		_message.transform.localScale = Vector3.one*(1-_screenShrinkPercent*.30f); // scale to keep aspect;
		_message.SetMessage(message.ToUpper(), red);
	}

	public void Reset() {
		destroyShieldMessage();
	}


	private void destroyMessage() {
		if( _message == null )
			return;
		ObjectPool.instance.PoolObject(_message);
		_message = null;
	}

	/// <summary>
	/// The up and down shield notices share a single slot, so showing either one removes both.
	/// </summary>
	private void destroyShieldMessage() {
		if( _shieldMessageDown != null ) {
			ObjectPool.instance.PoolObject(_shieldMessageDown );
			_shieldMessageDown = null;
		}
		if( _shieldMessage != null ) {
			ObjectPool.instance.PoolObject(_shieldMessage);
			_shieldMessage = null;
		}
	}

	/// <summary>
	/// The down notice never calls Play, so it has no timed recycle.
	/// </summary>
	public void ShowShieldDownMessage (  ) {
		destroyShieldMessage();

		_shieldMessageDown = ObjectPool.instance.GetObjectForType<ShieldMessageDown>(); 
		_shieldMessageDown.transform.parent = transform;
		_shieldMessageDown.transform.localPosition = new Vector3(0,-140,0);
		_shieldMessageDown.SetStringID("SHIELD DOWN");
	}


	public void ShowShieldRestored (  ) {
		ShowShieldUpMessage("SHIELD RESTORED");
	}

	public void ShowShieldFound (  ) {
		ShowShieldUpMessage("SHIELD FOUND");
	}
	
	void ShowShieldUpMessage (string stringID ) {
		destroyShieldMessage();

		_shieldMessage = ObjectPool.instance.GetObjectForType<ShieldMessage>(); 
		_shieldMessage.transform.parent = transform;
		_shieldMessage.transform.localPosition = new Vector3(0,-140,0);
		_shieldMessage.SetStringID(stringID);
		_shieldMessage.Play();
	}

	/// <summary>
	/// Needs Instance to be set. Pause shows the pause screen, and this then hides it so that only
	/// the game-over screen is visible.
	/// </summary>
	public static void ShowGameOverScreen () {
		Instance.Pause();
		_pauseScreen.gameObject.SetActive(false);
		_gameOverScreen.Show();
	}
}
#region Shield Messages 

public class ShieldMessage: SimpleText
{
	public void Play () {
		// Shield-up notices return themselves to the pool after 3 seconds; the down notice stays
		// until it is replaced or Reset is called. A reused notice drops its earlier pending recycle.
		CancelInvoke("Recycle");
		Invoke("Recycle",3);
	}
	
	/// <summary>
	/// Called by name through Invoke from Play.
	/// </summary>
	void Recycle () {
		ObjectPool.instance.PoolObject(this);
	} 
}
public class ShieldMessageDown: SimpleText
{
}
#endregion

#region SimpleText
/// <summary>
/// The textMesh getter looks up the component on first use. The setters reach _textMesh directly
/// only after the getter has filled it.
/// </summary>
public class SimpleText : Entity {
	protected tk2dTextMesh _textMesh;
	protected tk2dTextMesh textMesh {
		get {
			if (_textMesh==null) {
				_textMesh = GetComponent<tk2dTextMesh>();
			}
			return _textMesh;
		}
	}

	protected  override void Awake () {
		base.Awake();
		
		alwaysAlive = true;
		freezable = false;
	}
	
	public virtual void SetText( string text ) {
		textMesh.text = text;
		_textMesh.Commit();
	}
	
	public virtual void SetStringID(string stringID) {
		textMesh.text = Language.Get (stringID);
		_textMesh.Commit();
	}
	
	/// <summary>
	/// Uses the text typed into the mesh as a localisation key for Language.Get.
	/// </summary>
	public void UseCurrentTextAsStringID () {
		SetStringID(textMesh.text);
	}
	
	public float Spacing {
		get {
			return textMesh.spacing;
		} set {
			textMesh.spacing = value;
			_textMesh.text = _textMesh.text;
			_textMesh.Commit();
		}
	}
}
#endregion

#region TextMessage
/// <summary>
/// One-second banner sweep. The flare moves right while the glow moves left, the letter spacing
/// widens, the characters shrink after 2.5 s, and the banner returns to the pool at 3 s.
/// </summary>
public class TextMessage : Entity {
	public tk2dAnimatedSprite GfxFlare;
	public tk2dAnimatedSprite GfxGlow;
	private tk2dTextMesh _textMesh;
	float glowEffectScale = 0.75f;
	
	const float ANIMATION_TIME = 1;
	private float animationTimer = 0;
	
	private float _originalSpacing;
	private Vector3 _originalCharScale; 
	private bool _inited;
	
	/// <summary>
	/// Captures the authored spacing and charScale once, so that each reuse from the pool starts
	/// from them.
	/// </summary>
	private void Init () {
		if( _inited )
			return ;
		_inited = true;
		_textMesh = GetComponent<tk2dTextMesh>();
		_originalSpacing = _textMesh.spacing;
		_originalCharScale = _textMesh.charScale;
		alwaysAlive = true;
		freezable = false;
	}
	
	public void SetMessage(string message, bool red=false) {
		Init();
		animationTimer = 0;
		transform.localPosition = new Vector3(0, 120, 0);
		_textMesh.text = message;
		_textMesh.spacing = _originalSpacing;
		_textMesh.charScale = _originalCharScale;
		_textMesh.Commit();
		if(red==true) {
			GfxFlare.Play("TextFlareRed");
			GfxGlow.Play("TextGlowRed");
		}
	}
	
	void Update() {
		// Before the first SetMessage, nothing animates.
		if( !_inited )
			return ;
		animationTimer += Time.deltaTime;
		float t = animationTimer/ANIMATION_TIME;
		
		// t is not clamped. At t=0 the flare sits at x=-310 and at t=1 at x=310, while the glow
		// goes from x=460 to x=-460, and both keep moving after that.
		float pos = t*620 - 150;
		GfxFlare.transform.localPosition = new Vector3(pos - 160, 0, 0);
		GfxFlare.transform.localScale = Vector3.one*10*glowEffectScale;
		pos = t*920 - 300;
		GfxGlow.transform.localPosition = new Vector3(160 - pos, 0, 0);
		GfxGlow.transform.localScale = Vector3.one*5*glowEffectScale;
		// Spacing grows 1.6 units per second from zero and replaces the restored original spacing
		// from the first frame on.
		_textMesh.spacing = animationTimer*1.6f;
		
		if(t>2.5f) {
			// Replaces the scale rather than scaling it: at t=2.5 it is 0.9 and at t=3 it is 0.
			_textMesh.charScale = Vector3.one*(3-t)*1.8f;
		}
		_textMesh.text = _textMesh.text;
		_textMesh.Commit();
		
		if(animationTimer>3) {
			animationTimer = 0;
			ObjectPool.instance.PoolObject(this);
		}
	}
	
	/// <summary>
	/// Disabling the component stops Update while the object sits in the pool. OnTakenFromPool
	/// turns it back on.
	/// </summary>
	public override void OnReturnedToPool() {
		base.OnReturnedToPool();
		enabled = false;
	}
	
	public override void OnTakenFromPool() {
		base.OnTakenFromPool();
		enabled = true;
	}
}
#endregion

#region TextEntity
/// <summary>
/// Floating world text. It starts with SetText or SetStringID, drifts in z relative to the follow
/// camera, shrinks after 1.3 s, and returns to the pool at 1.5 s.
/// </summary>
public class TextEntity : SimpleText {
	protected float _timeToLive = 1.5f;
	protected float _timeToScale = 1.3f;
	
	private float _startTime;
	private Vector3 _originalCharScale = Vector3.one;
	
	private Vector3 _screenPos;
	private bool _inited;
	
	protected void Init () {
		if(_inited)
			return;
		_inited = true;
		_originalCharScale = textMesh.charScale;
		alwaysAlive = true;
		freezable = false;
	}

	private void StartText () {
		Init();
		_startTime = Time.time;
		// Offset from this object to the follow camera at start, so the drift in LateUpdate is
		// measured against wherever the camera has moved since.
		_screenPos = World.cameraFollow.camera.transform.position - gameObject.transform.position;
		textMesh.text = textMesh.text;
		textMesh.charScale = _originalCharScale;
		textMesh.Commit();
		IsActive = true;
		keepalive = true;
	}

	public override void SetText(string text) {
		base.SetText(text);
		StartText();
	}
	
	public override void SetStringID(string stringID) {
		base.SetStringID(stringID);
		StartText();
	}
	
	private bool IsActive;
	
	public void LateUpdate() {
		if(!IsActive)
			return;
		if(_startTime+_timeToLive<Time.time) {
			IsActive = false;
			ObjectPool.instance.PoolObject(this);
			return;
		}

		// The z offset falls 0.85*30 = 25.5 units per second, which pushes the text 25.5 units per
		// second further along z than the camera.
		_screenPos +=  Vector3.back*0.85f*Time.deltaTime*30;
				
		// x and y stay where they are, and only depth follows the camera.
		transform.position = new Vector3(transform.position.x, transform.position.y, -_screenPos.z+World.cameraFollow.camera.transform.position.z);
		
		if(_startTime+_timeToScale<Time.time) {
			// Loses 3 units of scale per second on each axis, about 0.6 over the last 0.2 s of its
			// life.
			textMesh.charScale-=Vector3.one*0.10f*Time.deltaTime*30;
			textMesh.Commit();
		}
	}
}
#endregion

#region TextAttachedEntity
/// <summary>
/// Label that follows the vessel at a fixed offset. It lives 55/15 ≈ 3.67 s, starts shrinking at 3
/// s, and returns itself to the pool.
/// </summary>
public class TextAttachedEntity : SimpleText {
	protected float _timeToLive = 55f/15f;
	protected float _timeToScale = 45f/15;
	
	Vector3 offset = new Vector3(0, 80, 50);
	
	private float _startTime;
	private Vector3 _originalCharScale = Vector3.one;
	private bool _initialized;
	
	void Init () {
		if( _initialized ) 
			return ;
		_initialized = true;
		_originalCharScale = textMesh.charScale;
		alwaysAlive = true;
		freezable = false;
	}
	
	/// <summary>
	/// Captures the authored scale even when StartText has not been called yet.
	/// </summary>
	void Start() {
		Init();
	}
	private bool _play = false;
	
	public void StartText () {
		Init();
		_startTime = Time.time;
		textMesh.charScale = _originalCharScale;
		textMesh.Commit();
		_play = true;
	}
	
	private void Update() {
		if(!_play) 
			return;

				
		transform.position = World.vessel.transform.position+offset;
		
		if(_startTime+_timeToScale<Time.time) {
			// Loses 1.5 units of scale per second, roughly 1.0 over the final 0.67 s.
			textMesh.charScale-=Vector3.one*0.05f*Time.deltaTime*30;
			textMesh.Commit();
		}
		
		// Checked after positioning and scaling, so the last frame is still drawn before the label
		// goes back to the pool.
		if(_startTime+_timeToLive<Time.time) {
			ObjectPool.instance.PoolObject(this);
			_play = false;
		}
	}
}
#endregion
