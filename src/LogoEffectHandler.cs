using UnityEngine;

/// <summary>
/// Splash logo: fades in, holds, fades out, then DONE without any input. About 3 s in all.
/// </summary>
[System.Serializable]
public class LogoEffectHandler : MonoBehaviour
{
	[System.NonSerialized]
	public static int NONE = -1;
	[System.NonSerialized]
	public static int FADE_IN = 1;
	[System.NonSerialized]
	public static int HOLD = 2;
	[System.NonSerialized]
	public static int FADE_OUT = 3;
	[System.NonSerialized]
	public static int DONE = 4;

	// Seconds for each fade and for the hold at full alpha.
	private static float FADE_TIME = 1.0f;
	private static float HOLD_TIME = 1.0f;

	public int state = NONE;

	private float timer = 0;
	private Renderer objectRenderer;

	/// <summary>
	/// Shows the logo at alpha 0 and starts the fade-in.
	/// </summary>
	public void Init()
	{
		if(objectRenderer == null)
			objectRenderer = GetComponent<Renderer>();

		gameObject.SetActive(true);
		objectRenderer.enabled = true;
		SetAlpha(0);
		timer = 0;
		state = FADE_IN;
	}

	public void Update()
	{
		float dt = Time.deltaTime;

		if(dt > 0.0625f)
			dt = 0.0625f;

		if(state == FADE_IN)
		{
			timer += dt;
			if(timer >= FADE_TIME)
			{
				timer = 0;
				state = HOLD;
				SetAlpha(1);
			}
			else
				SetAlpha(timer / FADE_TIME);
		}
		else if(state == HOLD)
		{
			timer += dt;
			if(timer >= HOLD_TIME)
			{
				timer = 0;
				state = FADE_OUT;
			}
		}
		else if(state == FADE_OUT)
		{
			timer += dt;
			if(timer >= FADE_TIME)
			{
				timer = 0;
				state = DONE;
				SetAlpha(0);
			}
			else
				SetAlpha(1.0f - timer / FADE_TIME);
		}
	}

	/// <summary>
	/// Hides the logo, NONE.
	/// </summary>
	public void Clear()
	{
		if(objectRenderer == null)
			objectRenderer = GetComponent<Renderer>();

		state = NONE;
		objectRenderer.enabled = false;
		gameObject.SetActive(false);
	}

	private void SetAlpha(float alpha)
	{
		SimpleTextHandler.SetAlpha(objectRenderer, alpha);
	}
}
