/*
 * Drives a side-scrolling runner's player each frame: forwarding input flags, raising a level from
 * the coin count, firing pooled scythe shots, running timed magnet and invincibility effects,
 * moving the camera, and turning falls or enemy hits into a game-over request. Start resets the
 * shared static state, builds four two-slot shot pools and sets up the camera. Update then runs
 * the BORN → LIVE → DEAD state machine. OnTriggerEnter handles enemy and obstacle hits, where an
 * active hat is spent as a shield before a hit can kill. Other classes drive power-ups by setting
 * public static one-shot flags that Update consumes and clears.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
[Serializable]
public class PlayerHandler : MonoBehaviour
{
    /// <summary>
    /// Values for the static state field. Update advances BORN to LIVE on the first unpaused frame,
    /// and LIVE becomes DEAD on a pit fall or a fatal hit.
    /// </summary>
    public static int NONE = -1;
    public static int BORN = 0;
    public static int LIVE = 1;
    public static int DEAD = 2;
    
    public static int JUMP_RISE = 7;
    public static int JUMP_FALL = 8;
    
    public static float GRAVITY = 15f;
    public static float JUMP_SPEED = 6f;
    
    public static int SCYTHE_BASIC = 0;
    public static int SCYTHE_RED = 1;
    public static int SCYTHE_BLUE = 2;
    public static int SCYTHE_MAGENTA = 3;

    /// <summary>
    /// Values for causeOfDeath. MONSTER waits 1.8 seconds before requesting game over, while PIT
    /// requests it at once.
    /// </summary>
    public static int MONSTER = 1;
    public static int PIT = 2;
    
    public static float X_SPEED = 5f;
    public static float MIN_ACC = 0.5f;
    public static float MAX_ACC = 1f;
    public static float DELTA_JUMP_Y = 1f;
    /// <summary>
    /// Horizontal gap the camera keeps from the player. Start places the camera this far toward
    /// negative x, and the camera-follow code in Update tries to hold this gap.
    /// </summary>
    public static float DISTANCE_PLAYER_CAMERA = 3f;
    
    public static float FX_BONUS_TTL = 0.5f;
    public static float DOWN_ACTION_TTL = 0.8f;
    /// <summary>
    /// Minimum seconds between shots, shrinking from 0.5 to 0.2 as the level rises. The magenta
    /// scythe always uses the last and fastest one.
    /// </summary>
    public static float SCYTHE_SHOOT_TTL_1 = 0.5f;
    public static float SCYTHE_SHOOT_TTL_2 = 0.4f;
    public static float SCYTHE_SHOOT_TTL_3 = 0.3f;
    public static float SCYTHE_SHOOT_TTL_4 = 0.2f;
    public static int MAX_RED_SCYTHE_SHOOTS = 22;
    public static int MAX_BLUE_SCYTHE_SHOOTS = 12;
    public static int MAX_MAGENTA_SCYTHE_SHOOTS = 18;
    public static float WAIT_GAMEOVER_TTL = 2f;
    
    /// <summary>
    /// Slots per colour pool. A new shot is launched only when one of these two pooled shots
    /// reports isFree.
    /// </summary>
    public static int SCYTHE_SHOOTS_POOL_SIZE = 2;
    
    /// <summary>
    /// Shared statics such as this one are reset in Start, except level, which Start leaves
    /// unchanged.
    /// </summary>
    public static int state = NONE;
    /// <summary>
    /// Set in Update from the coin count and replayed by Respawn. It ranges 0 to 12, and any other
    /// value matches no case in either place.
    /// </summary>
    public static int level = 0;
    
    private Vector3 lastPos = Vector3.zero;
    
    private float magnetTimer = 0;
    /// <summary>
    /// Seconds the magnet effect stays at full strength before it starts to fade.
    /// </summary>
    private float magnetTTL = 7;
    
    private float invincibilityTimer = 0;
    /// <summary>
    /// Seconds the invincibility effect stays at full strength. The fade-out afterwards still
    /// blocks deaths because it checks whether invincibilityGO is active.
    /// </summary>
    private float invincibilityTTL = 4;
    
    /// <summary>
    /// Scale factor for the camera's forward speed, kept between MIN_ACC and MAX_ACC.
    /// </summary>
    public static float camAcc = MAX_ACC;
    
    /// <summary>
    /// Player movement over the last LIVE frame in world units, not per second. The camera only
    /// advances while its x component is at most -0.01.
    /// </summary>
    public static Vector3 velocity = Vector3.zero;
    
    public static int causeOfDeath = NONE;
    
    /// <summary>
    /// One-shot requests written by other code. The jump and shoot flags are copied into
    /// playerInput each LIVE frame. The magnet, invincibility and crow flags are cleared once
    /// Update starts the effect.
    /// </summary>
    public static bool executeJumpAction = false;
    public static bool executeShootAction = false;
    public static bool enableMagnet = false;
    public static bool enableInvincibility = false;
    public static bool enableCrow = false;
    
    /// <summary>
    /// These keep a timed effect running after its one-shot enable flag has been cleared, and they
    /// return to false when the effect's timer expires.
    /// </summary>
    private bool invincibilityJustEnabled = false;
    private bool magnetJustEnabled = false;
    /// <summary>
    /// When true, the next invincibility start skips starObjScript.InitElement. This is used for
    /// protection granted by losing the hat or by being recreated, rather than by a pickup.
    /// </summary>
    private bool hatInvincibility = false;
    
    /// <summary>
    /// Shots left for a coloured scythe. Only red, blue and magenta shots use it up, and at zero
    /// Update goes back to the basic scythe with 20 shots.
    /// </summary>
    public static int currentScytheShoots = 20;
    public static int scytheTypeEnabled = SCYTHE_BASIC;
    private float shootTimer = 0;
    private float shootTTL = 0;
    private bool isShooting = false;
    public static bool scytheChangeMat = false;
    
    public GameObject magnetGO1 = null;
    public GameObject magnetGO2 = null;
    
    public GameObject crowGO = null;
    public CrowHandler crowScript = null;
    
    public GameObject magnetGO = null;
    public GameObject starGO = null;
    
    public FloatObjectHandler starObjScript = null;
    public FloatObjectHandler magnetObjScript = null;
    
    /// <summary>
    /// One pool per scythe type, filled in Start. Each pool is searched in order, so slot 0 is
    /// reused first whenever it is free.
    /// </summary>
    private PlayerShotHandler[] scytheShootsPool = new PlayerShotHandler[SCYTHE_SHOOTS_POOL_SIZE];
    private PlayerShotHandler[] redScytheShootsPool = new PlayerShotHandler[SCYTHE_SHOOTS_POOL_SIZE];
    private PlayerShotHandler[] blueScytheShootsPool = new PlayerShotHandler[SCYTHE_SHOOTS_POOL_SIZE];
    private PlayerShotHandler[] magentaScytheShootsPool = new PlayerShotHandler[SCYTHE_SHOOTS_POOL_SIZE];
    
    public GameObject playerSkinnedGO = null;
    public GameObject playerHips = null;

    public BoxCollider playerCollider = null;
    public Animator playerAnimator = null;
    public PlayerInput playerInput = null;
    public RaycastCharacterController rcc = null;
    public TrailRenderer trailRenderer = null;
    
    private int runId = 0;
    private int jumpId = 0;
    private int doubleJumpId = 0;

    public GameObject hatGO = null;
    private Transform hatGOTransform = null;
    
    public MeshRenderer defaultScytheRenderer = null;
    
    public Material scytheBasicMat = null;
    public Material scytheRedMat = null;
    public Material scytheBlueMat = null;
    public Material scytheMagentaMat = null;
    
    private Vector3 moveDirection = Vector3.zero;
    private bool doubleJump = false;
    private int numJump = 2;
    
    public Transform scytheShootPrefab = null;
    public Transform redScytheShootPrefab = null;
    public Transform blueScytheShootPrefab = null;
    public Transform magentaScytheShootPrefab = null;
    
    public AudioSource footstepASource = null;

    public AudioClip playerFootstep01AClip = null;
    public AudioClip playerFootstep02AClip = null;

    [NonSerialized]
    public static Transform objectTransform = null;
    [NonSerialized]
    public static GameObject invincibilityGO = null;
    
    private Transform cameraTransform = null;
    private float magnetStartScale = 0;
    /// <summary>
    /// Set when a hit spends the hat. Nothing in this class clears it, so a hat lost once stays
    /// lost for this component's lifetime.
    /// </summary>
    private bool lostHat = false;
    /// <summary>
    /// Ensures level 2 activates the hat only once, so a hat lost and hidden later is not brought
    /// back while level stays at 2.
    /// </summary>
    public bool hatFirstActivation = false;
    
    private Color colorInvincibility;
    private Color colorMagnet;

    private Vector3 tmpVec = Vector3.zero;
    private Vector3 tmpVec2 = Vector3.zero;
    private float deathTimeCounter = 0;
    
    // Hat effect.
    private float yRotAcc = 0;
    /// <summary>
    /// World position of the hat at the moment it was knocked off. It anchors the hat's swaying
    /// flight in Update.
    /// </summary>
    private Vector3 hatLastPos = Vector3.zero;

    /// <summary>
    /// Empty hooks that subclasses can override. Start calls the load hook last, and OnDestroy
    /// calls the unload hook after destroying the hat and crow.
    /// </summary>
    public virtual void LoadInGameAssets() { }
    
    public virtual void UnloadInGameAssets() { }
    
    public virtual void Start()
    {
        // Cached in a static so other classes can read the player transform without a reference to
        // this component.
        objectTransform = transform;
        
        invincibilityGO = GameObject.Find("FxInvincibility");
        invincibilityGO.SetActive(false);
        
        // With exactly two animator layers, the second layer is given full weight.
        if (playerAnimator.layerCount == 2)
            playerAnimator.SetLayerWeight(1, 1);
        
        runId = Animator.StringToHash("Run");
        jumpId = Animator.StringToHash("Jump");
        doubleJumpId = Animator.StringToHash("DoubleJump");
        
        playerAnimator.SetFloat("Speed", 1f);
        
        // The camera is snapped to the player only on a first spawn. When the player is recreated,
        // the camera keeps its current position and only the reference is taken.
        if (!StageHandler.playerRecreated)
        {
            cameraTransform = Camera.main.transform.parent;
            var newCameraPos = cameraTransform.position;
            newCameraPos.x = objectTransform.position.x - DISTANCE_PLAYER_CAMERA;
            cameraTransform.position = newCameraPos;
        }
        else
        {
            cameraTransform = Camera.main.transform.parent;
        }

        int i;
        
        // Each pooled shot is spawned at the player and parented to the player's parent, not to
        // the player itself.
        for (i = 0; i < SCYTHE_SHOOTS_POOL_SIZE; i++)
        {
            var scytheItem = (Transform)Instantiate(scytheShootPrefab, objectTransform.position, scytheShootPrefab.rotation);
            scytheItem.parent = objectTransform.parent;
            scytheShootsPool[i] = (PlayerShotHandler)scytheItem.GetComponent(typeof(PlayerShotHandler));
        }
        
        for (i = 0; i < SCYTHE_SHOOTS_POOL_SIZE; i++)
        {
            var scytheItem = (Transform)Instantiate(redScytheShootPrefab, objectTransform.position, redScytheShootPrefab.rotation);
            scytheItem.parent = objectTransform.parent;
            redScytheShootsPool[i] = (PlayerShotHandler)scytheItem.GetComponent(typeof(PlayerShotHandler));
        }
        
        for (i = 0; i < SCYTHE_SHOOTS_POOL_SIZE; i++)
        {
            var scytheItem = (Transform)Instantiate(blueScytheShootPrefab, objectTransform.position, blueScytheShootPrefab.rotation);
            scytheItem.parent = objectTransform.parent;
            blueScytheShootsPool[i] = (PlayerShotHandler)scytheItem.GetComponent(typeof(PlayerShotHandler));
        }
        
        for (i = 0; i < SCYTHE_SHOOTS_POOL_SIZE; i++)
        {
            var scytheItem = (Transform)Instantiate(magentaScytheShootPrefab, objectTransform.position, magentaScytheShootPrefab.rotation);
            scytheItem.parent = objectTransform.parent;
            magentaScytheShootsPool[i] = (PlayerShotHandler)scytheItem.GetComponent(typeof(PlayerShotHandler));
        }
        
        // Resets shared statics because they outlive this component. Values from an earlier player
        // would otherwise carry over.
        state = BORN;
        camAcc = MAX_ACC;
        causeOfDeath = NONE;
        
        executeJumpAction = false;
        executeShootAction = false;
        enableMagnet = false;
        enableInvincibility = false;
        enableCrow = false;
        
        // The magnet's resting scale. The pulse in Update adds 0 to 0.5 on top of this value.
        magnetStartScale = magnetGO2.transform.localScale.x;
        
        hatGOTransform = hatGO.transform;
        
        // Check device, for enable input mode.
        if (LoopHandler.devicePlatform == LoopHandler.PLATFORM_DESKTOP)
            playerInput.inputType = PlayerInput.DESKTOP_INPUT;
        else
            playerInput.inputType = PlayerInput.MOBILE_INPUT;
        
        // This must come after the reset of enableInvincibility above. A recreated player starts
        // invincible without the star pickup timer, and the flag is cleared so the next spawn
        // counts as fresh.
        if (StageHandler.playerRecreated)
        {
            enableInvincibility = true;
            hatInvincibility = true;
            
            StageHandler.playerRecreated = false;
        }
        
        // The starting scythe is always basic with 20 shots and the basic material, whatever was
        // equipped before.
        currentScytheShoots = 20;
        scytheTypeEnabled = SCYTHE_BASIC;
        scytheChangeMat = false;
        defaultScytheRenderer.material = scytheBasicMat;
        
        // The base tint colours are copied once. Update then changes only their alpha to pulse and
        // fade the effects.
        colorInvincibility = invincibilityGO.renderer.material.GetColor("_TintColor");
        colorMagnet = magnetGO2.renderer.material.GetColor("_TintColor");
        
        LoadInGameAssets();
    }
    
    public virtual void Respawn()
    {
        // Replays every level step from 0 up to the current level, so the last matching step sets
        // shootTTL and earlier steps leave their side effects in place. For example, level 9 sets
        // shootTTL to SCYTHE_SHOOT_TTL_4, enables double jump from step 1, and sets the multiplier
        // to 2 from step 8. Unlike Update, it does not activate the hat.
        for (var i = 0; i <= level; i++)
        {
            if (i == 0)
            {
                shootTTL = SCYTHE_SHOOT_TTL_1;
            }
            else if (i == 1)
            {
                shootTTL = SCYTHE_SHOOT_TTL_1;

                playerInput.doubleJump = true;
                rcc.jump.canDoubleJump = true;
            }
            else if (i == 2)
            {
                shootTTL = SCYTHE_SHOOT_TTL_1;
            }
            else if (i == 3)
            {
                shootTTL = SCYTHE_SHOOT_TTL_2;
            }
            else if (i == 4)
            {
                shootTTL = SCYTHE_SHOOT_TTL_2;
            }
            else if (i == 5)
            {
                shootTTL = SCYTHE_SHOOT_TTL_2;
            }
            else if (i == 6)
            {
                shootTTL = SCYTHE_SHOOT_TTL_3;
            }
            else if (i == 7)
            {
                shootTTL = SCYTHE_SHOOT_TTL_3;
            }
            else if (i == 8)
            {
                shootTTL = SCYTHE_SHOOT_TTL_3;
                
                ScoreHandler.scoreMultiplier = 2;
            }
            else if (i == 9)
            {
                shootTTL = SCYTHE_SHOOT_TTL_4;
            }
            else if (i == 10)
            {
                shootTTL = SCYTHE_SHOOT_TTL_4;
            }
            else if (i == 11)
            {
                shootTTL = SCYTHE_SHOOT_TTL_4;

                ScoreHandler.scoreMultiplier = 3;
            }
            else if (i == 12)
            {
                shootTTL = SCYTHE_SHOOT_TTL_4;
                
                ScoreHandler.scoreMultiplier = 4;
            }
        }
    }

    public virtual void Update()
    {
        // While paused, footsteps are paused and muted (resuming plays them again), the animator is
        // frozen and the controller is disabled. No LIVE or DEAD logic runs.
        if (LoopHandler.gameInPause)
        {
            if (LoopHandler.enableSound != 0 && footstepASource != null && footstepASource.clip != null && footstepASource.isPlaying)
            {
                footstepASource.Pause();
                footstepASource.mute = true;
            }
            
            playerAnimator.speed = 0;
            rcc.controllerActive = false;
            
            return;
        }
        else
        {
            // Playback resumes only if the source is muted and stopped, which is the state left by
            // a pause. The pause branch mutes only when sound is enabled.
            if (footstepASource != null && footstepASource.clip != null && !footstepASource.isPlaying && footstepASource.mute)
            {
                footstepASource.Play();
                footstepASource.mute = false;
            }

            if (playerAnimator.speed < 1.0f)
                playerAnimator.speed = 1.0f;
            
            if (!rcc.controllerActive)
                rcc.controllerActive = true;
        }

        // Frame time is capped at 0.033 seconds, so a long frame does not move timers and
        // animations too far. At 20 fps, a 0.05 s frame counts as 0.033 s, and effects then run
        // slower than real time.
        var updatedDeltaTime = Time.deltaTime;
        if (updatedDeltaTime > 0.033f)
            updatedDeltaTime = 0.033f;
        
        // The first unpaused frame after Start only switches to LIVE. Play logic begins on the
        // following frame.
        if (state == BORN)
        {
            state = LIVE;
        }
        else if (state == LIVE)
        {
            playerInput.state = LIVE;
            playerInput.executeJumpAction = executeJumpAction;
            playerInput.executeShootAction = executeShootAction;
            if (playerInput.isShooting) isShooting = true; else isShooting = false;
            
            var currScoreCoin = ScoreHandler.coinsCollectedCount;

            // The level changes only on a frame where the coin count is exactly one of these
            // values, and it keeps its last value between them. Jumping past a value, for example
            // from 19 to 21 coins, leaves the level unchanged.
            if (currScoreCoin == 20) level = 1;
            else if (currScoreCoin == 30) level = 2;
            else if (currScoreCoin == 40) level = 3;
            else if (currScoreCoin == 50) level = 4;
            else if (currScoreCoin == 60) level = 5;
            else if (currScoreCoin == 70) level = 6;
            else if (currScoreCoin == 80) level = 7;
            else if (currScoreCoin == 90) level = 8;
            else if (currScoreCoin == 100) level = 9;
            else if (currScoreCoin == 110) level = 10;
            else if (currScoreCoin == 200) level = 11;
            else if (currScoreCoin == 350) level = 12;
            
            // Reapplied every LIVE frame, so shootTTL and the score multiplier are continually
            // forced to match the current level.
            switch (level)
            {
                case 0:
                    shootTTL = SCYTHE_SHOOT_TTL_1;
                    
                    break;
                case 1:
                    shootTTL = SCYTHE_SHOOT_TTL_1;

                    playerInput.doubleJump = true;
                    rcc.jump.canDoubleJump = true;
                    
                    break;
                case 2:
                    shootTTL = SCYTHE_SHOOT_TTL_1;

                    if (!hatFirstActivation)
                    {
                        hatGO.SetActive(true);
                        hatFirstActivation = true;
                    }
                        
                    break;
                case 3:
                    shootTTL = SCYTHE_SHOOT_TTL_2;

                    break;
                case 4:
                    shootTTL = SCYTHE_SHOOT_TTL_2;

                    break;
                case 5:
                    shootTTL = SCYTHE_SHOOT_TTL_2;

                    break;
                case 6:
                    shootTTL = SCYTHE_SHOOT_TTL_3;

                    break;
                case 7:
                    shootTTL = SCYTHE_SHOOT_TTL_3;

                    break;
                case 8:
                    shootTTL = SCYTHE_SHOOT_TTL_3;
                    
                    ScoreHandler.scoreMultiplier = 2;
                    
                    break;
                case 9:
                    shootTTL = SCYTHE_SHOOT_TTL_4;

                    break;
                case 10:
                    shootTTL = SCYTHE_SHOOT_TTL_4;

                    break;
                case 11:
                    shootTTL = SCYTHE_SHOOT_TTL_4;

                    ScoreHandler.scoreMultiplier = 3;
                    
                    break;
                case 12:
                    shootTTL = SCYTHE_SHOOT_TTL_4;

                    ScoreHandler.scoreMultiplier = 4;
                    
                    break;
            }
            
            // The hat grows by 2 units per second until it reaches 1.3. For example, a scale of
            // 1.25 with a 0.033 s frame gives 1.316, which is clamped to 1.3.
            if (hatGO.activeSelf && !lostHat)
            {
                tmpVec = hatGOTransform.localScale;

                if (tmpVec.x < 1.3f)
                {
                    tmpVec.x = tmpVec.x + 2 * updatedDeltaTime;
                    tmpVec.y = tmpVec.z = tmpVec.x;
                    if (tmpVec.x > 1.3f)
                        tmpVec.x = tmpVec.y = tmpVec.z = 1.3f;
                    hatGOTransform.localScale = tmpVec;
                }
            }

            // A lost hat rises 5 units per second and sways on x and z with an amplitude of 2
            // around its last position. Once it reaches a height of 16, the trail shortens by 3
            // per second, and the hat is hidden when the trail time hits 0.
            if (lostHat)
            {
                yRotAcc += updatedDeltaTime;
                tmpVec = hatGOTransform.position;
                tmpVec.x = hatLastPos.x - Mathf.Sin(yRotAcc * 3) * 2;
                tmpVec.z = hatLastPos.z - Mathf.Sin(yRotAcc * 3) * 2;
                tmpVec.y = tmpVec.y + 5 * updatedDeltaTime;
                
                if (tmpVec.y >= 16)
                {
                    if (trailRenderer.time > 0)
                        trailRenderer.time = trailRenderer.time - 3 * updatedDeltaTime;
                    else if (trailRenderer.time <= 0)
                    {
                        trailRenderer.time = 0;
                        hatGO.SetActive(false);
                    }
                }

                hatGOTransform.position = tmpVec;
            }
            
            // Shooting.
            shootTimer += updatedDeltaTime;

            // The shot timer keeps counting while not shooting, so the first shot after holding
            // fire goes out immediately. The timer resets only when a free pooled shot is actually
            // launched.
            if (isShooting)
            {
                if (scytheTypeEnabled == SCYTHE_BASIC)
                {
                    if (shootTimer >= shootTTL)
                    {
                        for (var i = 0; i < scytheShootsPool.Length; i++)
                        {
                            if (scytheShootsPool[i].isFree)
                            {
                                scytheShootsPool[i].InitElement(objectTransform.position);
                                shootTimer = 0;
                                break;
                            }
                        }
                    }
                }
                else if (scytheTypeEnabled == SCYTHE_RED)
                {
                    if (shootTimer >= shootTTL)
                    {
                        for (var i = 0; i < redScytheShootsPool.Length; i++)
                        {
                            if (redScytheShootsPool[i].isFree)
                            {
                                redScytheShootsPool[i].InitElement(objectTransform.position);
                                shootTimer = 0;
                                currentScytheShoots--;
                                break;
                            }
                        }
                    }
                }
                else if (scytheTypeEnabled == SCYTHE_BLUE)
                {
                    if (shootTimer >= shootTTL)
                    {
                        for (var i = 0; i < blueScytheShootsPool.Length; i++)
                        {
                            if (blueScytheShootsPool[i].isFree)
                            {
                                blueScytheShootsPool[i].InitElement(objectTransform.position);
                                shootTimer = 0;
                                currentScytheShoots--;
                                break;
                            }
                        }
                    }
                }
                else if (scytheTypeEnabled == SCYTHE_MAGENTA)
                {
                    // The magenta scythe ignores the level-based shootTTL and always fires at the
                    // fastest interval.
                    if (shootTimer >= SCYTHE_SHOOT_TTL_4)
                    {
                        for (var i = 0; i < magentaScytheShootsPool.Length; i++)
                        {
                            if (magentaScytheShootsPool[i].isFree)
                            {
                                magentaScytheShootsPool[i].InitElement(objectTransform.position);
                                shootTimer = 0;
                                currentScytheShoots--;
                                break;
                            }
                        }   
                    }
                }

                // Checked only while shooting. A coloured scythe that runs out goes back to basic
                // with 20 shots and the basic material.
                if (currentScytheShoots <= 0)
                {
                    shootTimer = 0;
                    currentScytheShoots = 20;
                    scytheTypeEnabled = SCYTHE_BASIC;
                    defaultScytheRenderer.material = scytheBasicMat;
                }
            }

            // Other code sets scytheChangeMat after changing scytheTypeEnabled. The material is
            // then swapped once to match the new type.
            if (scytheChangeMat)
            {
                scytheChangeMat = false;
                
                if (scytheTypeEnabled == SCYTHE_BASIC)
                    defaultScytheRenderer.material = scytheBasicMat;
                else if (scytheTypeEnabled == SCYTHE_RED)
                    defaultScytheRenderer.material = scytheRedMat;
                else if (scytheTypeEnabled == SCYTHE_BLUE)
                    defaultScytheRenderer.material = scytheBlueMat;
                else if (scytheTypeEnabled == SCYTHE_MAGENTA)
                    defaultScytheRenderer.material = scytheMagentaMat;
            }
            
            // Enable Magnet.
            Transform magnetLocalT = null;
            // A pickup sets enableMagnet for one frame. magnetJustEnabled keeps this branch
            // running until magnetTimer reaches magnetTTL, and a new pickup during that time
            // resets the timer to 0.
            if (enableMagnet || magnetJustEnabled)
            {
                if (enableMagnet)
                    magnetJustEnabled = enableMagnet;
                
                magnetLocalT = magnetGO1.transform;
                if (enableMagnet)
                {
                    magnetGO1.SetActive(true);
                    magnetTimer = 0;
                    magnetObjScript.InitElement(magnetTTL);
                    enableMagnet = false;
                }
                magnetLocalT.Rotate(0, 400 * updatedDeltaTime, 0);
                tmpVec = magnetGO2.transform.localScale;
                // The scale pulses between magnetStartScale and +0.5, and the alpha pulses between
                // 0.1 and 0.4, both driven by Time.time.
                tmpVec.x = tmpVec.y = tmpVec.z = magnetStartScale + Mathf.PingPong(Time.time * 1, 0.5f);
                magnetGO2.transform.localScale = tmpVec;
                colorMagnet.a = 0.1f + Mathf.PingPong(Time.time * 1.5f, 0.3f);
                magnetGO2.renderer.material.SetColor("_TintColor", colorMagnet);
                magnetTimer += updatedDeltaTime;
                // At expiry the active phase ends, but magnetGO1 stays visible. The next branch
                // then fades it out.
                if (magnetTimer >= magnetTTL)
                {
                    magnetTimer = 0;
                    magnetJustEnabled = false;
                }
            }
            else if (magnetGO1.activeSelf)
            {
                // After expiry the magnet keeps spinning while its alpha drops by 0.6 per second.
                // It is hidden at 0, which takes at most about 0.67 s from the peak alpha of 0.4.
                magnetLocalT = magnetGO1.transform;
                magnetLocalT.Rotate(0, 400 * updatedDeltaTime, 0);
                colorMagnet.a = colorMagnet.a - updatedDeltaTime * 0.6f;
                magnetGO2.renderer.material.SetColor("_TintColor", colorMagnet);
                if (colorMagnet.a <= 0)
                {
                    colorMagnet.a = 0;
                    magnetGO1.SetActive(false);
                }
            }
            
            // The crow is launched from the player's current position once per request.
            if (enableCrow)
            {
                crowScript.InitElement(objectTransform.position);
                enableCrow = false;
            }

            // Works like the magnet: a one-frame enable flag, then invincibilityJustEnabled keeps
            // the effect running for invincibilityTTL seconds.
            if (enableInvincibility || invincibilityJustEnabled)
            {
                if (enableInvincibility)
                    invincibilityJustEnabled = enableInvincibility;
                
                if (enableInvincibility)
                {
                    invincibilityGO.SetActive(true);
                    invincibilityTimer = 0;

                    // Only pickup-granted invincibility starts the star object's timer.
                    // Invincibility from a lost hat or from respawning skips it.
                    if (!hatInvincibility)
                        starObjScript.InitElement(invincibilityTTL);
                    
                    hatInvincibility = false;
                    
                    enableInvincibility = false;
                }
                // The alpha pulses between 0.1 and 0.6. The texture offset below scrolls up by 3
                // units per second and is brought back by 1 whenever it passes 1.
                colorInvincibility.a = 0.1f + Mathf.PingPong(Time.time * 2.0f, 0.5f);

                invincibilityGO.renderer.material.SetColor("_TintColor", colorInvincibility);
                invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset + Vector2
                        .up * updatedDeltaTime * 3;
                if (invincibilityGO.renderer.material.mainTextureOffset.y > 1.0f)
                {
                    invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset - Vector2.up;
                }
                invincibilityTimer += updatedDeltaTime;
                // At expiry the alpha is fixed at 0.6, so the fade that follows always takes 1.5 s
                // at 0.4 per second.
                if (invincibilityTimer >= invincibilityTTL)
                {
                    invincibilityTimer = 0;
                    
                    colorInvincibility.a = 0.6f;
                    invincibilityGO.renderer.material.SetColor("_TintColor", colorInvincibility);
                    
                    invincibilityJustEnabled = false;
                }
            }
            else if (invincibilityGO.activeSelf)
            {
                // The fading effect still counts as protection, because OnTriggerEnter checks
                // invincibilityGO.activeSelf.
                colorInvincibility.a = colorInvincibility.a - updatedDeltaTime * 0.4f;

                invincibilityGO.renderer.material.SetColor("_TintColor", colorInvincibility);
                if (colorInvincibility.a <= 0)
                {
                    colorInvincibility.a = 0;
                    invincibilityGO.SetActive(false);
                }
                
                invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset + Vector2
                        .up * updatedDeltaTime * 3;
                if (invincibilityGO.renderer.material.mainTextureOffset.y > 1.0f)
                {
                    invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset - Vector2.up;
                }
            }
            
            // Go forward.
            moveDirection.x = -X_SPEED;

            // Apply gravity.
            moveDirection.y -= GRAVITY * Time.deltaTime;
            moveDirection.z = 0;

            // Camera follow.
            var cameraPos = cameraTransform.position;

            var pos = objectTransform.position;

            // The camera keeps a 3-unit gap. Within 5 × frame-time of that gap, camAcc snaps to 1.
            // If the gap is larger, camAcc drops by 0.5 per second down to 0.5, so the camera
            // advances less. For example, with dt 0.02 and camAcc 1, the next frame gives 0.99,
            // and the camera moves 5 × 0.99 × 0.02 = 0.099. The camera height is pos.y + 3 clamped
            // to 6..10, so pos.y 1 gives 6 and pos.y 9 gives 10.
            velocity = pos - lastPos;
            
            var diff_pos = Mathf.Abs(cameraPos.x - pos.x);

            // Calculation acceleration for camera follow.
            if (Mathf.Abs(DISTANCE_PLAYER_CAMERA - diff_pos) <= 5 * updatedDeltaTime)
                camAcc = 1.0f;
            else if (diff_pos > DISTANCE_PLAYER_CAMERA)
                camAcc = Mathf.Clamp(camAcc - updatedDeltaTime * 0.5f, MIN_ACC, MAX_ACC);
            
            // The same forward velocity of player.
            if (velocity.x <= -0.01f)
                cameraPos.x -= 5 * camAcc * updatedDeltaTime;
            
            // Check and position the camera correctly relative to the player's pos.
            cameraPos.y = Mathf.Clamp(pos.y + 3, 6, 10);
            
            cameraTransform.position = cameraPos;
            
            lastPos = pos;
            
            // Falling to a height of -5 or below counts as a pit death. The DEAD branch then
            // requests game over on its first frame.
            if (pos.y <= -5)
            {
                causeOfDeath = PIT;

                state = DEAD;
            }
        }
        else if (state == DEAD)
        {
            // After death, any active effects fade out at their own rates.
            playerInput.state = DEAD;
            
            // Disable invincibility during gameover.
            if (invincibilityGO.activeSelf)
            {
                colorInvincibility.a = colorInvincibility.a - updatedDeltaTime * 0.5f;

                invincibilityGO.renderer.material.SetColor("_TintColor", colorInvincibility);
                if (colorInvincibility.a <= 0)
                {
                    colorInvincibility.a = 0;
                    invincibilityGO.SetActive(false);
                }
                invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset + Vector2
                        .up * updatedDeltaTime * 3;
                if (invincibilityGO.renderer.material.mainTextureOffset.y > 1.0f)
                {
                    invincibilityGO.renderer.material.mainTextureOffset = invincibilityGO.renderer.material.mainTextureOffset - Vector2.up;
                }
            }

            // The magnet stays centred on the player's x and z while it spins about z and fades at
            // 0.6 per second.
            if (magnetGO1.activeSelf)
            {
                tmpVec.x = objectTransform.position.x;
                tmpVec.y = magnetGO1.transform.position.y;
                tmpVec.z = objectTransform.position.z;
                magnetGO1.transform.position = tmpVec;
                magnetGO1.transform.Rotate(0, 0, 400.0f * updatedDeltaTime);
                colorMagnet.a = colorMagnet.a - updatedDeltaTime * 0.6f;
                magnetGO2.renderer.material.SetColor("_TintColor", colorMagnet);
                if (colorMagnet.a <= 0)
                {
                    colorMagnet.a = 0;
                    magnetGO1.SetActive(false);
                }
            }
            
            // Footsteps fade at 0.75 volume per second. When stopped, the volume is reset to 1 so
            // the next playback starts at full volume.
            if (LoopHandler.enableSound != 0 && footstepASource != null && footstepASource.isPlaying)
            {
                footstepASource.volume = footstepASource.volume - updatedDeltaTime * 0.75f;
                if (footstepASource.volume <= 0)
                {
                    footstepASource.volume = 1.0f;
                    footstepASource.Stop();
                }
            }
            
            // A monster death waits 1.8 seconds of capped frame time so the dying animation can
            // play. A pit death requests game over at once, on every DEAD frame.
            if (causeOfDeath == MONSTER)
            {
                deathTimeCounter += updatedDeltaTime;
                if (deathTimeCounter >= 1.8f)
                {
                    deathTimeCounter = 0;
                    
                    LoopHandler.needGameOverState = true;
                }
            }
            else if (causeOfDeath == PIT)
            {
                LoopHandler.needGameOverState = true;
            }
        }
    }
    
    public virtual void OnDestroy()
    {
        // The hat and crow are destroyed explicitly. The hat is reparented away from the player
        // when lost, so it would not go with it.
        if (hatGO != null)
            Destroy(hatGO);
        if (crowGO != null)
            Destroy(crowGO);
        
        UnloadInGameAssets();
    }
    
    public virtual void OnTriggerEnter(Collider other)
    {
        // Hits count only while LIVE. A death turns off the collider, so later contacts do not
        // reach this point.
        if (state == LIVE)
        {
            if (other.gameObject.layer == StageHandler.ENEMY_ZOMBIE || other.gameObject.layer == StageHandler.ENEMY_PUMPKIN ||
                other.gameObject.layer == StageHandler.OBSTACLE)
            {
                // The player dies only with no active hat, no pending invincibility request and no
                // visible invincibility effect. A lost hat that is still flying away is still
                // active, so a hit then takes neither branch.
                if (!hatGO.activeSelf && !enableInvincibility && !invincibilityGO.activeSelf)
                {
                    state = DEAD;
                    playerCollider.enabled = false;
                    causeOfDeath = MONSTER;

                    playerAnimator.Play("Dying");
                    AudioManager.PlaySoundFX(AudioManager.PLAYER_DEATH);
                }
                else if (!lostHat && !enableInvincibility && !invincibilityGO.activeSelf)
                {
                    // The hat detaches at full size and flies off from this point. Spending it
                    // grants the same invincibility as a pickup, but without the star timer.
                    lostHat = true;
                    hatLastPos = hatGOTransform.position;
                    tmpVec = hatGOTransform.localScale;
                    if (tmpVec.x < 1.3f) 
                        tmpVec.x = tmpVec.y = tmpVec.z = 1.3f;
                    hatGOTransform.localScale = tmpVec;
                    // Reparenting to the player's parent stops the hat from following the player
                    // while it flies away.
                    hatGOTransform.parent = objectTransform.parent;
                    hatGOTransform.localEulerAngles = Vector3.zero;

                    // This flag is read at the next Update. Until then, the enableInvincibility
                    // check above keeps further hits in the same frame from killing the player.
                    enableInvincibility = true;
                    hatInvincibility = true;
                    
                    AudioManager.PlaySoundFX(AudioManager.BONUS_STAR);
                }
            }
        }
    }
}
