/*
 * A floor tile that plays an eight-frame animation when one flag changes and plays it backwards
 * when another flag changes. The type parameter selects one of four sprite sets. While the tile is
 * fully raised and the player is inside its trigger, FixedUpdate switches the vessel's flip-floor
 * state on. Leaving the trigger or deactivating the tile switches it off again. A frame of -1
 * hides the sprite, and frame counters advance at 30 per second.
 */
using UnityEngine;

public class FlipFloorEntity : Entity {
	public tk2dSprite Sprite;

  /// <summary>
  /// It starts at -2, which no real frame uses, so the first updateSprite call always applies.
  /// </summary>
  private int currentSpriteFrame = -2;
  
  public int startFrame;

  private bool activate;
  private bool activated;
  private bool deactivate;

  // flags
  private FlagConditionChanged whenActivated;
  private FlagConditionChanged whenDeactivated;

  // params
  private int spriteFrame;
  private float delay;
  private float maxDelay; 

  private float _currFrame;
  private bool vesselIsOn;
  private bool isTriggerStay;

  public override void InitParametersInEditor() {
    base.InitParametersInEditor();
    InitParameters();
  }

  public override void InitParametersInRuntime() {
    base.InitParametersInRuntime();
    InitParameters();
  }



  protected void InitParameters() {
    // Each type offsets the sprite names by 8 frames, selecting a separate sprite set.
    switch(GetParameterInt("type")) {
      case 0:
        startFrame = 0;
        break;
      case 1:
        startFrame = 8;
        break;
      case 2:
        startFrame = 16;
        break;
      case 3:
        startFrame = 24;
        break;
    }
    // Editor and runtime initialization show the fully raised frame; Start then hides the tile
    // until it is activated.
    spriteFrame = 7;

    updateSprite();
  }

  private void updateSprite() {
    if(spriteFrame == currentSpriteFrame)
      return;

    currentSpriteFrame = spriteFrame;

    if(spriteFrame == -1)
      Sprite.renderer.enabled = false;
    else {
      Sprite.renderer.enabled = true;
      Sprite.spriteId = Sprite.GetSpriteIdByName("flipfloor/" + (startFrame + spriteFrame));
    }
  }

  protected override void Awake() {
    base.Awake();
    keepalive = true;
  }

	void Start () {
    delay    = GetParameterFloat("delay");
    maxDelay = GetParameterFloat("maxDelay");
    
    whenActivated = new FlagConditionChanged(GetParameterInt("whenActivatedFlag"));
    whenActivated.Callback += OnActivated;
    whenDeactivated = new FlagConditionChanged( GetParameterInt("whenDeactivatedFlag"));
    whenDeactivated.Callback += OnDeactivated;
    
    spriteFrame = -1;
    updateSprite();
	}

  protected override void OnDestroy() {
    base.OnDestroy();
    if(whenActivated != null) {
      whenActivated.Callback -= OnActivated;
      whenActivated.Dispose();
      whenActivated = null;
    }
    if(whenDeactivated != null) {
      whenDeactivated.Callback -= OnDeactivated;
      whenDeactivated.Dispose();
      whenDeactivated = null;
    }
  }

  private void OnActivated() {
    deactivate = false;
    activate = true;

    if(spriteFrame != -1) {
      _currFrame = spriteFrame;
    } else {
      // A negative start counts up through the delay while the tile stays hidden; a delay of 0.5
      // gives -15, which takes half a second to reach frame 0.
      _currFrame = (int)(-delay * 30);
    }
  }

  private int currFrame {
    get {return (int)_currFrame;}
  }

  private void OnDeactivated() {
    deactivate = true;
    activate = false;

    // With maxDelay 1 and delay 0.25 the counter starts at -22, so the current frame holds until
    // the count reaches 0.
    _currFrame = (int)(-(maxDelay * 30) + delay * 30);
    VesselLeave();
  }

	void Update () {
    if(deactivate) {
      _currFrame += Time.deltaTime * 30;
      // Between counts 0 and 7 this maps the count to frames 7 down to 0, playing the animation
      // backwards.
      float temp = 1f - currFrame / 7f;

      if(temp > 1f) {
        temp = 7f;
      } else if(temp < 0f) {
        spriteFrame = -1;
      } else {
        // The tile stops counting as raised as soon as the backward animation starts.
        activated = false;
        spriteFrame = (int)(temp * 7f);
      }

      if(currFrame >= 7) {
        deactivate = false;
        spriteFrame = -1;
      }
    } else if(activate) {
      _currFrame += Time.deltaTime * 30;
      if(currFrame >= 7) {
        // The tile only counts as raised, and able to carry the vessel, once the count reaches the
        // last frame.
        activated = true;
        activate = false;
      }
      float temp = currFrame / 7f;

      if(temp > 1f) {
        temp = 7f;
      } else if(temp < 0f) {
        spriteFrame = -1;
      } else {
        spriteFrame = (int)(temp * 7);
      }
    }
    updateSprite();
	}

  private void FixedUpdate() {
    if(isTriggerStay)
      OnManualTriggerStay();
  }

  private void OnManualTriggerStay() {
    // The vessel is switched on when the tile is raised and it is not yet on, and switched off
    // when the tile has stopped being raised.
    if(!activated || vesselIsOn) {
      if(!activated && vesselIsOn) {
        VesselLeave();
      }
    } else {
      vesselIsOn = true;
      (World.vessel as StandardVessel).FlipFloor(true);
    }
  }

  private void OnTriggerEnter(Collider collider) {
    if(!collider.CompareTag("Player")) return;
    // Only the flag is set here; FixedUpdate polls it so that a tile that finishes raising while
    // the player is already inside still responds.
    isTriggerStay = true;
  }

  private void OnTriggerExit(Collider collider) {
    if(!collider.CompareTag("Player")) return;
    isTriggerStay = false;
    VesselLeave();
  }

  private void VesselLeave() {
    // The guard keeps FlipFloor(false) from being sent unless the vessel was switched on by this
    // tile.
    if(vesselIsOn) {
      vesselIsOn = false;
      (World.vessel as StandardVessel).FlipFloor(false);
    }
  }
}
