/*
 * Forwards a renderer's visibility callbacks to whichever handler reference is set. It checks
 * enemy, element, bonus and ragdoll in that order, so only the first non-null one is served.
 */
using UnityEngine;

[System.Serializable]
public class VisibilityHandler : MonoBehaviour
{ 	
	public ZombieHandler enemyScript;
	public ElementHandler elementScript;
	public BonusHandler bonusScript;
	public RagdollHandler ragdollScript;
			
	public VisibilityHandler()
	{
	}

	public void OnBecameVisible()
	{
		if(enemyScript != null)
		{
			// A zombie is woken only from NONE, so becoming visible again while alive or dying
			// does not restart it.
			if(!enemyScript.isVisible && enemyScript.state == ZombieHandler.NONE) 
			{
				enemyScript.isVisible = true;
				enemyScript.state = ZombieHandler.BORN;
			}
		}
		
		else if(elementScript != null)
		{
			if(!elementScript.isVisible) 
				elementScript.isVisible = true;
		}		
		
		else if(bonusScript != null)
		{
			if(!bonusScript.isVisible) 
				bonusScript.isVisible = true;		
		}
		
		else if(ragdollScript != null)
		{
			if(!ragdollScript.isVisible) 
				ragdollScript.isVisible = true;
		}
	}
	
	public void OnBecameInvisible()
	{
		if(enemyScript != null)
		{
			if(enemyScript.isVisible && enemyScript.state != ZombieHandler.DEAD) 
			{
				// do not free on exit! periodical spawns are controlled through StageHandler script
			}
		}
		
		else if(elementScript != null)
		{
			// Elements and bonuses go back to their pools once seen and then lost; zombies and
			// ragdolls are left alone.
			if(elementScript.isVisible) 
				elementScript.FreeElement();
		}
		
		else if(bonusScript != null)
		{
			if(bonusScript.isVisible) 
				bonusScript.FreeElement();
		}
		
		else if(ragdollScript != null)
		{
			if(ragdollScript.isVisible) 
			{
				// let debris alive outside yet visible by camera
			}
		}
	}
}
