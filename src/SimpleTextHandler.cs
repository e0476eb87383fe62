using UnityEngine;

/// <summary>
/// Fades the TextMesh on its own object in and out through the alpha of its renderer's material.
/// Runs while the game is paused, since the pause and game over texts use it.
/// </summary>
[System.Serializable]
public class SimpleTextHandler : MonoBehaviour
{
	// NONE matches LoopHandler.NONE, which LoopHandler compares this state with.
	[System.NonSerialized]
	public static int NONE = -1;
	[System.NonSerialized]
	public static int START_FADE_IN = 1;
	[System.NonSerialized]
	public static int START_FADE_OUT = 2;
	[System.NonSerialized]
	public static int DONE = 3;

	// Alpha per second: a full fade takes 0.5 s.
	private static float FADE_SPEED = 2.0f;

	public int state = NONE;
	/// <summary>
	/// Seconds a DONE text stays before it fades out by itself; 0 keeps it until told. Texts that
	/// only announce (level up, new power, special bonus) get a hold in the scene.
	/// </summary>
	public float holdTime = 0.0f;

	private float holdTimer = 0;
	private Renderer objectRenderer;

	/// <summary>
	/// An announcement waits hidden until its first Init, even when its screen is shown.
	/// </summary>
	public void Awake()
	{
		objectRenderer = GetComponent<Renderer>();

		if(holdTime > 0 && state == NONE)
			objectRenderer.enabled = false;
	}

	/// <summary>
	/// START_FADE_IN shows the text from alpha 0 and ends DONE, still shown. START_FADE_OUT fades it
	/// from where it is, then hides the object and ends NONE.
	/// </summary>
	public void Init(int newState)
	{
		if(objectRenderer == null)
			objectRenderer = GetComponent<Renderer>();

		holdTimer = 0;

		if(newState == START_FADE_IN)
		{
			gameObject.SetActive(true);
			objectRenderer.enabled = true;
			SetAlpha(0);
			state = START_FADE_IN;
		}
		else if(newState == START_FADE_OUT)
		{
			// A text already hidden gets no Update, so it is finished at once.
			if(!gameObject.activeInHierarchy)
				Hide();
			else
				state = START_FADE_OUT;
		}
	}

	public void Update()
	{
		float dt = Time.deltaTime;

		if(dt > 0.0625f)
			dt = 0.0625f;

		if(state == START_FADE_IN)
		{
			float alpha = objectRenderer.material.color.a + dt * FADE_SPEED;

			if(alpha >= 1)
			{
				alpha = 1;
				holdTimer = 0;
				state = DONE;
			}
			SetAlpha(alpha);
		}
		else if(state == DONE)
		{
			if(holdTime > 0)
			{
				holdTimer += dt;
				if(holdTimer >= holdTime)
					state = START_FADE_OUT;
			}
		}
		else if(state == START_FADE_OUT)
		{
			float alpha = objectRenderer.material.color.a - dt * FADE_SPEED;

			if(alpha <= 0)
				Hide();
			else
				SetAlpha(alpha);
		}
	}

	/// <summary>
	/// Only the state goes back to NONE; the text stays as it is, shown or not.
	/// </summary>
	public void Clear()
	{
		holdTimer = 0;
		state = NONE;
	}

	/// <summary>
	/// A text hidden while fading out, or while showing an announcement, ends hidden, so it does
	/// not come back when its screen is shown again.
	/// </summary>
	public void OnDisable()
	{
		if(state == START_FADE_OUT || (holdTime > 0 && state != NONE))
		{
			state = NONE;
			SetAlpha(0);
			objectRenderer.enabled = false;
		}
	}

	private void Hide()
	{
		// The state is set first, so OnDisable finds nothing left to do.
		state = NONE;
		SetAlpha(0);
		objectRenderer.enabled = false;
		gameObject.SetActive(false);
	}

	private void SetAlpha(float alpha)
	{
		SetAlpha(objectRenderer, alpha);
	}

	/// <summary>
	/// Sets the alpha of a renderer's own material; the logo and the two-part texts fade this way too.
	/// </summary>
	public static void SetAlpha(Renderer fadedRenderer, float alpha)
	{
		Color color = fadedRenderer.material.color;
		color.a = alpha;
		fadedRenderer.material.color = color;
	}
}
