using UnityEngine;

/// <summary>
/// Pops a screen in and out by scaling its own transform. A fade-in grows it from nothing past
/// maxScale and settles at its normal size, then NONE; a fade-out shrinks it to nothing, then DONE
/// until Clear. Input waits for NONE. Runs while the game is paused.
/// </summary>
[System.Serializable]
public class ScreenTransition : MonoBehaviour
{
	[System.NonSerialized]
	public static int NONE = -1;
	[System.NonSerialized]
	public static int START_FADE_IN = 1;
	[System.NonSerialized]
	public static int START_FADE_OUT = 2;
	[System.NonSerialized]
	public static int DONE = 3;

	public int state = NONE;

	// Scale relative to the normal size, taken from localScale at the first Init or SetStartPos.
	private float factor = 1;
	private bool growing = false;
	private float speed = 0;
	private float maxScale = 1;
	private bool hasNormalScale = false;
	private Vector3 normalScale = Vector3.one;
	private Transform objectTransform;

	/// <summary>
	/// speed is in normal sizes per second. For example, speed 5 and maxScale 1.1 grow to 1.1 in
	/// 0.22 s and settle at 1 0.02 s later; speed 4 shrinks from 1 to nothing in 0.25 s.
	/// </summary>
	public void Init(int type, float speed, float maxScale)
	{
		CaptureNormalScale();

		this.speed = speed;
		this.maxScale = Mathf.Max(maxScale, 1.0f);

		if(type == START_FADE_IN)
		{
			factor = 0;
			growing = true;
			state = START_FADE_IN;
		}
		else if(type == START_FADE_OUT)
		{
			state = START_FADE_OUT;
		}
		ApplyScale();
	}

	/// <summary>
	/// Places the screen where a fade of that type starts (START_FADE_IN: scale zero, hidden),
	/// leaving the state as it is.
	/// </summary>
	public void SetStartPos(int type)
	{
		CaptureNormalScale();

		if(type == START_FADE_IN)
			factor = 0;
		else
			factor = 1;
		ApplyScale();
	}

	public void Update()
	{
		float dt = Time.deltaTime;

		if(dt > 0.0625f)
			dt = 0.0625f;

		if(state == START_FADE_IN)
		{
			if(growing)
			{
				factor += dt * speed;
				if(factor >= maxScale)
				{
					factor = maxScale;
					growing = false;
				}
			}
			else
			{
				factor -= dt * speed;
				if(factor <= 1)
				{
					factor = 1;
					state = NONE;
				}
			}
			ApplyScale();
		}
		else if(state == START_FADE_OUT)
		{
			factor -= dt * speed;
			if(factor <= 0)
			{
				factor = 0;
				state = DONE;
			}
			ApplyScale();
		}
	}

	/// <summary>
	/// Back to NONE at the normal size, also in the middle of a fade.
	/// </summary>
	public void Clear()
	{
		CaptureNormalScale();

		factor = 1;
		growing = false;
		state = NONE;
		ApplyScale();
	}

	private void CaptureNormalScale()
	{
		if(objectTransform == null)
			objectTransform = transform;

		if(!hasNormalScale)
		{
			normalScale = objectTransform.localScale;
			hasNormalScale = true;
		}
	}

	private void ApplyScale()
	{
		objectTransform.localScale = normalScale * factor;
	}
}
