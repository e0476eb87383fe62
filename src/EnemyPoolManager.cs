/*
 * Builds and holds fixed pools of pumpkin and zombie enemies in static arrays shared by every
 * caller. Init must run first: it instantiates 18 pumpkins from six prefabs and 36 zombies from
 * twelve, parents each under this object and deactivates each handler's object. Callers then take
 * free enemies through the static fetch methods, which only read each handler's isFree flag. Clear
 * drops both arrays and destroys every child, so fetching after Clear needs another Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyPoolManager : MonoBehaviour
{
	/// <summary>
	/// Static, so every fetch sees the pools built by the last Init; null before Init and after
	/// Clear.
	/// </summary>
	[NonSerialized]
	private static PumpkinHandler[] pumpkinList;

	[NonSerialized]
	private static ZombieHandler[] zombieList;

	private Transform objectTransform;

	public Transform pumpkin01Prefab;

	public Transform pumpkin02Prefab;

	public Transform pumpkin03Prefab;

	public Transform pumpkin04Prefab;

	public Transform pumpkin05Prefab;

	public Transform pumpkin06Prefab;

	public Transform zombie01Prefab;

	public Transform zombie02Prefab;

	public Transform zombie03Prefab;

	public Transform zombie04Prefab;

	public Transform zombie05Prefab;

	public Transform zombie06Prefab;

	public Transform zombie07Prefab;

	public Transform zombie08Prefab;

	public Transform zombie09Prefab;

	public Transform zombie10Prefab;

	public Transform zombie11Prefab;

	public Transform zombie12Prefab;

	public virtual void Init()
	{
		objectTransform = GetComponent<Transform>();
		pumpkinList = new PumpkinHandler[18];
		zombieList = new ZombieHandler[36];
		int index = 0;
		Transform prefab = null;
		Transform instance = null;
		for (index = 0; index < pumpkinList.Length; index++)
		{
			// Prefabs repeat every six slots, index modulo 6, so index 8 uses pumpkin03Prefab and
			// each prefab gets three instances.
			switch (index)
			{
			case 0:
			case 6:
			case 12:
				prefab = pumpkin01Prefab;
				break;
			case 1:
			case 7:
			case 13:
				prefab = pumpkin02Prefab;
				break;
			case 2:
			case 8:
			case 14:
				prefab = pumpkin03Prefab;
				break;
			case 3:
			case 9:
			case 15:
				prefab = pumpkin04Prefab;
				break;
			case 4:
			case 10:
			case 16:
				prefab = pumpkin05Prefab;
				break;
			case 5:
			case 11:
			case 17:
				prefab = pumpkin06Prefab;
				break;
			}
			// Instances start at the prefab's own position and rotation. The handler may sit on a
			// child, and that child's GameObject is the one deactivated.
			instance = UnityEngine.Object.Instantiate(prefab, prefab.position, prefab.rotation) as Transform;
			instance.parent = objectTransform;
			pumpkinList[index] = instance.GetComponentInChildren<PumpkinHandler>();
			pumpkinList[index].gameObject.SetActive(value: false);
		}
		prefab = null;
		for (index = 0; index < zombieList.Length; index++)
		{
			// Same cycle with twelve prefabs: index 26 is 26 modulo 12 = 2, so it uses
			// zombie03Prefab.
			switch (index)
			{
			case 0:
			case 12:
			case 24:
				prefab = zombie01Prefab;
				break;
			case 1:
			case 13:
			case 25:
				prefab = zombie02Prefab;
				break;
			case 2:
			case 14:
			case 26:
				prefab = zombie03Prefab;
				break;
			case 3:
			case 15:
			case 27:
				prefab = zombie04Prefab;
				break;
			case 4:
			case 16:
			case 28:
				prefab = zombie05Prefab;
				break;
			case 5:
			case 17:
			case 29:
				prefab = zombie06Prefab;
				break;
			case 6:
			case 18:
			case 30:
				prefab = zombie07Prefab;
				break;
			case 7:
			case 19:
			case 31:
				prefab = zombie08Prefab;
				break;
			case 8:
			case 20:
			case 32:
				prefab = zombie09Prefab;
				break;
			case 9:
			case 21:
			case 33:
				prefab = zombie10Prefab;
				break;
			case 10:
			case 22:
			case 34:
				prefab = zombie11Prefab;
				break;
			case 11:
			case 23:
			case 35:
				prefab = zombie12Prefab;
				break;
			}
			instance = UnityEngine.Object.Instantiate(prefab, prefab.position, prefab.rotation) as Transform;
			instance.parent = objectTransform;
			zombieList[index] = instance.GetComponentInChildren<ZombieHandler>();
			zombieList[index].gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Returns up to count free pumpkins in pool order, fewer or an empty array when not enough are
	/// free, and null when count is zero or negative. It does not change isFree, so two calls
	/// before the caller initialises them can return the same pumpkins.
	/// </summary>
	public static PumpkinHandler[] FetchFreePumpkinsFromPool(int count)
	{
		if (count <= 0)
		{
			return null;
		}
		List<PumpkinHandler> freeList = new List<PumpkinHandler>();
		foreach (PumpkinHandler pumpkin in pumpkinList)
		{
			if (!pumpkin.isFree)
			{
				continue;
			}
			count--;
			freeList.Add(pumpkin);
			if (count <= 0)
			{
				break;
			}
		}
		return freeList.ToArray();
	}

	/// <summary>
	/// Same scan as the pumpkin fetch, over the zombie pool.
	/// </summary>
	public static ZombieHandler[] FetchFreeZombiesFromPool(int count)
	{
		if (count <= 0)
		{
			return null;
		}
		List<ZombieHandler> freeList = new List<ZombieHandler>();
		foreach (ZombieHandler zombie in zombieList)
		{
			if (!zombie.isFree)
			{
				continue;
			}
			count--;
			freeList.Add(zombie);
			if (count <= 0)
			{
				break;
			}
		}
		return freeList.ToArray();
	}

	public virtual void Clear()
	{
		pumpkinList = null;
		zombieList = null;
		// Includes inactive children and this object's own transform, which is skipped by
		// comparing it with the one cached in Init. Unity destroys the objects at the end of the
		// frame.
		Transform[] children = GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children)
		{
			if (child != objectTransform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}
}
