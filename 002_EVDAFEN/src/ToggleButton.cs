/*
 * Switches a tk2d sprite between an on and an off frame for a stored bool, and raises
 * ButtonUpEvent when a mouse press both starts and ends over this object's collider. Start looks
 * for a camera in this order: the assigned one, the nearest ancestor with a camera, an object
 * named "Hud Camera", then Camera.main. Start also resolves the sprite ids, adds a collider if
 * none exists and applies the stored state. Clicking does not change the state itself; only
 * SetToggle does.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {
	public Camera viewCamera;
	public string buttonOnSprite;
	public string buttonOffSprite;
	
	private int _buttonOnSpriteId;
	private int _buttonOffSpriteId;
	private bool _toogleValue;
	private tk2dBaseSprite _sprite;
	private bool isButtonDown;
	private bool buttonDownOnMe;
	
	public delegate void ButtonHandlerDelegate(ToggleButton source);
	public event ButtonHandlerDelegate ButtonUpEvent;
	
	public void Start() {
		if (viewCamera == null) {
			var cameraSource = gameObject.transform;
			while (cameraSource != null && cameraSource.camera == null) {
				cameraSource = cameraSource.parent;
			}
		
			if (cameraSource != null && cameraSource.camera != null) {
				viewCamera = cameraSource.camera;
			}
		
			if (viewCamera == null) {
				var hudCameraGameObject = GameObject.Find("Hud Camera");
				if (hudCameraGameObject != null) {
					viewCamera = hudCameraGameObject.camera;
				}
			}
		
			if (viewCamera == null) {
				viewCamera = Camera.main;
			}
		}
		
		// The sprite getter fills _sprite, so _sprite is set for the lookups below; an empty name
		// leaves that id at 0.
		if(sprite != null) {
			if (buttonOnSprite.Length > 0) {
				_buttonOnSpriteId = _sprite.GetSpriteIdByName(buttonOnSprite);
			}
			
			if (buttonOffSprite.Length > 0) {
				_buttonOffSpriteId = _sprite.GetSpriteIdByName(buttonOffSprite);
			}
		}
		
		if (collider == null){
			// The added box gets a z half-extent of 0.2, so the raycasts below have depth to hit.
			BoxCollider c = gameObject.AddComponent<BoxCollider>();
			Vector3 vec = c.extents;
			vec.z = 0.2f;
			c.extents = vec;
		}
		SimpleText label = GetComponentInChildren<SimpleText>();
		if (label != null) {
			label.UseCurrentTextAsStringID();
		}
		// Applies any state set through SetToggle before Start, now that the sprite ids are known.
		SetToggle(_toogleValue);
	}
	
	tk2dBaseSprite sprite {get {
			if (_sprite == null) {
				_sprite = GetComponentInChildren<tk2dBaseSprite>();
			}
			return _sprite;
		}}

	
	public void SetToggle(bool on) {
		_toogleValue = on;
		if (sprite != null) {
			sprite.spriteId = _toogleValue ? _buttonOnSpriteId : _buttonOffSpriteId;
		}
	}

	private void Update() {
		if (Input.GetMouseButton(0)) {
			// Only the first frame of a hold raycasts; later held frames return here.
			if (isButtonDown) return;
			
			isButtonDown = true;
		   	
			Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (collider.Raycast(ray, out hit, 100000000.0f)) {
				if (hit.collider == collider) {
					// Records that the press began on this button; without this, a press elsewhere
					// released over the button would fire.
					buttonDownOnMe = true;
				}
			}
	
		} else {
			// Fires only when the press began on the button and the release is also over it.
			if (isButtonDown && buttonDownOnMe) {
				Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
        		RaycastHit hit;
				
				if (collider.Raycast(ray, out hit, 100000000.0f)) {
					if (hit.collider == collider) {
        				if (ButtonUpEvent != null){
							ButtonUpEvent(this);
						}
					}
				}	
			}
			// Both flags reset on every frame without a press, ready for the next click.
			isButtonDown = false;
			buttonDownOnMe = false;
		}
	}
}
