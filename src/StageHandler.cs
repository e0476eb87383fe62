/*
 * Runs one endless-runner stage by storing its state in static fields and advancing it as a state
 * machine in Update. Init starts a run and sets the state to INITIALIZING, which builds the stage,
 * player and record line. The stage then moves to WAITING until the player is active and the intro
 * text is done, and then to UPDATING. UPDATING raises the level every 15 seconds, fades
 * environment colors, tilts the camera and places pooled platforms one after another in the
 * negative x direction. Clear moves the stage to CLEARING and resets the run state; ClearFinal and
 * CleanUpScene destroy spawned children.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class StageHandler : MonoBehaviour
{
	/// <summary>
	/// Stage state that Init sets and Update handles first. Nothing in this class assigns it, so
	/// here it keeps the int default 0, which differs from NONE, WAITING, UPDATING and CLEARING.
	/// </summary>
	[NonSerialized] public static int INITIALIZING;
	[NonSerialized] public static float STAGE_Z_POS;
	[NonSerialized] public static float PLATFORM_Y_POS_01;
	/// <summary>
	/// No initializer, so it reads 0 here. Update adds it to a platform's x when the low-distance
	/// band is rolled.
	/// </summary>
	[NonSerialized] public static float PLATFORM_DIST_LOW;
	[NonSerialized] public static int ENV_RED;
	[NonSerialized] public static int BEGINNER_MODE;
	[NonSerialized] public static bool debugModeOn;
	/// <summary>
	/// Seconds since the last level-up, limited to 0–15 by the reset in Update. It also drives the
	/// color fade in UpdateEnvEffects.
	/// </summary>
	[NonSerialized] public static float levelUpTimer;
	[NonSerialized] public static bool playerRecreated;
	[NonSerialized] public static bool platformDrop;
	[NonSerialized] public static bool platformHole;
	/// <summary>
	/// Set when a platform was needed but no pooled platform was free. While it is true, Update
	/// tries again on each frame even if the generator has not asked.
	/// </summary>
	[NonSerialized] public static bool needPlatformGen;
	/// <summary>
	/// Player x at the last distance update. Distance is recomputed only after the player moves at
	/// least one unit from this value.
	/// </summary>
	[NonSerialized] public static float lastCamXPos;
	/// <summary>
	/// Current camera roll in degrees, kept within -4 to 4 by the rotation states in Update.
	/// </summary>
	[NonSerialized] public static float camRotAngle;
	[NonSerialized] public static float dayLightRotAngle;
	[NonSerialized] public static float sunsetLightRotAngle;
	public Simple2TextHandler startGameTextScript;
	public LevelsConfigurator levelConfigScript;
	public EnemyPoolManager enemyPoolScript;
	public ScoreHandler scoreScript;
	public GenPointHandler genPointScript;
	PlayerHandler playerScript;
	Transform playerTransform;
	Transform recordLineTransform;
	Transform cameraTransform;
	Transform objectTransform;
	public Transform dayLight;
	public Transform sunsetLight;
	public Transform bg01Transform;
	MeshRenderer bg01Renderer;
	public MeshRenderer bg02Renderer;
	public Transform bgPlaneTransform;
	MeshRenderer bgPlaneRenderer;
	public Transform playerPrefab;
	public Transform startScenePrefab;
	public Transform recordLinePrefab;
	public Transform block30Prefab;
	public Transform block15Prefab;
	public Transform platformFull10Prefab;
	public Transform platformFull5Prefab;
	public Transform platformBasic10Prefab;
	public Transform platformBasic5Prefab;
	public Transform fxPlayerSmokePrefab;
	/// <summary>
	/// Platform pools filled by CreateStartScene. An entry counts as free when its platformState is
	/// PlatformHandler.DEAD.
	/// </summary>
	public PlatformHandler[] block30List;
	public PlatformHandler[] block15List;
	public PlatformHandler[] platformFull10List;
	public PlatformHandler[] platformFull5List;
	Texture2D lightmapCurrentStage;

	public static int PLAYER = 8;
	public static int RAGDOLL = 9;
	public static int PLATFORM = 10;
	public static int GENERATOR = 11;
	public static int ENEMY_ZOMBIE = 12;
	public static int ENEMY_PUMPKIN = 13;
	public static int OBSTACLE = 14;
	public static int BONUS_COIN = 15;
	public static int PLATFORM_FLOAT = 16;
	public static int PLAYER_SCYTHE = 17;
	public static int SEEKER =18;
	public static int BONUS_QCUBE = 19;
	public static int FORK_SENSOR = 20;
	public static int INVINCIBILITY_FIELD = 21;
	public static int MAGNET_FIELD = 22;
	public static int CROW = 23;
	public static int ZOMBIE_PENIS = 24;
	/// <summary>
	/// Tag strings. CleanUpScene destroys only children tagged NEED_DESTROY.
	/// </summary>
	[NonSerialized] public static string NEED_DESTROY = "need_destroy";
	[NonSerialized] public static string LIGHT_OBJECT = "light_object";
	[NonSerialized] public static string NO_CHANGE = "no_change";
	[NonSerialized] public static string FLOATING_PLAT = "platform_float";
	[NonSerialized] public static string PROXY = "Proxy";

	/// <summary>
	/// Values of stageState, which Update moves through in this order: INITIALIZING, WAITING,
	/// UPDATING, then CLEARING, then NONE.
	/// </summary>
	public static int NONE = -1;
	public static int WAITING = 1;
	public static int UPDATING = 2;
	public static int CLEARING = 3;

	/// <summary>
	/// The camera rig uses the menu pose after ClearFinal and the in-game pose after Init. Both
	/// share the same 180 degree yaw.
	/// </summary>
	[NonSerialized] public static Vector3 CAM_MENU_POS = new Vector3(0.0f, 7.5f, 16.0f);
	[NonSerialized] public static Vector3 CAM_MENU_ROT = new Vector3(0.0f, 180.0f, 0.0f);
	[NonSerialized] public static Vector3 CAM_INGAME_POS = new Vector3(0.0f, 8.15f, 16f);
	[NonSerialized] public static Vector3 CAM_INGAME_ROT = new Vector3(0.0f, 180.0f, 0.0f);
	/// <summary>
	/// Height ids stored in lastPlatformHeight. Comparing them tells whether the next platform sits
	/// lower, which sets platformDrop.
	/// </summary>
	[NonSerialized] public static int PLATFORM_Y_POS_ID01 = 1;
	[NonSerialized] public static int PLATFORM_Y_POS_ID02 = 2;
	[NonSerialized] public static int PLATFORM_Y_POS_ID03 = 3;
	[NonSerialized] public static float PLATFORM_Y_POS_02 = 2.2f;
	[NonSerialized] public static float PLATFORM_Y_POS_03 = 4.4f;
	/// <summary>
	/// Gap sizes in world units. HIGH and MID move the next platform further along negative x,
	/// which leaves a hole.
	/// </summary>
	[NonSerialized] public static float PLATFORM_DIST_HIGH = 5.0f;
	[NonSerialized] public static float PLATFORM_DIST_MID = 2.5f;
	/// <summary>
	/// Values of camAnimState. Any value other than CAM_ROTATION_DONE makes Update roll the camera
	/// toward -4, 0 or 4 degrees.
	/// </summary>
	[NonSerialized] public static int CAM_ROTATE_LEFT = 1;
	[NonSerialized] public static int CAM_ROTATE_CENTER = 2;
	[NonSerialized] public static int CAM_ROTATE_RIGHT = 3;
	[NonSerialized] public static int CAM_ROTATION_DONE = 4;
	/// <summary>
	/// Environment ids that cycle one by one from ENV_RED up to ENV_WHITE and then wrap back to
	/// ENV_RED at each level-up.
	/// </summary>
	[NonSerialized] public static int ENV_ORANGE = 1;
	[NonSerialized] public static int ENV_GREEN = 2;
	[NonSerialized] public static int ENV_YELLOW = 3;
	[NonSerialized] public static int ENV_CYAN = 4;
	[NonSerialized] public static int ENV_BLUE = 5;
	[NonSerialized] public static int ENV_MAGENTA = 6;
	[NonSerialized] public static int ENV_WHITE = 7;
	[NonSerialized] public static int ADVANCED_MODE = 1;
	[NonSerialized] public static int MSG_NONE = -1;

	[NonSerialized] public static int stageState = NONE;
	[NonSerialized] public static int stageMode = NONE;
	[NonSerialized] public static int currentStage = NONE;
	[NonSerialized] public static int envType = ENV_RED;
	[NonSerialized] public static Color envColor = Color.red;
	[NonSerialized] public static Vector3 playerRespawnPos = Vector3.zero;
	[NonSerialized] public static Vector3 lastPlayerPos = Vector3.zero;
	[NonSerialized] public static Vector3 lastPlatformPos = Vector3.zero;
	[NonSerialized] public static Vector3 lastPlatformWidth = Vector3.zero;
	[NonSerialized] public static int lastPlatformHeight = PLATFORM_Y_POS_ID01;
	/// <summary>
	/// Cast to int, so a 2.5 gap is stored as 2.
	/// </summary>
	[NonSerialized] public static int lastPlatformDist = (int)PLATFORM_DIST_LOW;
	[NonSerialized] public static int needMessageType = MSG_NONE;
	/// <summary>
	/// Starts as CAM_ROTATION_DONE, so the camera does not roll until the first level-up picks a
	/// direction.
	/// </summary>
	[NonSerialized] public static int camAnimState = CAM_ROTATION_DONE;

	/// <summary>
	/// Caches transforms and renderers used every frame. cameraTransform is the parent rig of the
	/// main camera: the rig is moved and rolled, and the camera's own local rotation is kept at
	/// zero.
	/// </summary>
	public virtual void Awake() {
		objectTransform = transform;
		cameraTransform = Camera.main.transform.parent;
		bg01Renderer = (MeshRenderer)this.bg01Transform.renderer;
		bgPlaneRenderer = (MeshRenderer)this.bgPlaneTransform.renderer;
		this.AdjustUIToCurrentScreen();
	}

	/// <summary>
	/// Reads the screen height-to-width ratio from LoopHandler and scales it against 1.5. The
	/// result is not applied to anything here.
	/// </summary>
	public virtual void AdjustUIToCurrentScreen() {
		float screenRatio = LoopHandler.yHeight / LoopHandler.xWidth;
		float scale = screenRatio / 1.5f;
	}

	public virtual void LoadInGameAssets() {
	}

	public virtual void UnloadInGameAssets() {
	}

	public virtual void UnloadUnusedGameAssets() {
	}

	public virtual void WarmUp() {
	}

	/// <summary>
	/// Creates a new player under the stage object and leaves it inactive. Update shows it in
	/// WAITING once RagdollHandler.startGame is raised.
	/// </summary>
	public virtual void CreatePlayer() {
		this.playerTransform = (Transform)Instantiate(this.playerPrefab, this.playerPrefab.position, this.playerPrefab.rotation);
		this.playerTransform.parent = this.objectTransform;
		this.playerScript = (PlayerHandler)this.playerTransform.GetComponent(typeof(PlayerHandler));
		this.playerScript.gameObject.SetActive(false);
	}

	/// <summary>
	/// Coroutine that replaces the player after a death. It marks playerRecreated, builds a fresh
	/// inactive player and calls Respawn on it. After two seconds it drops the player in three
	/// units ahead of the camera rig's x and shows a smoke effect.
	/// </summary>
	public virtual IEnumerator ResumeStage() {
		playerRecreated = true;
		// Destroy takes effect at the end of the frame, so the old and new players can both exist
		// briefly. playerScript and playerTransform point to the new player at once.
		Destroy(this.playerTransform.gameObject);
		this.CreatePlayer();
		this.playerScript.Respawn();
		yield return new WaitForSeconds(2.0f);
		// Placed relative to the camera rig rather than the last player position, so the player
		// reappears on screen wherever the run had reached.
		this.playerTransform.position = new Vector3(
			this.cameraTransform.position.x + 3.0f, 9.5f, 8.6f);
		this.playerTransform.gameObject.SetActive(true);
		Transform fxSmokeTransform = (Transform)Instantiate(this.fxPlayerSmokePrefab,
			this.playerTransform.position, this.fxPlayerSmokePrefab.rotation);
		fxSmokeTransform.parent = this.objectTransform;
		// The smoke object is removed three seconds after it spawns.
		Destroy(fxSmokeTransform.gameObject, 3.0f);
	}

	public virtual void CreateStage(int stageID) {
	}

	/// <summary>
	/// Builds the start scene, turns on the background and lights, and fills the four platform
	/// pools. All of this must run before Update places platforms, because Update reads every pool
	/// entry.
	/// </summary>
	public virtual void CreateStartScene() {
		Transform startSceneTransform = (Transform)Instantiate(this.startScenePrefab, this.startScenePrefab.position, this.startScenePrefab.rotation);
		startSceneTransform.parent = this.objectTransform;
		this.bg01Transform.gameObject.SetActive(true);
		this.bg02Renderer.gameObject.SetActive(true);
		this.bgPlaneTransform.gameObject.SetActive(true);
		this.dayLight.gameObject.SetActive(true);
		this.sunsetLight.gameObject.SetActive(true);
		
		// Pool sizes are fixed at 3, 4, 6 and 8. If every entry of a chosen type and of its
		// fallback type is in use, Update waits and tries again later.
		this.block30List = new PlatformHandler[3];
		this.block15List = new PlatformHandler[4];
		this.platformFull10List = new PlatformHandler[6];
		this.platformFull5List = new PlatformHandler[8];
		int index = 0;
		Transform prefab = null;
		Transform transform = null;
		// 30 BLOCKS
		prefab = null;
		for (index = 0; index < this.block30List.Length; index++) {
			if (prefab == null) prefab = this.block30Prefab;
			transform = (Transform)Instantiate(prefab, prefab.position, prefab.rotation);
			transform.parent = this.objectTransform;
			this.block30List[index] = (PlatformHandler)transform.GetComponentInChildren(typeof(PlatformHandler));
			// Each pooled platform is parked at local x 1000, away from the track, until Update
			// positions it. The handler may be on a child of the instantiated prefab, so the
			// child's transform is the one moved.
			this.block30List[index].transform.localPosition = new Vector3(1000,
				this.block30List[index].transform.localPosition.y,
				this.block30List[index].transform.localPosition.z);
		}
		// 15 BLOCKS
		prefab = null;
		for (index = 0; index < this.block15List.Length; index++) {
			if (prefab == null) prefab = this.block15Prefab;
			transform = (Transform)Instantiate(prefab, prefab.position, prefab.rotation);
			transform.parent = this.objectTransform;
			this.block15List[index] = (PlatformHandler)transform.GetComponentInChildren(typeof(PlatformHandler));
			this.block15List[index].transform.localPosition = new Vector3(1000,
				this.block15List[index].transform.localPosition.y,
				this.block15List[index].transform.localPosition.z);
		}
		// 10 FULL PLATFORM
		prefab = null;
		for (index = 0; index < this.platformFull10List.Length; index++) {
			if (prefab == null) prefab = this.platformFull10Prefab;
			transform = (Transform)Instantiate(prefab, prefab.position, prefab.rotation);
			transform.parent = this.objectTransform;
			this.platformFull10List[index] = (PlatformHandler)transform.GetComponentInChildren(typeof(PlatformHandler));
			this.platformFull10List[index].transform.localPosition = new Vector3(1000,
				this.platformFull10List[index].transform.localPosition.y,
				this.platformFull10List[index].transform.localPosition.z);
		}
		// 5 FULL PLATFORM
		prefab = null;
		for (index = 0; index < this.platformFull5List.Length; index++) {
			if (prefab == null) prefab = this.platformFull5Prefab;
			transform = (Transform)Instantiate(prefab, prefab.position, prefab.rotation);
			transform.parent = this.objectTransform;
			this.platformFull5List[index] = (PlatformHandler)transform.GetComponentInChildren(typeof(PlatformHandler));
			this.platformFull5List[index].transform.localPosition = new Vector3(1000,
				this.platformFull5List[index].transform.localPosition.y,
				this.platformFull5List[index].transform.localPosition.z);
		}
		// RECORD
		this.recordLineTransform = (Transform)Instantiate(this.recordLinePrefab, this.recordLinePrefab.position, this.recordLinePrefab.rotation);
		this.recordLineTransform.parent = this.objectTransform;
		// The record line stays hidden through the menu and is turned on and placed during
		// INITIALIZING.
		this.recordLineTransform.gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts a run. It snaps the camera rig to the in-game pose, resets the colors to red, loads
	/// assets and enables this component. The last step sets stageState to INITIALIZING, so the
	/// next Update builds the stage.
	/// </summary>
	public virtual void Init() {
		this.cameraTransform.position = CAM_INGAME_POS;
		this.cameraTransform.eulerAngles = CAM_INGAME_ROT;
		// The rig can keep a roll from the last run, so the camera's own rotation is zeroed here.
		Camera.main.transform.localEulerAngles = Vector3.zero;
		RenderSettings.ambientLight = new Color(0.313f, 0.392f,
			0.392f, 1.0f);
		RenderSettings.fogColor = Color.red;
		Camera.main.backgroundColor = Color.red;
		this.bg01Renderer.material.color = Color.red;
		envType = ENV_RED;
		envColor = Color.red;
		StartSceneHandler.inGame = true;
		AudioManager.PlaySoundFX(AudioManager.DESCENDING_SOUL);
		this.LoadInGameAssets();
		this.WarmUp();
		// Enabling is required because the CLEARING state turns this component off.
		this.enabled = true;
		stageState = INITIALIZING;
	}

	/// <summary>
	/// Runs the stage state machine once per frame. Nothing happens while LoopHandler.gameInPause
	/// is set.
	/// </summary>
	public virtual void Update() {
		if (LoopHandler.gameInPause) return;
		float dt = Time.deltaTime;
		// The frame time is capped at 0.0625 s (1/16 s). After a long hitch, the timers, camera
		// roll and background scroll then advance by at most one step of that size.
		if (dt > 0.0625f) dt = 0.0625f;

		// Runs for a single frame. It creates stage 1 and the player, places the record line and
		// initializes the level, enemy pool and score handlers before moving to WAITING.
		if (stageState == INITIALIZING) {
			startGameTextScript.Init(Simple2TextHandler.TYPE_NOTIFY_01);
			currentStage = 1;
			CreateStage(currentStage);
			CreatePlayer();
			this.recordLineTransform.gameObject.SetActive(true);
			// The record line's x uses the same mapping as the distance score, x = -(distance +
			// 2). For a best of 120 m it sits at x = -122, and with no record it sits at -2.
			if (LoopHandler.maxDistTraveled == 0) this.recordLineTransform.position = new Vector3(-2.0f,
				this.recordLineTransform.position.y,
				this.recordLineTransform.position.z);
			else this.recordLineTransform.position = new Vector3(-(LoopHandler.maxDistTraveled + 2.0f),
				this.recordLineTransform.position.y,
				this.recordLineTransform.position.z);
			// The record line always takes the camera rig's height. WAITING and UPDATING repeat
			// this on every frame so it follows the camera.
			this.recordLineTransform.position = new Vector3(this.recordLineTransform.position.x,
				this.cameraTransform.position.y,
				this.recordLineTransform.position.z);
			// Only the child TextMesh named TextDist gets the best distance, for example "120 m".
			Component[] components = this.recordLineTransform.GetComponentsInChildren(typeof(TextMesh));
			foreach (TextMesh comp in components) {
				if (comp.gameObject.name == "TextDist") comp.text =  string.Empty + LoopHandler.maxDistTraveled + " m";
			}
			levelConfigScript.Init(currentStage);
			enemyPoolScript.Init();
			scoreScript.Init();
			stageState = WAITING;
		} else if (stageState == WAITING) {
			// Two steps. First the ragdoll's start signal shows the player. Then, once the intro
			// text reports DONE while the player is active, the text is cleared and play begins.
			if (RagdollHandler.startGame) {
				this.playerScript.gameObject.SetActive(true);
				RagdollHandler.startGame = false;
			}
			else if (this.startGameTextScript.state == Simple2TextHandler.DONE &&
				this.playerScript != null &&
				this.playerScript.gameObject.activeSelf == true) {
				this.startGameTextScript.Clear();
				stageState = UPDATING;
			}
			this.recordLineTransform.position = new Vector3(this.recordLineTransform.position.x,
				this.cameraTransform.position.y,
				this.recordLineTransform.position.z);
		} else if (stageState == UPDATING) {
			int n = 0;
			// When how-to texts are enabled, each entry not yet shown is marked as shown, saved to
			// PlayerPrefs and flagged for a how-to pause. All pending entries are marked together
			// on the first UPDATING frame.
			for (n = 0; n < LoopHandler.HOW_TO_COUNT; n++) {
				if (LoopHandler.enableHowToPlay == 1 && LoopHandler.howToTextsNeededList[n] == 0) {
					LoopHandler.needHowToPlayPause = true;
					LoopHandler.howToTextsNeededList[n] = 1;
					PlayerPrefs.SetInt("howTo" + n + "-show", LoopHandler.howToTextsNeededList[n]);
				}
			}
			levelUpTimer += dt;
			// A level-up happens every 15 seconds. It raises currentStage, moves envType to the
			// next color and picks a camera roll direction.
			if (levelUpTimer >= 15.0f) {
				levelUpTimer = 0;
				currentStage++;
				levelConfigScript.LevelUp(currentStage);
				envType++;
				if (envType > ENV_WHITE) envType = ENV_RED;
				// The roll is 1 to 100, so the range check passes on every level-up and a
				// direction is always chosen. Each of the three directions has an equal chance.
				int randValue = UnityEngine.Random.Range(1, 100 + 1);
				if (randValue >= 1 && randValue <= 100) {
					int camValue = UnityEngine.Random.Range(0, 3);
					if (camValue == 0) camAnimState = CAM_ROTATE_LEFT;
					else if (camValue == 1) camAnimState = CAM_ROTATE_CENTER;
					else if (camValue == 2) camAnimState = CAM_ROTATE_RIGHT;
				}
			}
			// Called after the possible timer reset, so a level-up frame starts the new color fade
			// from time 0.
			UpdateEnvEffects(levelUpTimer, dt);
			// ScoreHandler.distTraveled COMPUTE
			float distAbs = Mathf.Abs(playerTransform.position.x - lastCamXPos);
			// Distance is reported only after at least one unit of movement. The player runs
			// toward negative x, so x = -12.4 gives -(-10.4) = 10.4, which becomes 10 m.
			if (distAbs >= 1) {
				ScoreHandler.ComputeDist((int)(-(playerTransform.position.x + 2.0f)));
				lastCamXPos = playerTransform.position.x;
			}
			// CAM ROTATION
			if (camAnimState != CAM_ROTATION_DONE) {
				// The roll changes by dt degrees on each frame, or one degree per second. Going
				// from 0 to -4 or 4 takes about four seconds, then the value is clamped and the
				// animation ends.
				if (camAnimState == CAM_ROTATE_LEFT) {
					camRotAngle -= dt;
					cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
						cameraTransform.localEulerAngles.y,
						camRotAngle);
					if (camRotAngle < -4.0f) {
						cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
							cameraTransform.localEulerAngles.y, -4);
						camRotAngle = -4;	
						camAnimState = CAM_ROTATION_DONE;
					}
				} else if (camAnimState == CAM_ROTATE_CENTER) {
					// Moves the roll toward zero by dt on each frame and snaps it to exactly 0
					// once it is within 0.1 degrees. Without the snap, a step of dt could jump
					// past zero again and again.
					if (camRotAngle < 0) camRotAngle += dt;
					else if (camRotAngle > 0) camRotAngle -= dt;
					cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
						cameraTransform.localEulerAngles.y,
						camRotAngle);
					if (camRotAngle >= -0.1f && camRotAngle <= 0.1f) {
						cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
							cameraTransform.localEulerAngles.y, 0);
						camRotAngle = 0;	
						camAnimState = CAM_ROTATION_DONE;
					}
				} else if (camAnimState == CAM_ROTATE_RIGHT) {
					camRotAngle += dt;
					cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
						cameraTransform.localEulerAngles.y,
						camRotAngle);
					if (camRotAngle > 4.0f) {
						cameraTransform.localEulerAngles = new Vector3(cameraTransform.localEulerAngles.x,
							cameraTransform.localEulerAngles.y, 4);
						camRotAngle = 4;
						camAnimState = CAM_ROTATION_DONE;
					}
				}
			}
			// Keeps the record line at the camera's height while the rig moves.
			this.recordLineTransform.position = new Vector3(this.recordLineTransform.position.x,
				this.cameraTransform.position.y,
				this.recordLineTransform.position.z);
			// The far background scrolls only while the player moves left and is alive. It
			// advances 0.03 texture units per second and wraps its offset back below 1.
			if (PlayerHandler.velocity.x < -0.01f && PlayerHandler.state != PlayerHandler.DEAD) {
				bg01Renderer.material.mainTextureOffset = new Vector2(
					bg01Renderer.material.mainTextureOffset.x + dt * 0.03f,
					bg01Renderer.material.mainTextureOffset.y);
				if (bg01Renderer.material.mainTextureOffset.x > 1.0f)
					bg01Renderer.material.mainTextureOffset = new Vector2(
						bg01Renderer.material.mainTextureOffset.x - 1.0f,
						bg01Renderer.material.mainTextureOffset.y);
				bgPlaneRenderer.material.mainTextureOffset = new Vector2(
					bgPlaneRenderer.material.mainTextureOffset.x - dt * 0.73f,
					bgPlaneRenderer.material.mainTextureOffset.y);
				if (bgPlaneRenderer.material.mainTextureOffset.x > 1.0f)
					bgPlaneRenderer.material.mainTextureOffset = new Vector2(
						bgPlaneRenderer.material.mainTextureOffset.x - 1.0f,
						bgPlaneRenderer.material.mainTextureOffset.y);
			}
			// A new platform is placed when the generator reports ENTER_PLATFORM or when an
			// earlier attempt found no free platform. The generator is set back to WAITING at
			// once, so each request is handled one time.
			if (genPointScript.generatorState == GenPointHandler.ENTER_PLATFORM || needPlatformGen) {
				// These flags describe only the platform placed now, so they are cleared before
				// the new rolls.
				platformDrop = false;
				platformHole = false;
				needPlatformGen = false;
				genPointScript.generatorState = GenPointHandler.WAITING;
				// The new platform is placed from the local position and scale of the platform the
				// generator reported last.
				lastPlatformPos = genPointScript.lastPlatformTransform.localPosition;
				lastPlatformWidth = genPointScript.lastPlatformTransform.localScale;
				int index = 0;
				Transform transform = null;
				PlatformHandler script = null;
				// One roll from 1 to 100 is compared against cumulative bands built from the
				// LevelsConfigurator probabilities. With 20, 30, 25 and 25, rolls 1–20 pick
				// 30-blocks, 21–50 pick 15-blocks, 51–75 pick 10-platforms and 76–100 pick
				// 5-platforms. If the probabilities add up to less than 100, a roll above the last
				// band picks nothing and leads to a retry.
				int prob = UnityEngine.Random.Range(1, 100 + 1);
				int difference01 = LevelsConfigurator.BLOCK_30_PROB;
				int difference02 = LevelsConfigurator.BLOCK_15_PROB + difference01;
				int difference03 = LevelsConfigurator.PLAT_FULL_10_PROB + difference02;
				int difference04 = LevelsConfigurator.PLAT_FULL_5_PROB + difference03;
				if (prob > 0 && prob <= difference01) {
					// The scan keeps the last DEAD entry in the list. If the chosen type has no
					// free entry, the other type of the same family is tried: blocks fall back to
					// blocks, and full platforms to full platforms.
					for (index = 0; index < this.block30List.Length; index++)
						if (this.block30List[index].platformState == PlatformHandler.DEAD) script = this.block30List[index];
						else continue;
					if (script == null)
						for (index = 0; index < this.block15List.Length; index++)
							if (this.block15List[index].platformState == PlatformHandler.DEAD) script = this.block15List[index];
							else continue;
				} else if (prob > difference01 && prob <= difference02) {
					for (index = 0; index < this.block15List.Length; index++)
						if (this.block15List[index].platformState == PlatformHandler.DEAD) script = this.block15List[index];
						else continue;
					if (script == null)
						for (index = 0; index < this.block30List.Length; index++)
							if (this.block30List[index].platformState == PlatformHandler.DEAD) script = this.block30List[index];
							else continue;
				} else if (prob > difference02 && prob <= difference03) {
					for (index = 0; index < this.platformFull10List.Length; index++)
						if (this.platformFull10List[index].platformState == PlatformHandler.DEAD) script = this.platformFull10List[index];
						else continue;
					if (script == null)
						for (index = 0; index < this.platformFull5List.Length; index++)
							if (this.platformFull5List[index].platformState == PlatformHandler.DEAD) script = this.platformFull5List[index];
							else continue;
				} else if (prob > difference03 && prob <= difference04) {
					for (index = 0; index < this.platformFull5List.Length; index++)
						if (this.platformFull5List[index].platformState == PlatformHandler.DEAD) script = this.platformFull5List[index];
						else continue;
					if (script == null)
						for (index = 0; index < this.platformFull10List.Length; index++)
							if (this.platformFull10List[index].platformState == PlatformHandler.DEAD) script = this.platformFull10List[index];
							else continue;
				}
				// Sets the x so the new platform's edge touches the previous one on its negative-x
				// side. For a previous platform at x 0 with width 10 and a new width of 5, the new
				// x is 0 - (5 + 2.5) = -7.5.
				if (script != null) {
					transform = script.transform;
					transform.localPosition = new Vector3(lastPlatformPos.x - ((lastPlatformWidth.x * 0.5f) + transform.localScale.x * 0.5f),
						transform.localPosition.y,
						transform.localPosition.z);
					int heightRoll = 0;
					heightRoll = UnityEngine.Random.Range(1, 100 + 1);
					int heightBand01 = LevelsConfigurator.HIGH_HEIGHT_PLAT_PROB;
					int heightBand02 = LevelsConfigurator.LOW_HEIGHT_PLAT_PROB + heightBand01;
					// The height roll works like the type roll, using HIGH and LOW bands. If the
					// previous height id was above the one chosen now, platformDrop is set. A roll
					// outside both bands leaves the height and lastPlatformHeight unchanged.
					if (heightRoll > 0 && heightRoll <= heightBand01) {
						if (lastPlatformHeight > PLATFORM_Y_POS_ID02) platformDrop = true;
						lastPlatformHeight = StageHandler.PLATFORM_Y_POS_ID02;
						transform.localPosition = new Vector3(transform.localPosition.x,
							PLATFORM_Y_POS_02,
							transform.localPosition.z);
					} else if (heightRoll > heightBand01 && heightRoll <= heightBand02) {
						if (lastPlatformHeight > PLATFORM_Y_POS_ID01) platformDrop = true;
						lastPlatformHeight = StageHandler.PLATFORM_Y_POS_ID01;
						transform.localPosition = new Vector3(transform.localPosition.x,
							PLATFORM_Y_POS_01,
							transform.localPosition.z);
					}
					int distRoll = 0;
					distRoll = UnityEngine.Random.Range(1, 100 + 1);
					int distBand01 = LevelsConfigurator.HIGH_DIST_PLAT_PROB;
					int distBand02 = LevelsConfigurator.MID_DIST_PLAT_PROB + distBand01;
					int distBand03 = LevelsConfigurator.LOW_DIST_PLAT_PROB + distBand02;
					// The gap roll shifts the platform: HIGH adds 5 more units along negative x,
					// MID adds 2.5, and both set platformHole. LOW adds PLATFORM_DIST_LOW in the
					// positive direction and leaves platformHole unset.
					if (distRoll > 0 && distRoll <= distBand01) {
						transform.localPosition = new Vector3(transform.localPosition.x - PLATFORM_DIST_HIGH,
							transform.localPosition.y,
							transform.localPosition.z);
						lastPlatformDist = (int)StageHandler.PLATFORM_DIST_HIGH;
						platformHole = true;
					} else if (distRoll > distBand01 && distRoll <= distBand02) {
						transform.localPosition = new Vector3(transform.localPosition.x - PLATFORM_DIST_MID,
							transform.localPosition.y,
							transform.localPosition.z);
						lastPlatformDist = (int)StageHandler.PLATFORM_DIST_MID;
						platformHole = true;
					} else if (distRoll > distBand02 && distRoll <= distBand03) {
						transform.localPosition = new Vector3(transform.localPosition.x + PLATFORM_DIST_LOW,
							transform.localPosition.y,
							transform.localPosition.z);
						lastPlatformDist = (int)StageHandler.PLATFORM_DIST_LOW;
					}
					// Platform.Init runs as a coroutine on this component, so it stops if this
					// object is disabled or destroyed.
					StartCoroutine(script.Init());
				}
				else {
					// No free platform was found in the chosen pools, so the request is kept for
					// the next frame.
					needPlatformGen = true;
				}
			}
		} else if (stageState == CLEARING) {
			// Disabling stops Update. Init turns it back on for the next run.
			this.enabled = false;
			stageState = NONE;
		}
	}

	/// <summary>
	/// Ends the run: stageState becomes CLEARING and all per-run statics are reset. A total clear
	/// also resets the mode, stage number, player level and the in-game flag. A partial clear keeps
	/// these so a run can continue.
	/// </summary>
	public virtual void Clear(bool total) {
		stageState = CLEARING;
		if (total) {
			stageMode = NONE;
			currentStage = NONE;
			PlayerHandler.level = 0;
			StartSceneHandler.inGame = false;
		}
		levelUpTimer = 0;
		envType = ENV_RED;
		envColor = Color.red;
		playerRecreated = false;
		playerRespawnPos = Vector3.zero;
		lastPlayerPos = Vector3.zero;
		lastPlatformPos = Vector3.zero;
		lastPlatformWidth = Vector3.zero;
		lastPlatformHeight = PLATFORM_Y_POS_ID01;
		lastPlatformDist = (int)PLATFORM_DIST_LOW;
		platformDrop = false;
		platformHole = false;
		needPlatformGen = false;
		needMessageType = MSG_NONE;
		lastCamXPos = 0;
		camRotAngle = 0;
		camAnimState = CAM_ROTATION_DONE;
		dayLightRotAngle = 0;
		sunsetLightRotAngle = 0;
		levelConfigScript.Reset();
	}

	/// <summary>
	/// Tears down the stage. It clears the helper handlers, destroys the player and every child
	/// object, puts the camera back in the menu pose, resets the lights and backgrounds, hides them
	/// and unloads in-game assets.
	/// </summary>
	public virtual void ClearFinal() {
		levelConfigScript.Clear();
		enemyPoolScript.Clear();
		scoreScript.Clear(false);
		if (playerTransform != null) Destroy(playerTransform.gameObject);
		// The search includes inactive objects and the stage object itself, so the check below
		// keeps the root alive.
		Component[] components = GetComponentsInChildren(typeof(Transform), true);
		Transform tempTransform = null;
		foreach (Transform tempTransform_ in components) {
			tempTransform = tempTransform_;
			if (tempTransform != objectTransform) Destroy(tempTransform.gameObject);
		}
		cameraTransform.position = CAM_MENU_POS;
		cameraTransform.eulerAngles = CAM_MENU_ROT;
		Camera.main.transform.localEulerAngles = Vector3.zero;
		RenderSettings.ambientLight = new Color(0.313f, 0.392f,
			0.392f, 1.0f);
		RenderSettings.fogColor = Color.red;
		Camera.main.backgroundColor = Color.red;
		this.bg01Renderer.material.color = Color.red;
		this.dayLight.gameObject.SetActive(false);
		this.sunsetLight.gameObject.SetActive(false);
		// These are the base angles that UpdateEnvEffects adds its accumulated rotation to.
		// Restoring them undoes the light spin of the last run.
		this.dayLight.localEulerAngles = new Vector3(65, 240, 270);
		this.sunsetLight.localEulerAngles = new Vector3(30, 82, 270);
		this.bg01Transform.position = new Vector3(0.0f, 0.0f, -10.0f);
		this.bg02Renderer.transform.position = new Vector3(0.0f, 0.0f, -16.0f);
		this.bgPlaneTransform.position = new Vector3(0.0f, -4.5f, -32.0f);
		this.bg01Transform.gameObject.SetActive(false);
		this.bg02Renderer.gameObject.SetActive(false);
		this.bgPlaneTransform.gameObject.SetActive(false);
		UnloadInGameAssets();
	}

	/// <summary>
	/// Removes only the children tagged NEED_DESTROY, including inactive ones. Pooled platforms and
	/// other untagged children stay.
	/// </summary>
	public virtual void CleanUpScene() {
		Component[] components = GetComponentsInChildren(typeof(Transform), true);
		Transform tempTransform = null;
		foreach (Transform tempTransform_ in components) {
			tempTransform = tempTransform_;
			if (tempTransform != objectTransform &&
				tempTransform.CompareTag(NEED_DESTROY)) Destroy(tempTransform.gameObject);
		}
	}

	/// <summary>
	/// Posts the run's score and distance to their leaderboards and stores a new best distance when
	/// it beats the saved one. It also stores each mission status under its own index, then writes
	/// PlayerPrefs to disk.
	/// </summary>
	public virtual void SaveData() {
		int score = (int)ScoreHandler.currentScore;
		int distance = (int)ScoreHandler.distTraveled;
		SocialGaming.PostScore(score, SocialGaming.HIGHSCORES_LB_ID);
		SocialGaming.PostScore(distance, SocialGaming.TOP_RUNNERS_LB_ID);
		if (ScoreHandler.distTraveled > LoopHandler.maxDistTraveled) {
			LoopHandler.maxDistTraveled = (int)ScoreHandler.distTraveled;
			PlayerPrefs.SetInt("maxDistTraveled", (int)ScoreHandler.distTraveled);
		}
		for (int i = 0; i < LoopHandler.missionsGlobalStatus.Length; i++)
			PlayerPrefs.SetInt("missionsGlobalStatus-" + i, LoopHandler.missionsGlobalStatus[i]);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Fades envColor from the previous environment's color to the current one. The fade uses
	/// levelUpTimer × 0.2, and Color.Lerp clamps this to 1, so it finishes about 5 seconds after a
	/// level-up (a timer of 2.5 gives the halfway color). After the target is reached, the lights
	/// rotate instead.
	/// </summary>
	public virtual void UpdateEnvEffects(float time, float dt) {
		time *= 0.2f;
		if (envType == ENV_RED && envColor != Color.red)
			envColor = Color.Lerp(Color.white, Color.red, time);
		else if (envType == ENV_ORANGE && envColor != new Color(1, 0.32f, 0, 1.0f))
			envColor = Color.Lerp(Color.red, new Color(1, 0.32f, 0, 1.0f), time);
		else if (envType == ENV_GREEN && envColor != Color.green)
			envColor = Color.Lerp(new Color(1, 0.32f, 0, 1.0f), Color.green, time);
		else if (envType == ENV_YELLOW && envColor != Color.yellow)
			envColor = Color.Lerp(Color.green, Color.yellow, time);
		else if (envType == ENV_CYAN && envColor != Color.cyan)
			envColor = Color.Lerp(Color.yellow, Color.cyan, time);
		else if (envType == ENV_BLUE && envColor != Color.blue)
			envColor = Color.Lerp(Color.cyan, Color.blue, time);
		else if (envType == ENV_MAGENTA && envColor != Color.magenta)
			envColor = Color.Lerp(Color.blue, Color.magenta, time);
		else if (envType == ENV_WHITE && envColor != Color.white)
			envColor = Color.Lerp(Color.magenta, Color.white, time);
		else {
			// Runs only once envColor has reached its target. The day light turns 20 degrees per
			// second and the sunset light 80, on top of their base angles.
			dayLightRotAngle += dt * 20;
			sunsetLightRotAngle += dt * 80;
			dayLight.localEulerAngles = new Vector3(65, 240 + dayLightRotAngle, 270);
			sunsetLight.localEulerAngles = new Vector3(30, 82 + sunsetLightRotAngle, 270);
		}
		// Applied on every call, so the fog and the near background always match the current
		// color.
		bg01Renderer.material.color = envColor;
		RenderSettings.fogColor = envColor;
	}

	public virtual void Main() {
	}
}
