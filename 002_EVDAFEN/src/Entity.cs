using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Anything that can be placed in a level or handed out by the ObjectPool. Parameters are kept by
/// name, each with a normal and an expert value; the expert value is read while expert mode is on.
/// A freezable entity far outside the camera window is frozen (disabled) until the FreezeManager
/// defrosts it; alwaysAlive and keepalive entities are never frozen.
/// </summary>
public class Entity : MonoBehaviour, IFreezable
{
	public bool isCreatedFromLevel;
	public bool isInScollingLayer;
	public bool keepalive;
	public bool alwaysAlive;
	public bool freezable = true;

	private Dictionary<string, string> _normal = new Dictionary<string, string>();
	private Dictionary<string, string> _expert = new Dictionary<string, string>();
	private bool _postInitialized;

	public bool IsFrozen { get; set; }

	public bool IsPooled { get; private set; }

	protected virtual void Awake()
	{
		World.SignalUpdate += CheckFreeze;
		World.OnDisableAlwaysAliveAndKeepaliveEntities += DisableAlwaysAliveAndKeepaliveEntities;
	}

	protected virtual void OnDestroy()
	{
		World.SignalUpdate -= CheckFreeze;
		World.OnDisableAlwaysAliveAndKeepaliveEntities -= DisableAlwaysAliveAndKeepaliveEntities;
	}

	#region Parameters

	public void ResetParameters()
	{
		_normal.Clear();
		_expert.Clear();
	}

	public void SetParameter(string pName, string pValue)
	{
		SetParameter(pName, pValue, pValue);
	}

	public void SetParameter(string pName, string pNormal, string pExpert)
	{
		_normal[pName] = pNormal;
		_expert[pName] = pExpert;
	}

	/// <summary>
	/// Null when the entity has no such parameter.
	/// </summary>
	public string GetParameterString(string pName)
	{
		string value;
		Dictionary<string, string> values = UserSettings.I.expert ? _expert : _normal;
		return values.TryGetValue(pName, out value) ? value : null;
	}

	public int GetParameterInt(string pName)
	{
		return (int)GetParameterFloat(pName);
	}

	public float GetParameterFloat(string pName)
	{
		float value;
		string text = GetParameterString(pName);
		return text != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0f;
	}

	/// <summary>
	/// "true" or a non-zero number.
	/// </summary>
	public bool GetParameterBool(string pName)
	{
		string text = GetParameterString(pName);
		return text != null && (text.ToLowerInvariant() == "true" || GetParameterFloat(pName) != 0f);
	}

	public virtual void InitParametersInEditor()
	{
		SetFieldsFromParameters();
	}

	public virtual void InitParametersInRuntime()
	{
		SetFieldsFromParameters();
	}

	/// <summary>
	/// A parameter named like one of the entity's public number, flag or text fields sets it.
	/// </summary>
	private void SetFieldsFromParameters()
	{
		foreach (System.Reflection.FieldInfo field in GetType().GetFields())
		{
			if (GetParameterString(field.Name) == null || field.IsStatic)
			{
				continue;
			}
			if (field.FieldType == typeof(int)) field.SetValue(this, GetParameterInt(field.Name));
			else if (field.FieldType == typeof(float)) field.SetValue(this, GetParameterFloat(field.Name));
			else if (field.FieldType == typeof(bool)) field.SetValue(this, GetParameterBool(field.Name));
			else if (field.FieldType == typeof(string)) field.SetValue(this, GetParameterString(field.Name));
		}
	}

	#endregion

	/// <summary>
	/// Runs once the entity is placed and its parameters are set. Returns true when it has already
	/// run since the entity was made or taken from the pool, so an override has nothing more to do.
	/// A freezable entity that starts out of reach is frozen here.
	/// </summary>
	public virtual bool PostInit()
	{
		if (_postInitialized)
		{
			return true;
		}
		_postInitialized = true;
		CheckFreeze();
		return false;
	}

	#region Pooling

	/// <summary>
	/// While pooled, the entity's colliders are off, so what waits in the pool touches nothing.
	/// </summary>
	public virtual void OnTakenFromPool()
	{
		IsPooled = false;
		_postInitialized = false;
		foreach (Collider c in _pooledColliders)
		{
			c.enabled = true;
		}
		_pooledColliders.Clear();
	}

	public virtual void OnReturnedToPool()
	{
		IsPooled = true;
		foreach (Collider c in GetComponentsInChildren<Collider>())
		{
			if (c.enabled)
			{
				c.enabled = false;
				_pooledColliders.Add(c);
			}
		}
	}

	private List<Collider> _pooledColliders = new List<Collider>();

	#endregion

	public virtual void RemoveFromWorld()
	{
		Destroy(gameObject);
	}

	#region Freezing

	/// <summary>
	/// Entities that declare a Defrost of their own freeze themselves.
	/// </summary>
	void CheckFreeze()
	{
		if (IsFrozen || !freezable || alwaysAlive || keepalive || IsPooled || !isCreatedFromLevel || World.cameraFollow == null
			|| FreezesItself(GetType()))
		{
			return;
		}
		if (World.IsFrozen(transform.position.z))
		{
			IsFrozen = true;
			enabled = false;
			World.FreezeManager.AddToFrozenObjects(this);
		}
	}

	private static Dictionary<System.Type, bool> _freezesItself = new Dictionary<System.Type, bool>();

	private static bool FreezesItself(System.Type pType)
	{
		bool own;
		if (!_freezesItself.TryGetValue(pType, out own))
		{
			own = pType.GetMethod("Defrost").DeclaringType != typeof(Entity);
			_freezesItself[pType] = own;
		}
		return own;
	}

	public void Defrost()
	{
		IsFrozen = false;
		enabled = true;
	}

	#endregion

	/// <summary>
	/// Turns off an entity placed by the level that is kept alive; an override may ignore the
	/// request. What the pools hand out stays.
	/// </summary>
	public virtual void DisableAlwaysAliveAndKeepaliveEntities()
	{
		if (isCreatedFromLevel && (alwaysAlive || keepalive))
		{
			gameObject.SetActive(false);
		}
	}
}

/// <summary>
/// Something the FreezeManager holds asleep and wakes when the camera comes near.
/// </summary>
public interface IFreezable
{
	void Defrost();
}

/// <summary>
/// An entity type's data as the level loader preloads it.
/// </summary>
public class EntityData
{
	/// <summary>
	/// The assets an entity with these parameters needs, by name; none by default.
	/// </summary>
	public virtual Dictionary<string, System.Type> GetAssetsToPreload(Dictionary<string, string> pParams)
	{
		return new Dictionary<string, System.Type>();
	}
}
