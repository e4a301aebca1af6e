using System;
using UnityEngine;

/// <summary>
/// A level entity that plays an animation once activated: frames of its sprite and a move along a
/// curve. Parameters (all optional): "animation" names the frames ("animation" followed by 0, 1, ...),
/// "frames" how many and "fps" how fast (30 if not given); "curveTime" is the move's time in
/// seconds and "curveX1".."curveY3" its three later control points in pixels from where it stands
/// (y down the level, as the level data gives positions); "oneShot" plays the animation once,
/// after which OnAnimationDone runs; "activateEventFlag" waits for that flag, otherwise it starts
/// at once. "width" and "height" give it a collider of shapeType (a box unless a subclass picks
/// another), "givesDamage" makes touching it hurt the vessel.
/// </summary>
public class AnimatedEntity : Entity
{
	protected Type shapeType = typeof(BoxCollider);
	protected bool animationOneShot;
	protected CurveAnimation curveAnimation;

	private int[] _frameIds;
	private float _fps;
	private float _time;
	private bool _active;
	private bool _done;
	private bool _givesDamage;
	private Vector3 _startPosition;
	private FlagCondition _activateEvent;

	/// <summary>
	/// The sprite the frames are shown on.
	/// </summary>
	protected virtual tk2dSprite Sprite
	{
		get { return GetComponentInChildren<tk2dSprite>(); }
	}

	public override void InitParametersInEditor()
	{
		base.InitParametersInEditor();
		InitParameters();
	}

	public override void InitParametersInRuntime()
	{
		base.InitParametersInRuntime();
		InitParameters();
	}

	private void InitParameters()
	{
		animationOneShot = GetParameterBool("oneShot");
		_givesDamage = GetParameterBool("givesDamage");
		_fps = GetParameterFloat("fps") > 0f ? GetParameterFloat("fps") : 30f;
		string animation = GetParameterString("animation");
		_frameIds = null;
		if (!string.IsNullOrEmpty(animation) && GetParameterInt("frames") > 0 && Sprite != null)
		{
			_frameIds = Sprite.GetFrameIds(animation, GetParameterInt("frames"));
		}
		curveAnimation = null;
		if (GetParameterFloat("curveTime") > 0f)
		{
			BezierCurve curve = new BezierCurve(Vector2.zero, CurvePoint(1), CurvePoint(2), CurvePoint(3));
			curveAnimation = new CurveAnimation(curve, GetParameterFloat("curveTime"), !animationOneShot);
		}
		CreateCollider();
	}

	/// <summary>
	/// A control point in the level plane (x, z); the level data's y points down the level.
	/// </summary>
	private Vector2 CurvePoint(int i)
	{
		return new Vector2(GetParameterFloat("curveX" + i), -GetParameterFloat("curveY" + i));
	}

	/// <summary>
	/// Faced down like every placed entity, the collider's local z is its height.
	/// </summary>
	private void CreateCollider()
	{
		float width = GetParameterFloat("width");
		float height = GetParameterFloat("height");
		if (width <= 0f || height <= 0f)
		{
			return;
		}
		Collider c = (Collider)gameObject.GetComponent(shapeType);
		if (c == null)
		{
			c = (Collider)gameObject.AddComponent(shapeType);
		}
		if (c is CapsuleCollider)
		{
			CapsuleCollider capsule = (CapsuleCollider)c;
			capsule.radius = Mathf.Min(width, height) / 2f;
			capsule.height = Constants.ColliderHeight;
			capsule.direction = 2;
		}
		else if (c is SphereCollider)
		{
			((SphereCollider)c).radius = Mathf.Min(width, height) / 2f;
		}
		else if (c is BoxCollider)
		{
			((BoxCollider)c).size = new Vector3(width, height, Constants.ColliderHeight);
		}
	}

	public override bool PostInit()
	{
		if (base.PostInit())
		{
			return true;
		}
		_startPosition = transform.position;
		Reset();
		int flag = GetParameterInt("activateEventFlag");
		if (flag != 0)
		{
			_activateEvent = new FlagCondition(flag, 1);
			_activateEvent.Callback += OnActivateEvent;
		}
		else
		{
			OnActivateEvent();
		}
		return false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_activateEvent != null)
		{
			_activateEvent.Callback -= OnActivateEvent;
			_activateEvent.Dispose();
			_activateEvent = null;
		}
	}

	/// <summary>
	/// Starts the animation from its beginning.
	/// </summary>
	public virtual void OnActivateEvent()
	{
		Reset();
		_active = true;
	}

	/// <summary>
	/// A one-shot animation has ended; it stops where it ended.
	/// </summary>
	public virtual void OnAnimationDone()
	{
		_active = false;
	}

	/// <summary>
	/// Back to the first frame and the start of the curve.
	/// </summary>
	public virtual void Reset()
	{
		_time = 0f;
		_done = false;
		if (curveAnimation != null)
		{
			curveAnimation.Reset();
		}
		ShowFrame();
	}

	public virtual void Update()
	{
		if (!_active || IsPooled)
		{
			return;
		}
		_time += Time.deltaTime;
		ShowFrame();
		if (curveAnimation != null)
		{
			curveAnimation.Update(Time.deltaTime);
			Vector2 offset = curveAnimation.Offset;
			Vector3 position = _startPosition + new Vector3(offset.x, 0f, offset.y);
			if (rigidbody != null)
			{
				rigidbody.MovePosition(position);
			}
			else
			{
				transform.position = position;
			}
		}
		if (animationOneShot && !_done && AnimationEnded())
		{
			_done = true;
			OnAnimationDone();
		}
	}

	private bool AnimationEnded()
	{
		bool framesEnded = _frameIds == null || _time * _fps >= _frameIds.Length;
		bool curveEnded = curveAnimation == null || curveAnimation.IsDone;
		return framesEnded && curveEnded;
	}

	private void ShowFrame()
	{
		if (_frameIds == null || _frameIds.Length == 0 || Sprite == null)
		{
			return;
		}
		int frame = (int)(_time * _fps);
		frame = animationOneShot ? Mathf.Min(frame, _frameIds.Length - 1) : frame % _frameIds.Length;
		Sprite.spriteId = _frameIds[frame];
	}

	void OnCollisionEnter(Collision collision)
	{
		if (_givesDamage && collision.gameObject.CompareTag(Constants.TagPlayer))
		{
			World.vessel.ReceiveDamage(1);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (_givesDamage && other.CompareTag(Constants.TagPlayer))
		{
			World.vessel.ReceiveDamage(1);
		}
	}
}
