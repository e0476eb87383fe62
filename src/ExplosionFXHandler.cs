/*
 * Animates an explosion sprite: it grows uniformly at 16 units per second while its tint fades in
 * and its texture scrolls, then shrinks at the same rate while the tint fades out. A plain
 * explosion grows to 6 and is destroyed at size 0; a megabomb grows to 10 and is then reset,
 * hidden and returned to LIVE so the object can be shown again.
 */
using UnityEngine;

[System.Serializable]
public class ExplosionFXHandler : MonoBehaviour
{	
	[System.NonSerialized]
	public static int NONE = 0;
	[System.NonSerialized]
	public static int MEGABOMB = 1;
	
	[System.NonSerialized]
	public static int LIVE = 1;
	[System.NonSerialized]
	public static int DEAD = 2;
	
	public int type = ExplosionFXHandler.NONE;
	
	private int state = LIVE;
	
	private Transform objectTransform;
	private Renderer objectRenderer;
	private Color colorExplosion;
	
	public void Start()
	{
		objectTransform = transform;
		objectRenderer = renderer;
		
		// The starting tint is read once; its alpha then climbs from this value.
		colorExplosion = objectRenderer.material.GetColor("_TintColor");
	}
	
	public void Update()
	{
		if(LoopHandler.gameInPause)
			return;
		
		float deltaTime = Time.deltaTime;
		
		if(deltaTime > 0.0625f)
			deltaTime = 0.0625f;
		
		if(state == LIVE)
		{
			// Size checks use x only, since y and z are copied from x each frame. Growing from 0
			// to 6 takes 0.375 s, and to 10 takes 0.625 s.
			if((objectTransform.localScale.x >= 6.0f && type == ExplosionFXHandler.NONE)
			|| (objectTransform.localScale.x >= 10.0f && type == ExplosionFXHandler.MEGABOMB))
				state = DEAD;
			else
			{
				Vector3 scaleVec = objectTransform.localScale;
				scaleVec.x = scaleVec.x + (deltaTime * 16.0f);
				objectTransform.localScale = scaleVec;

				float size = objectTransform.localScale.x;
				scaleVec = objectTransform.localScale;
				scaleVec.z = size;
				scaleVec.y = size;
				objectTransform.localScale = scaleVec;

				// Alpha gains 2.5 per second, clamped to 1, so it is full 0.4 s after starting
				// from 0.
				colorExplosion.a = Mathf.Clamp(colorExplosion.a + (2.5f * deltaTime), 0, 1);
				objectRenderer.material.SetColor("_TintColor", colorExplosion);
			
				Vector2 offSet = objectRenderer.material.mainTextureOffset;
				offSet.y = offSet.y + (deltaTime * 3);
				objectRenderer.material.mainTextureOffset = offSet;
				
				// Wraps the scroll back into 0..1 so the offset does not keep growing.
				if(objectRenderer.material.mainTextureOffset.y > 1)
				{
					offSet = objectRenderer.material.mainTextureOffset;
					offSet.y = offSet.y - 1;
					objectRenderer.material.mainTextureOffset = offSet;
				}
			}
		}
		else
		if(state == DEAD)
		{
			if(objectTransform.localScale.x <= 0)
			{
				if(type == ExplosionFXHandler.NONE)
					Destroy(gameObject);
				else
				{
					// Clears scale and alpha so the next activation starts from nothing; the
					// texture offset carries over.
					objectTransform.localScale = Vector3.zero;
				
					colorExplosion.a = 0;
					objectRenderer.material.SetColor("_TintColor", colorExplosion);

					state = LIVE;
					gameObject.SetActive(false);
				}
			}
			else
			{
				// Shrinks from the size it grew to: 6 (plain) or 10 (megabomb).
				var tmpScale = Mathf.Clamp(objectTransform.localScale.x - (deltaTime * 16.0f), 0, type == ExplosionFXHandler.MEGABOMB ? 10 : 6);
				Vector3 scaleVec = objectTransform.localScale;
				scaleVec.x = tmpScale;
				objectTransform.localScale = scaleVec;

				float size = objectTransform.localScale.x;
				scaleVec = objectTransform.localScale;
				scaleVec.z = size;
				scaleVec.y = size;
				objectTransform.localScale = scaleVec;

				colorExplosion.a = colorExplosion.a - (2.5f * deltaTime);
				objectRenderer.material.SetColor("_TintColor", colorExplosion);
			
				Vector2 offSet = objectRenderer.material.mainTextureOffset;
				offSet.y = offSet.y + (deltaTime * 3);
				objectRenderer.material.mainTextureOffset = offSet;
				
				if(objectRenderer.material.mainTextureOffset.y > 1)
				{
					offSet = objectRenderer.material.mainTextureOffset;
					offSet.y = offSet.y - 1;
					objectRenderer.material.mainTextureOffset = offSet;
				}
			}
		}
	}
}
