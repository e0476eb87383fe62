using UnityEngine;

/// <summary>
/// The hittable part of the question cube. BonusHandler starts the cube's bounce and the special
/// bonus once bonusObtained is set, and resets it when the bounce ends.
/// </summary>
[System.Serializable]
public class UnBreakableBrick : MonoBehaviour
{
	[HideInInspector]
	public bool bonusObtained = false;

	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == StageHandler.PLAYER)
			bonusObtained = true;
	}

	/// <summary>
	/// A hit on a cube that is put away before its bounce does not carry over to its next use.
	/// </summary>
	public void OnDisable()
	{
		bonusObtained = false;
	}
}
