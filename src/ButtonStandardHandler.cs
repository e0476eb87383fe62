using UnityEngine;

/// <summary>
/// Press feedback of a UI button: plays its sound, dips the scale a little and brings it back.
/// LoopHandler only takes a new tap, and only acts on a tap, once the button is RELEASED again.
/// Runs while the game is paused.
/// </summary>
[System.Serializable]
public class ButtonStandardHandler : MonoBehaviour
{
	[System.NonSerialized]
	public static int RELEASED = 0;
	[System.NonSerialized]
	public static int SCALE_DOWN = 1;

	// The dip reaches 85% of the scale at half time and is back to 100% after PRESS_TIME.
	private static float PRESS_SCALE = 0.85f;
	private static float PRESS_TIME = 0.2f;

	public int state = RELEASED;

	private float timer = 0;
	private Vector3 baseScale = Vector3.one;
	private Transform objectTransform;

	public void Init(int newState, int sfx)
	{
		if(sfx != AudioManager.NONE)
			AudioManager.PlaySoundFX(sfx);

		if(objectTransform == null)
			objectTransform = transform;

		// A hidden button gets no Update, so it would never come back to RELEASED.
		if(newState != SCALE_DOWN || !gameObject.activeInHierarchy)
		{
			Clear();
			return;
		}

		// A press during a press keeps the scale taken at the first one.
		if(state != SCALE_DOWN)
			baseScale = objectTransform.localScale;

		timer = 0;
		state = SCALE_DOWN;
	}

	public void Update()
	{
		if(state != SCALE_DOWN)
			return;

		float dt = Time.deltaTime;

		if(dt > 0.0625f)
			dt = 0.0625f;

		timer += dt;

		if(timer >= PRESS_TIME)
		{
			Clear();
			return;
		}

		// Down in the first half, back up in the second: 1 at 0 s, 0.85 at 0.1 s, 1 at 0.2 s.
		float half = PRESS_TIME * 0.5f;
		float depth = 1.0f - Mathf.Abs(timer - half) / half;
		objectTransform.localScale = baseScale * (1.0f - (1.0f - PRESS_SCALE) * depth);
	}

	/// <summary>
	/// Ends a press at once: the scale it had before the press, RELEASED.
	/// </summary>
	public void Clear()
	{
		if(state == SCALE_DOWN && objectTransform != null)
			objectTransform.localScale = baseScale;

		timer = 0;
		state = RELEASED;
	}

	/// <summary>
	/// A button hidden in the middle of a press is restored and released.
	/// </summary>
	public void OnDisable()
	{
		Clear();
	}
}
