/*
 * Drives a pooled scythe projectile thrown by the player: InitElement places and configures it,
 * Update moves it each frame through grow-in, flight and fade-out phases, and OnTriggerEnter ends
 * its flight on impact. Range, return flight and damage come from the shot type and
 * PlayerHandler.level at launch, and range is measured on x against the player's current position.
 * Red shots steer with a SeekerHandler whose state and targetTransform this class both reads and
 * resets. When the fade-out finishes, FreeElement deactivates the object and sets isFree, so the
 * shot can be handed out again through InitElement.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerShotHandler : MonoBehaviour
{
    [NonSerialized]
    private static int NONE = -1;

    [NonSerialized]
    private static int LIVE = 1;

    [NonSerialized]
    private static int DEAD = 2;

    [NonSerialized]
    private static int BORN;

    [NonSerialized]
    private static int ON_AIR;

    [NonSerialized]
    private static int ON_FLOOR = 1;

    [NonSerialized]
    private static int ON_FALL = 2;

    [NonSerialized]
    private static int GO_FORWARD = 3;

    [NonSerialized]
    private static int REACH_PLAYER = 4;

    [NonSerialized]
    public static int TYPE_BASE;

    [NonSerialized]
    public static int TYPE_RED = 1;

    [NonSerialized]
    public static int TYPE_BLUE = 2;

    [NonSerialized]
    public static int TYPE_MAGENTA = 3;

    [NonSerialized]
    private static float SPEED = 15f;

    [NonSerialized]
    private static float BASE_SCALE_SPEED = 6f;

    [NonSerialized]
    private static float BASE_SCALE_SPEED_2 = 3f;

    [NonSerialized]
    private static float ROTATE_SPEED = 1000f;

    [NonSerialized]
    private static float SHOOT_TTL = 0.6f;

    [NonSerialized]
    private static Vector3 LEFT_VECTOR = new Vector3(0.25f, 0f, 1f);

    [NonSerialized]
    private static Vector3 RIGHT_VECTOR = new Vector3(-0.25f, 0f, 1f);

    [NonSerialized]
    private static float SCYTHE_RANGE_BASE = 30f;

    [NonSerialized]
    private static float SCYTHE_RANGE_LV4 = 50f;

    /// <summary>
    /// Cleared by InitElement and set by FreeElement; it marks whether this shot is idle.
    /// </summary>
    [HideInInspector]
    public bool isFree = true;

    [HideInInspector]
    public bool isVisible;

    public int type = TYPE_BASE;

    /// <summary>
    /// Main phase: BORN while growing in, LIVE while flying, DEAD while fading out before
    /// FreeElement runs.
    /// </summary>
    private int state = BORN;

    /// <summary>
    /// Flight mode inside LIVE: GO_FORWARD moves outward and REACH_PLAYER returns toward the
    /// player. Red shots never test GO_FORWARD and follow the seeker instead.
    /// </summary>
    private int subState = NONE;

    private float scaleToReach;

    private float shootTimer;

    private float speed;

    private float ySpeed;

    /// <summary>
    /// Travel direction, -x by default. Red shots overwrite it with the vector to their target, and
    /// InitElement resets it only when a seeker is assigned.
    /// </summary>
    private Vector3 dirVec = new Vector3(-1f, 0f, 0f);

    private Vector3 toPlayerVec;

    /// <summary>
    /// Spin multiplier, raised by 3 per second and capped at 1.5, so the spin reaches ROTATE_SPEED
    /// * 1.5 = 1500 degrees per second after half a second.
    /// </summary>
    private float xRotAcc;

    private int hp;

    private int damage;

    /// <summary>
    /// Distance on x from the player at which a shot ends or turns back.
    /// </summary>
    private float maxRange;

    private bool boomerangEffect;

    private Vector3 tmpVec = Vector3.zero;

    private Transform objectTransform;

    public Transform childTransform;

    public TrailRenderer trailRenderer;

    public ParticleSystem fireParticles;

    public Renderer flameGORenderer;

    public ParticleSystem smokeParticles;

    private Transform seekerTransform;

    public SeekerHandler seekerScript;

    /// <summary>
    /// Resets a shot for a new throw from playerPos. It must run before the shot's next Update,
    /// because it sets the state, range and position that Update relies on.
    /// </summary>
    public virtual void InitElement(Vector3 playerPos)
    {
        isFree = false;
        gameObject.SetActive(true);
        state = BORN;
        shootTimer = 0f;
        // The transform is cached here as well as in Start, because a new shot can be initialised
        // before its Start has run.
        if (objectTransform == null)
            objectTransform = transform;
        // The DEAD phase turns the collider off, so a reused shot has to turn it back on to hit
        // anything.
        if (!objectTransform.collider.enabled)
            objectTransform.collider.enabled = true;
        // Magenta shots always get range 9, a return flight and damage 3, whatever the player's
        // level.
        if (type == TYPE_MAGENTA)
        {
            maxRange = 9f;
            boomerangEffect = true;
            damage = 3;
        }
        else
        {
            // Levels 0-3 reach 6 units, level 4 reaches 7, levels 5-6 reach 7 and return, 7-9
            // reach 8 and return, and 10-12 reach 9 and return. Any other level leaves maxRange
            // and boomerangEffect as this object's previous throw set them.
            int level = PlayerHandler.level;

            if (level == 0)
            {
                maxRange = 6f;
                boomerangEffect = false;
            }
            else if (level == 1)
            {
                maxRange = 6f;
                boomerangEffect = false;
            }
            else if (level == 2)
            {
                maxRange = 6f;
                boomerangEffect = false;
            }
            else if (level == 3)
            {
                maxRange = 6f;
                boomerangEffect = false;
            }
            else if (level == 4)
            {
                maxRange = 7f;
                boomerangEffect = false;
            }
            else if (level == 5)
            {
                maxRange = 7f;
                boomerangEffect = true;
            }
            else if (level == 6)
            {
                maxRange = 7f;
                boomerangEffect = true;
            }
            else if (level == 7)
            {
                maxRange = 8f;
                boomerangEffect = true;
            }
            else if (level == 8)
            {
                maxRange = 8f;
                boomerangEffect = true;
            }
            else if (level == 9)
            {
                maxRange = 8f;
                boomerangEffect = true;
            }
            else if (level == 10)
            {
                maxRange = 9f;
                boomerangEffect = true;
            }
            else if (level == 11)
            {
                maxRange = 9f;
                boomerangEffect = true;
            }
            else if (level == 12)
            {
                maxRange = 9f;
                boomerangEffect = true;
            }
            damage = 1;
        }
        subState = GO_FORWARD;
        // Target child scale for BORN. Growing from zero at 6 per second, it takes 0.35 / 6 ≈
        // 0.058 s to reach.
        scaleToReach = 0.35f;
        speed = SPEED;
        xRotAcc = 0f;
        // Full trail length. DEAD shortens it at 3 per second, so the trail fades in about a third
        // of a second.
        trailRenderer.time = 1f;
        // The spawn point is offset from the player by -0.2 on x, 1.6 up and 0.5 on z.
        tmpVec.x = playerPos.x - 0.2f;
        tmpVec.y = playerPos.y + 1.6f;
        tmpVec.z = playerPos.z + 0.5f;
        objectTransform.position = tmpVec;
        toPlayerVec = Vector3.zero;
        // The seeker starts searching at zero scale, and Update grows it until its trigger touches
        // an enemy.
        if (seekerScript != null)
        {
            seekerScript.state = SeekerHandler.TARGET_SEARCH;
            seekerScript.targetTransform = null;
            seekerScript.transform.localScale = Vector3.zero;
            seekerTransform = seekerScript.transform;
            dirVec.x = -1f;
            dirVec.y = 0f;
            dirVec.z = 0f;
        }
        if (type == TYPE_BASE)
        {
            AudioManager.PlaySoundFX(AudioManager.SCYTHE_BASIC_ATK);
        }
        else
        {
            AudioManager.PlaySoundFX(AudioManager.SCYTHE_SPECIAL_ATK);
        }
    }

    public virtual void Start()
    {
        objectTransform = transform;
    }

    public virtual void FreeElement()
    {
        isFree = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Update is skipped entirely while the game is paused, so motion freezes. deltaTime is capped
    /// at 0.0625 s, so one long frame moves the shot at most 15 * 0.0625 ≈ 0.94 units.
    /// </summary>
    public virtual void Update()
    {
        if (LoopHandler.gameInPause)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        if (deltaTime > 0.0625f)
        {
            deltaTime = 0.0625f;
        }
        shootTimer += deltaTime;
        if (state == BORN)
        {
            // In BORN the shot already moves and spins while its child scale grows. Once the scale
            // reaches scaleToReach, it is snapped to that exact value and the shot goes LIVE.
            objectTransform.position = objectTransform.position + dirVec * speed * deltaTime;
            tmpVec.x = childTransform.localScale.x + deltaTime * BASE_SCALE_SPEED;
            tmpVec.y = (tmpVec.z = tmpVec.x);
            childTransform.localScale = tmpVec;
            xRotAcc = Mathf.Clamp(xRotAcc + 3f * deltaTime, 0f, 1.5f);
            childTransform.Rotate(ROTATE_SPEED * xRotAcc * deltaTime, 0f, 0f);
            if (childTransform.localScale.x >= scaleToReach)
            {
                tmpVec.x = (tmpVec.y = (tmpVec.z = scaleToReach));
                childTransform.localScale = tmpVec;
                state = LIVE;
            }
        }
        else if (state == LIVE)
        {
            if (type == TYPE_BASE || type == TYPE_BLUE || type == TYPE_MAGENTA)
            {
                if (subState == GO_FORWARD)
                {
                    // Only x changes here, so y and z stay at the spawn height and depth. At 15
                    // units per second a 6-unit range takes about 0.4 s, but it is measured from
                    // the player's current x, so a moving player stretches or shortens it.
                    float newX = objectTransform.position.x + dirVec.x * speed * deltaTime;
                    Vector3 position = objectTransform.position;
                    position.x = newX;
                    objectTransform.position = position;
                    if (Mathf.Abs(objectTransform.position.x - PlayerHandler.objectTransform.position.x) >= maxRange)
                    {
                        if (boomerangEffect)
                        {
                            subState = REACH_PLAYER;
                        }
                        else
                        {
                            state = DEAD;
                        }
                    }
                    xRotAcc = Mathf.Clamp(xRotAcc + 3f * deltaTime, 0f, 1.5f);
                    childTransform.Rotate(ROTATE_SPEED * xRotAcc * deltaTime, 0f, 0f);
                }
                else if (subState == REACH_PLAYER)
                {
                    // Homes on a point 1.6 above the player and re-aims every frame, so the shot
                    // follows a moving player.
                    tmpVec = PlayerHandler.objectTransform.position;
                    tmpVec.y += 1.6f;
                    toPlayerVec = tmpVec - objectTransform.position;
                    toPlayerVec.Normalize();
                    objectTransform.position = objectTransform.position + toPlayerVec * speed * deltaTime;
                    xRotAcc = Mathf.Clamp(xRotAcc + 3f * deltaTime, 0f, 1.5f);
                    childTransform.Rotate(ROTATE_SPEED * xRotAcc * deltaTime, 0f, 0f);
                    // The return ends once the shot is within 1 unit of the player on x, or at or
                    // past the player's x, which also catches a step that overshoots.
                    if (Mathf.Abs(objectTransform.position.x - PlayerHandler.objectTransform.position.x) <= 1f || objectTransform.position.x >= PlayerHandler.objectTransform.position.x)
                    {
                        state = DEAD;
                    }
                }
            }
            else if (type == TYPE_RED)
            {
                Vector3 targetPos;
                // Red shots use the same return flight. Their outbound motion depends on the
                // seeker's state instead of on GO_FORWARD.
                if (subState == REACH_PLAYER)
                {
                    tmpVec = PlayerHandler.objectTransform.position;
                    tmpVec.y += 1.6f;
                    toPlayerVec = tmpVec - objectTransform.position;
                    toPlayerVec.Normalize();
                    objectTransform.position = objectTransform.position + toPlayerVec * speed * deltaTime;
                    xRotAcc = Mathf.Clamp(xRotAcc + 3f * deltaTime, 0f, 1.5f);
                    childTransform.Rotate(ROTATE_SPEED * xRotAcc * deltaTime, 0f, 0f);
                    if (Mathf.Abs(objectTransform.position.x - PlayerHandler.objectTransform.position.x) <= 1f || objectTransform.position.x >= PlayerHandler.objectTransform.position.x)
                    {
                        state = DEAD;
                    }
                }
                else if (seekerScript.state == SeekerHandler.TARGET_SEARCH)
                {
                    // While searching, the seeker's scale grows by SCALE_SPEED per second,
                    // widening its trigger, and the shot keeps flying along dirVec.
                    seekerScript.gameObject.transform.localScale = seekerScript.gameObject.transform.localScale + Vector3.one * SeekerHandler.SCALE_SPEED * deltaTime;
                    objectTransform.position = objectTransform.position + dirVec * speed * deltaTime;
                }
                else if (seekerScript.state == SeekerHandler.TARGET_FOUND)
                {
                    // A target that compares equal to null, such as a destroyed enemy, restarts
                    // the search with the seeker set straight to scale 3.
                    if (seekerScript.targetTransform == null)
                    {
                        seekerScript.state = SeekerHandler.TARGET_SEARCH;
                        seekerTransform.localScale = new Vector3(3f, 3f, 3f);
                    }
                    else
                    {
                        targetPos = seekerScript.targetTransform.position;
                        targetPos.y += 1f;
                        dirVec = targetPos - objectTransform.position;
                        // Within 0.1 of the target point, the shot reverts to -x and drops the
                        // target. The next frame then takes the null branch and searches again.
                        if (dirVec.magnitude <= 0.1f)
                        {
                            dirVec.x = -1f;
                            dirVec.y = 0f;
                            dirVec.z = 0f;
                            seekerScript.targetTransform = null;
                        }
                        // dirVec is normalized, so the speed stays 15 whatever the distance to the
                        // target.
                        objectTransform.position = objectTransform.position + dirVec.normalized * speed * deltaTime;
                    }
                }
                xRotAcc = Mathf.Clamp(xRotAcc + 3f * deltaTime, 0f, 1.5f);
                childTransform.Rotate(ROTATE_SPEED * xRotAcc * deltaTime, 0f, 0f);
                // Range is checked after every red substate, so a seeking shot that strays
                // maxRange from the player on x still ends or turns back.
                if (Mathf.Abs(objectTransform.position.x - PlayerHandler.objectTransform.position.x) >= maxRange)
                {
                    if (boomerangEffect)
                    {
                        subState = REACH_PLAYER;
                    }
                    else
                    {
                        state = DEAD;
                    }
                }
            }
        }
        else if (state == DEAD)
        {
            // The collider is switched off first, so a fading shot hits nothing more.
            if (objectTransform.collider.enabled)
            {
                objectTransform.collider.enabled = false;
            }
            // Child scale shrinks at 3 per second and is clamped at zero. From 0.35, that takes
            // about 0.12 s.
            if (childTransform.localScale.x > 0f)
            {
                tmpVec.x = childTransform.localScale.x - deltaTime * BASE_SCALE_SPEED_2;
                tmpVec.y = (tmpVec.z = tmpVec.x);
                childTransform.localScale = tmpVec;
            }
            if (childTransform.localScale.x < 0f)
            {
                tmpVec.x = (tmpVec.y = (tmpVec.z = 0f));
                childTransform.localScale = tmpVec;
            }
            if (trailRenderer.time > 0f)
            {
                trailRenderer.time = trailRenderer.time - 3f * deltaTime;
            }
            if (trailRenderer.time < 0f)
            {
                trailRenderer.time = 0f;
            }
            // The object is returned only when both the scale and the trail are gone, so the
            // trail's roughly 0.33 s usually decides the timing.
            if (childTransform.localScale.x <= 0f && trailRenderer.time <= 0f)
            {
                FreeElement();
            }
        }
    }

    /// <summary>
    /// A shot that is not DEAD dies on contact with a zombie, a pumpkin, or a platform not tagged
    /// FLOATING_PLAT, and blue shots pass through all of these. BORN shots can die here too.
    /// </summary>
    public virtual void OnTriggerEnter(Collider other)
    {
        if (state != DEAD)
        {
            int layer = other.gameObject.layer;
            if (layer == StageHandler.ENEMY_ZOMBIE)
            {
                if (type != TYPE_BLUE)
                {
                    state = DEAD;
                }
            }
            else if ((layer == StageHandler.ENEMY_PUMPKIN || layer == StageHandler.PLATFORM && !other.gameObject.CompareTag(StageHandler.FLOATING_PLAT)) && type != TYPE_BLUE)
            {
                state = DEAD;
            }
        }
    }
}
