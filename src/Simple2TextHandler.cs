using UnityEngine;

/// <summary>
/// Shows two texts one after the other (the start of a run): each fades in, holds and fades out,
/// then the state is DONE. Pauses with the game.
/// </summary>
[System.Serializable]
public class Simple2TextHandler : MonoBehaviour
{
	[System.NonSerialized]
	public static int NONE = -1;
	[System.NonSerialized]
	public static int TYPE_NOTIFY_01 = 1;
	[System.NonSerialized]
	public static int DONE = 2;

	// Steps of the text being shown.
	private static int FADE_IN = 0;
	private static int HOLD = 1;
	private static int FADE_OUT = 2;

	// Alpha per second (0.4 s a fade) and seconds at full alpha: 1.4 s a text.
	private static float FADE_SPEED = 2.5f;
	private static float HOLD_TIME = 0.6f;

	public TextMesh text01;
	public TextMesh text02;

	public int state = NONE;

	private int textIndex = 0;
	private int step = FADE_IN;
	private float timer = 0;

	public void Init(int type)
	{
		if(type != TYPE_NOTIFY_01)
			return;

		Hide(text02);
		textIndex = 0;
		Show(text01);
		state = TYPE_NOTIFY_01;
	}

	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;

		if(state != TYPE_NOTIFY_01)
			return;

		float dt = Time.deltaTime;

		if(dt > 0.0625f)
			dt = 0.0625f;

		TextMesh text = (textIndex == 0) ? text01 : text02;
		Renderer textRenderer = text.GetComponent<Renderer>();

		if(step == FADE_IN)
		{
			float alpha = textRenderer.material.color.a + dt * FADE_SPEED;
			if(alpha >= 1)
			{
				alpha = 1;
				timer = 0;
				step = HOLD;
			}
			SetAlpha(text, alpha);
		}
		else if(step == HOLD)
		{
			timer += dt;
			if(timer >= HOLD_TIME)
				step = FADE_OUT;
		}
		else if(step == FADE_OUT)
		{
			float alpha = textRenderer.material.color.a - dt * FADE_SPEED;
			if(alpha > 0)
			{
				SetAlpha(text, alpha);
				return;
			}

			Hide(text);
			textIndex++;

			if(textIndex == 1)
				Show(text02);
			else
				state = DONE;
		}
	}

	/// <summary>
	/// Hides both texts, also in the middle of the sequence.
	/// </summary>
	public void Clear()
	{
		Hide(text01);
		Hide(text02);
		state = NONE;
	}

	private void Show(TextMesh text)
	{
		text.gameObject.SetActive(true);
		text.GetComponent<Renderer>().enabled = true;
		SetAlpha(text, 0);
		timer = 0;
		step = FADE_IN;
	}

	// Only the renderer is turned off, so the handler may sit on one of its own texts.
	private void Hide(TextMesh text)
	{
		SetAlpha(text, 0);
		text.GetComponent<Renderer>().enabled = false;
	}

	private void SetAlpha(TextMesh text, float alpha)
	{
		SimpleTextHandler.SetAlpha(text.GetComponent<Renderer>(), alpha);
	}
}
