/*
 * Plays the start scene's opening. Once inGame is set, it moves the camera rig to x 0.7 once and
 * pulls soulFxTransform toward a point one unit above the ragdoll while spinning it. After
 * DELAY_TTL seconds, with the effect arrived, it sets the ragdoll's fallOut and hides the effect.
 * The handler switches itself off when the first three blocks are all out of view.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class StartSceneHandler : MonoBehaviour
{
	public Renderer[] defaultBlockList;
	
	private float delayTimer;
	
	[NonSerialized]
	public static float DELAY_TTL = 2f;
	
	[NonSerialized]
	public static bool inGame;
	
	public RagdollHandler rh;
	
	public Transform rhTransform;
	
	public Transform soulFxTransform;
	
	private Transform cameraTransform;
	private bool camPositioned;
	
	public virtual void Start()
	{
		this.rhTransform = rh.transform;
		cameraTransform = Camera.main.transform.parent;
	}
	
	public virtual void Update()
	{
		if (LoopHandler.gameInPause)
		{
			return;
		}
		// The step is capped at 0.0625 seconds, so a long frame can't move or spin the effect far
		// in one jump.
		float maxDeltaTime = 0.0625f;
		float deltaTime = Time.deltaTime;
		if (deltaTime > maxDeltaTime)
		{
			deltaTime = maxDeltaTime;
		}
		if (StartSceneHandler.inGame)
		{
			if (!camPositioned)
			{
				Vector3 camPosition = cameraTransform.position;
				camPosition.x = 0.7f;
				cameraTransform.position = camPosition;
				camPositioned = true;
			}
			// Moves 15 units per second; the spin is 500 degrees per second once arrived,
			// otherwise 100.
			Vector3 target = Vector3.MoveTowards(soulFxTransform.position, this.rhTransform.position + new Vector3(0, 1, 0), deltaTime * 15);
			if (soulFxTransform.position == target)
			{
				soulFxTransform.Rotate(new Vector3(0, 0, deltaTime * 500));
			}
			else
			{
				soulFxTransform.Rotate(new Vector3(0, 0, deltaTime * 100));
			}
			this.delayTimer += deltaTime;
			if (this.delayTimer < StartSceneHandler.DELAY_TTL || soulFxTransform.position != target)
			{
				soulFxTransform.position = target;
			}
			else
			{
				this.rh.fallOut = true;
				soulFxTransform.gameObject.SetActive(false);
			}
		}
		// defaultBlockList needs at least three renderers.
		if (!defaultBlockList[0].isVisible && !defaultBlockList[1].isVisible && !defaultBlockList[2].isVisible)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	public virtual void Main()
	{
	}
}
