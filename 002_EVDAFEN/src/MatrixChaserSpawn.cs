/*
 * Shares one pool of chasers among all spawners through static lists. The first spawner to start
 * in a given frame becomes the control spawner: it builds the lists, prefills six frozen offscreen
 * chasers and, on each beat, recycles chasers that sit in frozen zones. Any unfrozen spawner then
 * places a chaser unless an active one is already within 380 units of it along z.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatrixChaserSpawn : Entity
{
	static List<MatrixChaser> _chasers;
	static List<MatrixChaser> _pool;

	static int lastLevelLoad = -1;
	static Vector3 offscreen = new Vector3(0, 1000, 0);
	bool _isControlSpawner;
	public GameObject MatrixChaserPrefab;
		
	void Start ()
	{
		if (lastLevelLoad == Time.frameCount) return;
		
		_isControlSpawner = true;
		lastLevelLoad = Time.frameCount;
		_chasers = new List<MatrixChaser>();
		_pool = new List<MatrixChaser>();
		for (int i = 0; i < 6; i++)
		{
			_pool.Add(CreateChaser());
		}
	}

	void OnDisable()
	{
		_chasers = new List<MatrixChaser>();
		_pool = new List<MatrixChaser>();
	}
	
	MatrixChaser GetChaserFromPool()
	{
		int index = _pool.Count-1;
		MatrixChaser chaser;
		if (index >= 0)
		{
			chaser = _pool[index];
			_pool.RemoveAt(index);
		}
		else
		{
			chaser = CreateChaser();
		}
		// Chasers appear 128 units to the side of the spawner on x.
		chaser.transform.position = transform.position + new Vector3(128, 0, 0);
		chaser.IsFrozen = false;
		return chaser;
	}
	
	void ReturnToPool(MatrixChaser pObject)
	{
		pObject.IsFrozen = true;
		pObject.transform.position = offscreen;
		_pool.Add(pObject);
	}
	
	MatrixChaser CreateChaser()
	{
		var rv = Instantiate(MatrixChaserPrefab) as GameObject;
		rv.AddComponent<MeshDistortionParent>();
		var chaser = rv.GetComponent<MatrixChaser>();
		chaser.transform.position = offscreen;
		chaser.IsFrozen = true;
		return chaser;
	}

	int lastSpawnTime;
	void Update ()
	{
		if (World.IsFrozen(transform.position.z))
		{
			return;
		}
		if (World.startTime + 7f > Time.time)
		{
			return;
		}
		// Beats are 4.266667 s apart, shifted by 0.34 s: at t = 10, (10 - 0.34) / 4.266667 = 2.26,
		// so this is beat 2.
		int spawnTime = Mathf.FloorToInt((Time.time + 0.66f - 1) / 4.266667f);
		if (spawnTime != lastSpawnTime)
		{
			lastSpawnTime = spawnTime;
			if (_isControlSpawner)
			{
				// Walks backwards so that RemoveAt does not skip entries.
				for (int i = _chasers.Count-1; i >= 0; i--)
				{
					if (World.IsFrozen(_chasers[i].transform.position.z))
					{
						ReturnToPool(_chasers[i]);
						_chasers.RemoveAt(i);
					}
				}
			}
			foreach (MatrixChaser chaser in _chasers)
			{
				if (Mathf.Abs(chaser.transform.position.z - transform.position.z) < 380)
				{
					return;
				}
			}
			_chasers.Add(GetChaserFromPool());
		}
	}
}
