/*
 * Controls a swaying figure that can be dropped onto a platform. While LIVE it sways around y,
 * switches to gravity once fallOut is set, and on its first platform contact spawns smoke and
 * enters DEAD. Half a second later it hides its mesh, raises the static startGame flag, plays a
 * sound and deactivates itself.
 */
using System;
using UnityEngine;

[Serializable]
public class RagdollHandler : MonoBehaviour
{
    [NonSerialized]
    public static int NONE = -1;

    [NonSerialized]
    public static int LIVE;

    [NonSerialized]
    public static int DEAD = 1;

    [NonSerialized]
    public static float ENEMY_RAGDOLL_TTL = 0.5f;

    [HideInInspector]
    public bool isVisible;

    private int state;

    private float ragdollTimer;

    private bool fxSmokeCreated;

    public bool fallOut;

    private Vector3 tmpVec = Vector3.zero;

    private float yRotAcc;

    public SkinnedMeshRenderer smRenderer;

    public Transform fxSmokePrefab;

    private Transform fxSmokeTransform;

    /// <summary>
    /// Shared flag, cleared in Start and raised when the fall finishes.
    /// </summary>
    [NonSerialized]
    public static bool startGame;

    private Transform objectTransform;

    public virtual void Start()
    {
        objectTransform = transform;
        startGame = false;
        state = LIVE;
    }

    public virtual void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step. It is still capped at 0.0625 s.
        float deltaTime = Time.deltaTime;
        if (deltaTime > 0.0625f)
        {
            deltaTime = 0.0625f;
        }
        if (state == LIVE)
        {
            // Turning off isKinematic hands the body to physics. Because isKinematic is then
            // false, this block and its sound run only once.
            if (fallOut && rigidbody.isKinematic)
            {
                rigidbody.isKinematic = false;
                rigidbody.useGravity = true;
                AudioManager.PlaySoundFX(AudioManager.BONUS_CROW);
            }
            yRotAcc += deltaTime;
            // The y angle swings 90 ± 14 degrees, with a period of 2π / 4 ≈ 1.57 s.
            objectTransform.localEulerAngles = new Vector3(0f, 90f + Mathf.Sin(yRotAcc * 4f) * 14f, 0f);
        }
        else if (state == DEAD)
        {
            ragdollTimer += deltaTime;
            if (ragdollTimer >= ENEMY_RAGDOLL_TTL)
            {
                smRenderer.enabled = false;
                // OnTriggerEnter sets fxSmokeCreated together with DEAD, so this check holds
                // whenever DEAD was reached that way.
                if (fxSmokeCreated)
                {
                    startGame = true;
                    gameObject.SetActive(false);
                    AudioManager.PlaySoundFX(AudioManager.PLAYER_JUMP);
                }
            }
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // The fxSmokeCreated guard means only the first platform contact counts.
        if (!fxSmokeCreated)
        {
            int layer = other.gameObject.layer;
            if (layer == StageHandler.PLATFORM)
            {
                state = DEAD;
                fxSmokeCreated = true;
                fxSmokeTransform = (Transform)Instantiate(fxSmokePrefab, objectTransform.position, fxSmokePrefab.rotation);
                tmpVec = objectTransform.position;
                tmpVec.x -= 0.65f;
                tmpVec.y += 1.5f;
                tmpVec.z += 1.5f;
                fxSmokeTransform.position = tmpVec;
                // The smoke is parented to the ragdoll's parent rather than to the ragdoll, so it
                // stays active after the ragdoll deactivates, and it is destroyed after 3 s.
                fxSmokeTransform.parent = objectTransform.parent;
                Destroy(fxSmokeTransform.gameObject, 3f);
            }
        }
    }
}
