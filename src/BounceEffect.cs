/*
 * Pulses an object's x and y scale in a decaying bounce for one second, holds it at its rest size
 * for waitTime, then turns itself off. Init restarts it from any state and, for the popup type,
 * shows the object; Clear, also run by OnDisable, ends it and hides a popup again. The effect
 * halts during a game pause unless ignorePause is set.
 */
using UnityEngine;

[System.Serializable]
public class BounceEffect : MonoBehaviour
{
	[System.NonSerialized]
	public static int STANDARD_TYPE = 0;
	[System.NonSerialized]
	public static int AUTO_POPUP_TYPE = 1;
	
	//Basic
	public bool ignorePause = false;
	public bool useStart = false;
	public int type = BounceEffect.STANDARD_TYPE;
	public float waitTime = 1.0f; //ttl apos terminar efeito visual
	/// <summary>
	/// -1 before the first Init, 0 bouncing, 1 waiting, 2 cleared; Update acts only on 0 and 1.
	/// </summary>
	private int state = -1;
	private float t = 0;
	private Vector3 tmpVec = Vector3.zero;
	private Vector3 defaultScale = Vector3.zero;
	private float waitTimer = 0.0f;
	
	//Custom vars
	public int BOUNCE = 2;
	public float MAX_SCALE = 4.0f;
	private float BOUNCE_FREQUENCY = Mathf.PI * 2.0f;
	private float BOUNCE_PHASE = Mathf.PI * 1.5f;
	
	//object
	private Transform objectTransform;
	
	public new void Awake()
	{
		objectTransform = (Transform)GetComponent(typeof(Transform));
		defaultScale = objectTransform.localScale;
	}
	
	public new void Start()
	{
		if(useStart)
			Init(this.BOUNCE, this.MAX_SCALE);
	}
	
	public void Init()
	{
		Init(this.BOUNCE, this.MAX_SCALE);
	}
	
	public void Init(int bounce, float maxScale)
	{
		enabled = true;
		state = 0;
		
		// Init can be called before Awake has run, so it runs Awake here to capture the transform
		// and rest scale first.
		if(objectTransform == null)
			Awake();
		
		if(type == BounceEffect.AUTO_POPUP_TYPE)
		{
			if(!gameObject.activeSelf)
				gameObject.SetActive(true);
		}
		
		t = 0;
		tmpVec = Vector3.zero;
		waitTimer = 0;
		
		this.BOUNCE = bounce;
		this.MAX_SCALE = maxScale;
		// One full cosine period per bounce over the one-second run: BOUNCE 2 gives a frequency of
		// 4π.
		BOUNCE_FREQUENCY = Mathf.PI * 2.0f * this.BOUNCE;
		objectTransform.localScale = defaultScale;
	}
	
	public void Init(int bounce, float maxScale, Vector3 pos)
	{
		Init(bounce, maxScale);
		Vector3 position = objectTransform.position;
        position.x = pos.x;
		objectTransform.position = position;
	}
	
	public void Update()
	{
		if(LoopHandler.gameInPause && !ignorePause)
			return;
		
		float dt = Time.deltaTime;
		
		if(dt > 0.0625f)
			dt = 0.0625f;
		
		if(state == 0)
		{
			if(Bounce(dt))
				state = 1;
		}
		else if(state == 1)
		{
			waitTimer += dt;
			if(waitTimer >= this.waitTime)
				Clear();
		}
	}
	
	private bool Bounce(float dt)
	{	
		t += dt;
		
		if(t < 1)
		{
			float phase = (BOUNCE_FREQUENCY * t) + BOUNCE_PHASE;
			float scaleOffset = Mathf.Cos(phase);
			// Amplitude shrinks linearly to 0 at t = 1, and the absolute value below turns each
			// swing into an outward pulse. Example with MAX_SCALE 4 and BOUNCE 2: at t 0.125 the
			// phase is 2π, cos is 1, and 3.5 is added to the rest scale.
			scaleOffset *= MAX_SCALE * (1.0f-t);
			
			if(scaleOffset < 0)
				scaleOffset = -scaleOffset;
			
			tmpVec.x = scaleOffset + defaultScale.x;
			tmpVec.y = scaleOffset + defaultScale.y;
			tmpVec.z = defaultScale.z;
			objectTransform.localScale = tmpVec;	
		
			return false;
		}
		else
		{
			t = 0;
			tmpVec.x = defaultScale.x;
			tmpVec.y = defaultScale.y;
			tmpVec.z = defaultScale.z;
			objectTransform.localScale = tmpVec;	

			return true;
		}			
	}
	
	public void Clear()
	{
		// Disabling the component fires OnDisable, which calls Clear again; that second pass finds
		// the component already disabled, so it does not recurse further.
		enabled = false;
		state = 2;
		
		if(type == BounceEffect.AUTO_POPUP_TYPE)
		{
			if(gameObject.activeSelf)
				gameObject.SetActive(false);
		}
	}
	
	public void OnDisable()
	{
		Clear();
	}
}
