/*
 * Brings a pooled platform into play and later retires it. Awake parks the platform far along x.
 * Start builds a private bonus cube from qCubePrefab under the same parent, then deactivates that
 * parent, so the platform stays hidden until Init is run as a coroutine. Init marks it LIVE and
 * picks one random scene, one random act and one of two terrain pieces. It then fills the chosen
 * act's child slots: elements roll against configured odds, a slot at the platform's centre may
 * take the cube, other slots may take pooled pumpkins or zombies, and any slot left unclaimed
 * starts its own bonus. OnBecameInvisible sets the state back to DEAD and hides the parent.
 */
using UnityEngine;
using System.Collections;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class PlatformHandler : MonoBehaviour
{
	/// <summary>
	/// DEAD and LIVE are the two values platformState takes.
	/// </summary>
	[NonSerialized]
	public static int DEAD = 1;
	[NonSerialized]
	public static int LIVE = 0;
	[NonSerialized]
	public static float DEFAULT_Y = 5.1f;
	[NonSerialized]
	public static float DEFAULT_Z = 8.5f;
	/// <summary>
	/// Starts DEAD and only becomes LIVE once Init runs.
	/// </summary>
	public int platformState = PlatformHandler.DEAD;
	/// <summary>
	/// These cached transforms are filled if null in Awake, Init and OnBecameInvisible, so any of
	/// them can run first.
	/// </summary>
	private Transform objectTransform;
	private Transform objectParentTransform;
	private Transform camTransform;
	public Transform[] sceneList;
	public Transform[] actList;
	public Transform[] terrainList;
	/// <summary>
	/// Set in Start; stays null when qCubePrefab is unset, and then no cube is ever placed.
	/// </summary>
	private BonusHandler qCubeScript;
	public Transform qCubePrefab;
	
	public virtual void Awake()
	{
		if (objectTransform == null)
		{
			objectTransform = transform;
		}
		if (objectParentTransform == null)
		{
			objectParentTransform = transform.parent;
		}
		if (camTransform == null)
		{
			camTransform = Camera.main.transform;
		}
		// Moves the platform to local x 1000 and keeps its y and z.
		Vector3 parkedPosition = objectTransform.localPosition;
		parkedPosition.x = 1000;
		objectTransform.localPosition = parkedPosition;
	}
	
	public virtual IEnumerator Init()
	{
		if (objectTransform == null)
		{
			objectTransform = transform;
		}
		if (objectParentTransform == null)
		{
			objectParentTransform = transform.parent;
		}
		if (camTransform == null)
		{
			camTransform = Camera.main.transform;
		}
		// Marked LIVE before the parent is shown, so OnBecameInvisible can retire it later.
		platformState = PlatformHandler.LIVE;
		objectParentTransform.gameObject.SetActive(true);
		int i = 0;
		if (sceneList != null)
		{
			// The int Random.Range excludes its upper bound, so the index is 0..Length-1; an empty
			// list activates nothing.
			int sceneIndex = UnityEngine.Random.Range(0, sceneList.Length);
			for (i = 0; i < sceneList.Length; i++)
			{
				if (i == sceneIndex)
				{
					sceneList[i].gameObject.SetActive(true);
					Vector3 scenePosition = sceneList[i].localPosition;
					// Lines the chosen scene up with the platform's x and lifts it DEFAULT_Y above
					// the platform's y; z is kept.
					scenePosition.x = objectTransform.localPosition.x;
					sceneList[i].localPosition = scenePosition;
					scenePosition = sceneList[i].localPosition;
					scenePosition.y = objectTransform.localPosition.y + PlatformHandler.DEFAULT_Y;
					sceneList[i].localPosition = scenePosition;
				}
				else
				{
					sceneList[i].gameObject.SetActive(false);
				}
			}
		}
		// Length must be above zero because actList[actIndex] is read after the loop.
		if (actList != null && actList.Length > 0)
		{
			int actIndex = UnityEngine.Random.Range(0, actList.Length);
			for (i = 0; i < actList.Length; i++)
			{
				if (i == actIndex)
				{
					actList[i].gameObject.SetActive(true);
					Vector3 actPosition = actList[i].localPosition;
					actPosition.x = objectTransform.localPosition.x;
					actList[i].localPosition = actPosition;
					actPosition = actList[i].localPosition;
					actPosition.y = objectTransform.localPosition.y + PlatformHandler.DEFAULT_Y;
					actList[i].localPosition = actPosition;
				}
				else
				{
					actList[i].gameObject.SetActive(false);
				}
			}
			// includeInactive is true, so slots and elements on inactive children are gathered
			// too; a slot later set to null counts as claimed.
			Component[] bonusSlots = actList[actIndex].GetComponentsInChildren(typeof(BonusHandler), true);
			Component[] elements = actList[actIndex].GetComponentsInChildren(typeof(ElementHandler), true);
			float dropLimit = 0f;
			float widthFactor = 1f;
			bool isLarge = false;
			bool isMedium = false;
			bool bigZombiePlaced = false;
			int layerMask = 0;
			Vector3 capsuleOffset = Vector3.zero;
			float capsuleRadius = 0f;
			Transform slot = null;
			// Width factor from x scale: 25 or more gives 0.7 (large), 12 or more gives 0.4
			// (medium), 8 or more gives 0.2, other non-negative scales give -1, and a negative
			// scale keeps 1.
			if (objectTransform.localScale.x >= 25f)
			{
				isLarge = true;
				widthFactor = 0.7f;
			}
			else if (objectTransform.localScale.x >= 12f)
			{
				isMedium = true;
				widthFactor = 0.4f;
			}
			else if (objectTransform.localScale.x >= 8f)
			{
				widthFactor = 0.2f;
			}
			else if (objectTransform.localScale.x >= 0f)
			{
				widthFactor = -1f;
			}
			if (elements != null && elements.Length > 0)
			{
				foreach (Component elementComponent in elements)
				{
					ElementHandler element = (ElementHandler) elementComponent;
					// Range(1, 101) yields 1..100, so a configured probability of n passes n times
					// in 100.
					int elementRoll = UnityEngine.Random.Range(1, 101);
					if (element.elementType == ElementHandler.ROCK && elementRoll <= LevelsConfigurator.ROCK_PROB || element.elementType == ElementHandler.FORK && elementRoll <= LevelsConfigurator.FORK_PROB)
					{
						// dropLimit = x + scale * factor * 0.5. For x 100 and scale 20 (0.4) it is
						// 104; for scale 5 (-1) it is 97.5, which is left of the centre.
						dropLimit = objectTransform.localPosition.x + objectTransform.localScale.x * widthFactor * 0.5f;
						// While platformDrop is set, elements at or past dropLimit stay off.
						if (element.transform.position.x >= dropLimit && StageHandler.platformDrop)
						{
							continue;
						}
						element.InitElement();
					}
				}
			}
			// Waits one frame, so the capsule checks below run on the next frame, after the
			// activations above.
			yield return null;
			if (bonusSlots != null && bonusSlots.Length > 0)
			{
				i = 0;
				// Only slots within 0.1 of the platform's world x try for the cube. The first one
				// whose roll passes ends the loop whether or not the cube fits, so each Init makes
				// at most one cube attempt.
				while (i < bonusSlots.Length)
				{
					slot = bonusSlots[i].transform;
					Vector3 cubePosition = slot.position;
					cubePosition.y = PlatformHandler.DEFAULT_Y + objectTransform.localPosition.y + 4f;
					if (cubePosition.x <= objectTransform.position.x + 0.1f && cubePosition.x >= objectTransform.position.x - 0.1f)
					{
						int cubeRoll = UnityEngine.Random.Range(1, 101);
						if (qCubeScript != null && cubeRoll <= LevelsConfigurator.QCUBE_PROB)
						{
							layerMask = 1 << StageHandler.OBSTACLE | 1 << StageHandler.PLATFORM_FLOAT;
							capsuleOffset = new Vector3(0f, -12f, 0f);
							capsuleRadius = 1f;
							// A capsule reaching 12 units down with radius 1 tests the obstacle
							// and floating-platform layers; any hit means no cube.
							if (Physics.CheckCapsule(cubePosition, cubePosition + capsuleOffset, capsuleRadius, layerMask))
							{
								break;
							}
							qCubeScript.InitElement(cubePosition, Vector3.zero);
							// Nulling the slot keeps enemies and the final bonus pass away from
							// it.
							bonusSlots[i] = null;
							break;
						}
					}
					i++;
				}
			}
			if (bonusSlots != null && bonusSlots.Length > 0)
			{
				// i indexes the pumpkin and zombie pool arrays, while slotIndex walks the slots
				// from last to first. Pumpkins are fetched up to the slot count, zombies up to 36.
				PumpkinHandler[] pumpkins = EnemyPoolManager.FetchFreePumpkinsFromPool(bonusSlots.Length);
				ZombieHandler[] zombies = EnemyPoolManager.FetchFreeZombiesFromPool(36);
				if (pumpkins.Length > 0 || zombies.Length > 0)
				{
					int pumpkinLimit = LevelsConfigurator.PUMPKIN_PROB;
					// Cumulative thresholds. With PUMPKIN_PROB 20 and ZOMBIE_PROB 30, a roll of 15
					// gives a pumpkin, 35 a zombie and 60 nothing.
					int zombieLimit = LevelsConfigurator.ZOMBIE_PROB + pumpkinLimit;
					dropLimit = objectTransform.localPosition.x + objectTransform.localScale.x * widthFactor * 0.5f;
					for (i = 0; i < bonusSlots.Length; i++)
					{
						int slotIndex = bonusSlots.Length - 1 - i;
						// Stops once i has passed the size of both fetched arrays.
						if (i >= pumpkins.Length && i >= zombies.Length)
						{
							break;
						}
						if (bonusSlots[slotIndex] == null)
						{
							continue;
						}
						slot = bonusSlots[slotIndex].transform;
						// Skips slots at or past dropLimit while platformDrop is set, or while
						// lastPlatformDist is within 0.5 of PLATFORM_DIST_HIGH, and skips any slot
						// tagged NO_CHANGE.
						if (slot.position.x >= dropLimit && StageHandler.platformDrop || slot.position.x >= dropLimit && StageHandler.lastPlatformDist >= StageHandler.PLATFORM_DIST_HIGH - 0.5f || bonusSlots[slotIndex].CompareTag(StageHandler.NO_CHANGE))
						{
							continue;
						}
						int enemyRoll = UnityEngine.Random.Range(1, 101);
						// When an array has run out at this i, its limit drops to 0 and that kind
						// is not chosen. zombieLimit keeps the pumpkin share, so zombies then span
						// 1..zombieLimit.
						if (i >= pumpkins.Length)
						{
							pumpkinLimit = 0;
						}
						if (i >= zombies.Length)
						{
							zombieLimit = 0;
						}
						if (enemyRoll > 0 && enemyRoll <= pumpkinLimit)
						{
							Vector3 pumpkinPosition = slot.position;
							pumpkinPosition.y = PlatformHandler.DEFAULT_Y + objectTransform.localPosition.y;
							pumpkins[i].transform.position = pumpkinPosition;
							layerMask = 1 << StageHandler.OBSTACLE | 1 << StageHandler.PLATFORM_FLOAT;
							capsuleOffset = new Vector3(0f, -6f, 0f);
							capsuleRadius = 1.5f;
							// If the 1.5-radius capsule, 6 units down, is clear, the type is
							// rolled. On a hit, a 0.5-radius capsule is tested against floating
							// platforms only. If that also hits, the pumpkin is forced to TYPE_02;
							// otherwise the slot is left for the bonus pass.
							if (Physics.CheckCapsule(pumpkinPosition, pumpkinPosition + capsuleOffset, capsuleRadius, layerMask))
							{
								capsuleRadius = 0.5f;
								layerMask = 1 << StageHandler.PLATFORM_FLOAT;
								if (Physics.CheckCapsule(pumpkinPosition, pumpkinPosition + capsuleOffset, capsuleRadius, layerMask))
								{
									pumpkins[i].elementType = PumpkinHandler.PUMPKIN_TYPE_02;
									pumpkins[i].InitElement();
									bonusSlots[slotIndex] = null;
								}
							}
							else
							{
								int pumpkinTypeRoll = UnityEngine.Random.Range(1, 101);
								int pumpkinType01Limit = LevelsConfigurator.PUMPKIN_TYPE_01_PROB;
								if (pumpkinTypeRoll > 0 && pumpkinTypeRoll <= pumpkinType01Limit)
								{
									pumpkins[i].elementType = PumpkinHandler.PUMPKIN_TYPE_01;
								}
								else
								{
									pumpkins[i].elementType = PumpkinHandler.PUMPKIN_TYPE_02;
								}
								pumpkins[i].InitElement();
								bonusSlots[slotIndex] = null;
							}
						}
						else if (enemyRoll > pumpkinLimit && enemyRoll <= zombieLimit)
						{
							Vector3 zombiePosition = slot.position;
							zombiePosition.y = PlatformHandler.DEFAULT_Y + objectTransform.localPosition.y;
							bool bigZombie = false;
							// A big zombie is possible only on large or medium platforms, only
							// once per Init, and only for slots whose world x is at or below the
							// platform's local x.
							if (UnityEngine.Random.Range(1, 101) <= LevelsConfigurator.BIG_ZOMBIE_PROB)
							{
								if (isLarge || isMedium)
								{
									if (!bigZombiePlaced)
									{
										if (slot.position.x <= objectTransform.localPosition.x)
										{
											bigZombie = true;
										}
									}
								}
							}
							layerMask = 1 << StageHandler.OBSTACLE | 1 << StageHandler.PLATFORM_FLOAT;
							capsuleOffset = new Vector3(0f, -6f, 0f);
							if (!bigZombie)
							{
								capsuleRadius = 1.7f;
							}
							else
							{
								capsuleRadius = 7f;
							}
							// Cumulative type table. With BIOHAZARD 10 and DOCTOR 15, rolls 1-10
							// give biohazard and 11-25 give doctor. A roll past the last limit
							// leaves zombieType at -1.
							int zombieTypeRoll = UnityEngine.Random.Range(1, 101);
							int biohazardLimit = LevelsConfigurator.ZOMBIE_TYPE_BIOHAZARD_PROB;
							int doctorLimit = LevelsConfigurator.ZOMBIE_TYPE_DOCTOR_PROB + biohazardLimit;
							int maidLimit = LevelsConfigurator.ZOMBIE_TYPE_MAID_PROB + doctorLimit;
							int mummyLimit = LevelsConfigurator.ZOMBIE_TYPE_MUMMY_PROB + maidLimit;
							int nurseLimit = LevelsConfigurator.ZOMBIE_TYPE_NURSE_PROB + mummyLimit;
							int pirateLimit = LevelsConfigurator.ZOMBIE_TYPE_PIRATE_PROB + nurseLimit;
							int queenLimit = LevelsConfigurator.ZOMBIE_TYPE_QUEEN_PROB + pirateLimit;
							int repairmanLimit = LevelsConfigurator.ZOMBIE_TYPE_REPAIRMAN_PROB + queenLimit;
							int rockmanLimit = LevelsConfigurator.ZOMBIE_TYPE_ROCKMAN_PROB + repairmanLimit;
							int whitecollarLimit = LevelsConfigurator.ZOMBIE_TYPE_WHITECOLLAR_PROB + rockmanLimit;
							int zombieboyLimit = LevelsConfigurator.ZOMBIE_TYPE_ZOMBIEBOY_PROB + whitecollarLimit;
							int zombierobotLimit = LevelsConfigurator.ZOMBIE_TYPE_ZOMBIEROBOT_PROB + zombieboyLimit;
							int zombieType = -1;
							if (zombieTypeRoll > 0 && zombieTypeRoll <= biohazardLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_01_BIOHAZARD;
							}
							else if (zombieTypeRoll > biohazardLimit && zombieTypeRoll <= doctorLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_02_DOCTOR;
							}
							else if (zombieTypeRoll > doctorLimit && zombieTypeRoll <= maidLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_03_MAID;
							}
							else if (zombieTypeRoll > maidLimit && zombieTypeRoll <= mummyLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_04_MUMMY;
							}
							else if (zombieTypeRoll > mummyLimit && zombieTypeRoll <= nurseLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_05_NURSE;
							}
							else if (zombieTypeRoll > nurseLimit && zombieTypeRoll <= pirateLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_06_PIRATE;
							}
							else if (zombieTypeRoll > pirateLimit && zombieTypeRoll <= queenLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_07_QUEEN;
							}
							else if (zombieTypeRoll > queenLimit && zombieTypeRoll <= repairmanLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_08_REPAIRMAN;
							}
							else if (zombieTypeRoll > repairmanLimit && zombieTypeRoll <= rockmanLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_09_ROCKMAN;
							}
							else if (zombieTypeRoll > rockmanLimit && zombieTypeRoll <= whitecollarLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_10_WHITECOLLAR;
							}
							else if (zombieTypeRoll > whitecollarLimit && zombieTypeRoll <= zombieboyLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_11_ZOMBIEBOY;
							}
							else if (zombieTypeRoll > zombieboyLimit && zombieTypeRoll <= zombierobotLimit)
							{
								zombieType = ZombieHandler.ZOMBIE_12_ZOMBIEROBOT;
							}
							bool holeMode = false;
							// Hole mode applies on stage 1 or below, on small platforms while
							// platformHole is set, for a big zombie, or past dropLimit while
							// platformHole is set.
							if (StageHandler.currentStage <= 1 || (!isLarge && !isMedium && StageHandler.platformHole || (bigZombie || zombiePosition.x >= dropLimit && StageHandler.platformHole)))
							{
								holeMode = true;
							}
							// Uses the same two-step capsule test as pumpkins, with radius 1.7 or
							// 7 for a big zombie. The fallback path spawns a normal-size zombie,
							// raised by 4 half of the time.
							if (Physics.CheckCapsule(zombiePosition, zombiePosition + capsuleOffset, capsuleRadius, layerMask))
							{
								capsuleRadius = 0.5f;
								layerMask = 1 << StageHandler.PLATFORM_FLOAT;
								if (Physics.CheckCapsule(zombiePosition, zombiePosition + capsuleOffset, capsuleRadius, layerMask))
								{
									// Takes the first free pooled zombie of the rolled type.
									// Zombie placement never nulls the slot, so the bonus pass
									// below still runs on it.
									foreach (ZombieHandler zombie in zombies)
									{
										if (zombieType == zombie.enemyType && zombie.isFree)
										{
											if (UnityEngine.Random.Range(0, 2) == 0)
											{
												zombiePosition.y = zombiePosition.y + 4f;
											}
											zombie.transform.position = zombiePosition;
											zombie.InitElement(false, holeMode);
											break;
										}
									}
								}
							}
							else
							{
								foreach (ZombieHandler zombie in zombies)
								{
									if (zombieType == zombie.enemyType && zombie.isFree)
									{
										zombie.transform.position = zombiePosition;
										zombie.InitElement(bigZombie, holeMode);
										if (bigZombie)
										{
											bigZombiePlaced = true;
										}
										break;
									}
								}
							}
						}
					}
				}
			}
			if (bonusSlots != null && bonusSlots.Length > 0)
			{
				// Every slot not nulled above starts its own bonus.
				foreach (Component bonusComponent in bonusSlots)
				{
					BonusHandler bonus = (BonusHandler) bonusComponent;
					if (bonus != null)
					{
						bonus.InitElement();
					}
				}
			}
		}
		// Range(0, 2) yields 0 or 1. terrainList must hold at least two entries, and only those
		// two are toggled.
		int terrainIndex = UnityEngine.Random.Range(0, 2);
		if (terrainIndex == 0)
		{
			terrainList[0].gameObject.SetActive(true);
			terrainList[1].gameObject.SetActive(false);
		}
		else if (terrainIndex == 1)
		{
			terrainList[1].gameObject.SetActive(true);
			terrainList[0].gameObject.SetActive(false);
		}
		yield return null;
	}
	
	public virtual void Start()
	{
		if (qCubePrefab != null)
		{
			Transform qCubeObject = null;
			qCubeObject = (Transform) UnityEngine.Object.Instantiate(qCubePrefab, qCubePrefab.position, qCubePrefab.rotation);
			// The cube is parented to the platform's parent, so it is shown and hidden with the
			// platform.
			qCubeObject.parent = objectTransform.parent;
			qCubeScript = (BonusHandler) qCubeObject.GetComponentInChildren(typeof(BonusHandler));
			qCubeScript.gameObject.SetActive(false);
		}
		// Hidden until Init reactivates the parent.
		objectParentTransform.gameObject.SetActive(false);
	}
	
	public virtual void OnBecameVisible()
	{
	}
	
	public virtual void OnBecameInvisible()
	{
		if (objectTransform == null)
		{
			objectTransform = transform;
		}
		if (objectParentTransform == null)
		{
			objectParentTransform = transform.parent;
		}
		if (camTransform == null)
		{
			camTransform = Camera.main.transform;
		}
		// Only a LIVE platform is retired, and only when the camera's world x is below the
		// platform's local x.
		if (this.platformState == PlatformHandler.LIVE)
		{
			if (camTransform.position.x < objectTransform.localPosition.x)
			{
				this.platformState = PlatformHandler.DEAD;
				objectParentTransform.gameObject.SetActive(false);
			}
		}
	}
	
	public virtual void Main()
	{
	}
}
