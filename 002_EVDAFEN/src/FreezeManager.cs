using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds objects asleep in buckets of sectorHeight along z and wakes them once they fall inside a
/// box around the camera window.
/// </summary>
public class FreezeManager : MonoBehaviour
{
	private const float AwakeHeight = 720; // 4.5 * 480 / 3
	private const float AwakeWidth = 480;
	private const float sectorHeight = 1000;


	/// <summary>
	/// FreezedEntry.
	/// Holds FreezedEntry. Use Sector property to access sector.
	/// </summary>
	/// <remarks>FreezedEntry is used in Sectorlist and EntryMap</remarks>
	private struct FreezedEntry
	{
		/// <summary>
		/// Truncates toward zero, so z from -999 to 999 all map to sector 0.
		/// </summary>
		public int Sector
		{
			get { return (int)(pos.z / sectorHeight); }
		}

		public Vector3 pos;
		public MonoBehaviour monoBehaviour;
	}

	CameraFollow cameraFollow;

	Dictionary<int, List<FreezedEntry>> Sectors;
	Dictionary<MonoBehaviour, FreezedEntry> EntryMap;

	void Awake()
	{
		Sectors = new Dictionary<int, List<FreezedEntry>>();
		EntryMap = new Dictionary<MonoBehaviour, FreezedEntry>();
	}

	void Start()
	{
		cameraFollow = World.cameraFollow;
	}

	void Update()
	{
		int startS = zToSector(cameraFollow.windowPosZ - AwakeHeight);
		int endS = zToSector(cameraFollow.windowPosZ + AwakeHeight);

		// Only sectors overlapping the awake band are scanned; each entry still gets an exact
		// bounds check.
		for (int sector = startS; sector <= endS; sector++)
		{
			var list = GetSectorList(sector);
			if (list != null)
			{
				// Iterates backwards so RemoveAt does not skip the next element.
				for (int i = list.Count - 1; i >= 0; i--)
				{
					FreezedEntry entry = list[i];
					if (IsWithinDefrostArea(entry.pos))
					{
						(entry.monoBehaviour as IFreezable).Defrost();
						list.RemoveAt(i);
						EntryMap.Remove(entry.monoBehaviour);
					}
				}
			}
		}
	}

	private int zToSector(float z)
	{
		return (int)(z / sectorHeight);
	}

	private bool IsWithinDefrostArea(Vector3 pos)
	{
		if (pos.z > cameraFollow.windowPosZ + AwakeHeight)
		{
			return false;
		}
		if (pos.z < cameraFollow.windowPosZ - AwakeHeight)
		{
			return false;
		}
		if (pos.x > cameraFollow.windowPosX + AwakeWidth)
		{
			return false;
		}
		if (pos.x < cameraFollow.windowPosX - AwakeWidth)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Adds to frozen objects.
	/// </summary>
	/// <param name="pBehaviour">P behaviour.</param>
	/// <remarks>
	/// This function only works on classes that use MonoBehaviour because damn unity gameobjects was a pleasant idea.</remarks>
	public void AddToFrozenObjects(MonoBehaviour pBehaviour)
	{
		FreezedEntry entry = new FreezedEntry
		{
			pos = pBehaviour.transform.position,
			monoBehaviour = pBehaviour
		};
		InsertEntry(entry);
	}

	public void RemoveFromFrozenObjects(MonoBehaviour pBehaviour)
	{
		if (EntryMap.ContainsKey(pBehaviour))
		{
			FreezedEntry entry = EntryMap[pBehaviour];
			RemoveEntry(entry);
		}
	}

	#region List/map helper functions
	/// <summary>
	/// Inserts the entry.
	/// </summary>
	/// <param name="entry">Entry.</param>
	private void InsertEntry(FreezedEntry entry)
	{
		// Re-adding an object replaces its earlier entry, keeping one entry per behaviour in both
		// maps.
		if (EntryMap.ContainsKey(entry.monoBehaviour))
		{
			RemoveEntry(EntryMap[entry.monoBehaviour]);
		}

		List<FreezedEntry> list = GetSectorList(entry.Sector);

		if (list == null)
		{
			Sectors[entry.Sector] = list = new List<FreezedEntry>();
		}

		list.Add(entry);
		EntryMap.Add(entry.monoBehaviour, entry);
	}

	/// <summary>
	/// Gets the sector list. Undefined unless SectorId exists in Sectors map.
	/// </summary>
	/// <returns>The sector list. Null if no sector 'SectorId' in dictionary</returns>
	/// <param name="SectorId">Sector identifier.</param>
	/// <remarks>This function does not add, nor create a list with List[SectorId] in case the sector key does not exist in the dictionary.</remarks>
	private List<FreezedEntry> GetSectorList(int SectorId)
	{
		if (Sectors.ContainsKey(SectorId))
		{
			return Sectors[SectorId];
		}
		return null;
	}

	/// <summary>
	/// Finds the list from the stored position, so the sector matches the one used on insert even
	/// if the object has since moved.
	/// </summary>
	private void RemoveEntry(FreezedEntry entry)
	{
		List<FreezedEntry> list = GetSectorList(entry.Sector);

		if (list != null)
		{
			list.Remove(entry);
		}
		EntryMap.Remove(entry.monoBehaviour);
	}

	#endregion
}
