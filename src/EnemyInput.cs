using UnityEngine;

/// <summary>
/// Drives a zombie's RaycastCharacterController: ZombieHandler feeds it each frame. A LIVE zombie
/// on screen walks toward +x, at the player; otherwise it stands. Zombies never jump.
/// </summary>
[System.Serializable]
public class EnemyInput : RaycastCharacterInput
{
	public int state = ZombieHandler.NONE;
	public bool isVisible = false;

	public override float x
	{
		get { return (state == ZombieHandler.LIVE && isVisible) ? ZombieHandler.X_SPEED : 0.0f; }
	}

	public override bool jumpButtonDown
	{
		get { return false; }
	}
}
