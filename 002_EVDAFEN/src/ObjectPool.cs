/*
 * Keeps one Pool<Entity> per prefab type, built in Start from the Entries list, and hands out and
 * takes back entities by their type. Instances are parked as children of the pool at an offscreen
 * position and are told through OnReturnedToPool and OnTakenFromPool when they move in and out.
 * The static instance is set on Awake and OnEnable, cleared on OnDisable, and otherwise looked up
 * through the object named !ObjectPool. Entries added by AddAsset only get a pool if they are
 * added before Start runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using EVDAFEN;


[AddComponentMenu("Gameplay/ObjectPool")]
public class ObjectPool : MonoBehaviour
{
	
	public static ObjectPool _instance;
	
	/// <summary>
	/// Keyed by each prefab's exact runtime type, so lookups by a base or derived type miss.
	/// </summary>
	public Dictionary<System.Type, Pool<Entity>> _pools;
	
	
	
	#region  Serialized
	
	[Serializable]
	public class ObjectPoolEntry
	{
		[SerializeField]
		public Entity Prefab;
		[SerializeField]
		public int    Count;
	}
	
	[SerializeField]
	public ObjectPoolEntry[] Entries;

	#endregion
	
	private static Vector3 offscreen = new Vector3(0f, 1000f, 0f);
	
	
	public static ObjectPool instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = (ObjectPool)GameObject.Find("!ObjectPool").GetComponent<ObjectPool>();
			}

			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}
	
	Transform _transform;
	
	void OnEnable()
	{
		instance      = this;

		_transform = this.transform;
	}
	
	
	void Awake()
	{
		instance      = this;
		
		_transform = this.transform;
	}
	
	
	void OnDisable()
	{
		instance = null;
	}
	
	public static void AddAsset<T>(string pAssetPath, int pCount)
		where T:Entity
	{
	}
	
	public static void AddAsset<T>(T pAsset, int pCount)
		where T:Entity
	{
		// HasAsset uses is, so a prefab of a derived type already counts as present and the call
		// adds nothing.
		if(instance.HasAsset<T>())
		{
			return;
		}

		
		int newEntriesCount = instance.Entries.Length + 1;

		ObjectPoolEntry[] newEntries = new ObjectPoolEntry[newEntriesCount];

		instance.Entries.CopyTo(newEntries, 0);

		instance.Entries = newEntries;



		ObjectPoolEntry c1 = new ObjectPoolEntry();
		c1.Prefab = pAsset;
		c1.Count  = pCount;
		instance.Entries[newEntriesCount - 1] = c1;

	}
	
	
	public bool HasAsset<T>()
	{
		foreach (var item in Entries) 
		{
			if (item.Prefab is T)
			{
				return true;
			}
		}
		return false;
	}	
	
	void Start()
	{
		_pools = new Dictionary<System.Type, Pool<Entity>>();
		
		foreach(var i in Entries)
		{
			Entity prefab = i.Prefab;
			
			
			System.Func<Entity> factoryMethod = (() => 
			{
				Entity e1 = (Entity)UnityEngine.Object.Instantiate(prefab);
				
				if(e1 == null)
				{
					Debug.LogError("Cannot create from pool " + prefab.GetType());
					return null;
				}
				
				e1.transform.parent = _transform;
				e1.transform.position = offscreen;

				e1.OnReturnedToPool();

				return e1;
			});
			
			// Dictionary.Add throws if two entries have prefabs of the same type.
			this._pools.Add(i.Prefab.GetType(), new Pool<Entity>(factoryMethod, i.Count, useFactory: true));
		}
	}
	

	IEnumerator RemoveTemporaryCamera(GameObject pG)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Destroy(pG);
		
	}
	
	public T GetObjectForType<T>()
		where T : Entity
	{		
		Pool<Entity> tmp;
		
		bool found = _pools.TryGetValue(typeof(T), out tmp);
		if(found)
		{
			object o = tmp.Take();

			T r = o as T;

			// Logged and returned as null if the taken object is not a T.
			if (r == null)
			{
				Debug.LogWarning("Could not Take "+typeof(T).ToString()+ " obj: " + o);

			}
			else
			{
				r.OnTakenFromPool();
			}
			return r;
		}
		Debug.Log("No pool of that type! " + typeof(T).ToString());
		
		return null;
	}
	
	public void PoolObject<T>(T pEntity)
		where T : Entity
	{ 
		Pool<Entity> tmp;
		
		// typeof(T) is the type argument, not pEntity.GetType(), so the call must use the entity's
		// exact type to find its pool.
		bool found = _pools.TryGetValue(typeof(T), out tmp);
		
		if(found)
		{
			tmp.Recycle(pEntity);
			
			pEntity.transform.parent = _transform;
			pEntity.transform.position = offscreen;
			pEntity.OnReturnedToPool();
		}
		else
		{
			Debug.Log("No pool of that type! " + typeof(T).ToString());
		}
		
		
	}
	
	
	
	
	
	
}
