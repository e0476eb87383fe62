/*
 * Records the platform this generator point last entered and sets generatorState to
 * ENTER_PLATFORM.
 */
using UnityEngine;

[System.Serializable]
public class GenPointHandler : MonoBehaviour
{
	public static int ENTER_PLATFORM = 1;
	public static int WAITING;
	
	[HideInInspector]
	public int generatorState;
	
	[HideInInspector]
	public Transform lastPlatformTransform;
	
	public GenPointHandler()
	{
		this.generatorState = GenPointHandler.WAITING;
	}

	public void OnTriggerEnter(Collider other)
	{
		int otherLayer = other.gameObject.layer;

		if(lastPlatformTransform != null)
		{
			// Once a platform is recorded, the only collider accepted is a new, non-floating
			// PLATFORM-layer one to the left of it, arriving while the state is still WAITING;
			// nothing here resets the state to WAITING.
			if(otherLayer != StageHandler.PLATFORM || other.gameObject.CompareTag(StageHandler.FLOATING_PLAT) || other.transform == this.lastPlatformTransform)
			{
				return;
			}
			else if(other.transform.position.x >= this.lastPlatformTransform.position.x || this.generatorState != GenPointHandler.WAITING)
			{
				return;
			}
		}
		
		this.generatorState = GenPointHandler.ENTER_PLATFORM;
		this.lastPlatformTransform = other.transform;
	}
}
