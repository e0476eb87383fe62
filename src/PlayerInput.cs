using UnityEngine;

/// <summary>
/// Drives the player's RaycastCharacterController. PlayerHandler feeds it every LIVE frame: while
/// LIVE it runs toward -x, jumps when asked and shoots; otherwise it stands and asks for nothing.
/// </summary>
[System.Serializable]
public class PlayerInput : RaycastCharacterInput
{
	[System.NonSerialized]
	public static int DESKTOP_INPUT = 0;
	[System.NonSerialized]
	public static int MOBILE_INPUT = 1;

	// Set on each jump performed; AudioManager plays the sound and clears it.
	[System.NonSerialized]
	public static bool needJumpSfx = false;

	public int inputType = MOBILE_INPUT;
	// Allows the second jump, in the air (Pow-Lv 2 and up).
	public bool doubleJump = false;

	public int state = PlayerHandler.NONE;
	public bool executeJumpAction = false;
	public bool executeShootAction = false;

	// A jump request is used once, until executeJumpAction is let go.
	private bool jumpTaken = false;
	private RaycastCharacterController controller;

	public void Start()
	{
		controller = GetComponent<RaycastCharacterController>();
	}

	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;

		if(!executeJumpAction)
			jumpTaken = false;
	}

	/// <summary>
	/// Shooting while asked to, and on desktop also while the right mouse button is held.
	/// </summary>
	public bool isShooting
	{
		get
		{
			if(state != PlayerHandler.LIVE)
				return false;

			return executeShootAction || (inputType == DESKTOP_INPUT && Input.GetMouseButton(1));
		}
	}

	public override float x
	{
		get { return (state == PlayerHandler.LIVE) ? -PlayerHandler.X_SPEED : 0.0f; }
	}

	/// <summary>
	/// Asks for a jump from the ground, or in the air only with doubleJump.
	/// </summary>
	public override bool jumpButtonDown
	{
		get
		{
			if(state != PlayerHandler.LIVE || !executeJumpAction || jumpTaken)
				return false;

			if(controller == null)
				controller = GetComponent<RaycastCharacterController>();

			return doubleJump || controller == null || controller.IsGrounded;
		}
	}

	public override void Jumped()
	{
		jumpTaken = true;
		needJumpSfx = true;
	}
}
