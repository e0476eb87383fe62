/*
 * Runs the whole game as one frame-driven state machine: the static loopMainState picks a screen
 * (splash, main menu, settings/credits, play, pause, game over), and loopSubState steps that
 * screen through enter, update and exit phases. loopNewState names the screen to switch to, and
 * loopPrevState tells the next screen where play came from. Awake must run first: it caches
 * components, classifies screen and platform, subscribes to the Prime31 alert, ad, billing and
 * sharing events, loads saved settings from PlayerPrefs and lays out the UI. Each Update clamps
 * the frame time, hit-tests touches or clicks against the current screen's colliders into
 * per-frame flags, then runs the branch for the current state, which reads those flags. Screen
 * changes swap textures in and out by material name and call CleanUp. Plugin callbacks feed
 * results back into the loop through shared fields such as adsRemoved, isPlayerSaved and
 * safeSavePause, and the public statics are read and written by other scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// This class manages the game's infinite loop, by coordinating game's background processes
/// and several global elements, such as audio, user interface, social gaming and so on.
/// </summary>
[Serializable]
public class LoopHandler : MonoBehaviour
{
    // Platform's IDs.
    [System.NonSerialized]
    public static int PLATFORM_IOS = 0;
    [System.NonSerialized]
    public static int PLATFORM_ANDROID = 1;
    /// <summary>
    /// Awake maps Windows, macOS, the editor and the web player to PLATFORM_DESKTOP. Any other
    /// runtime leaves devicePlatform at its int default of 0, which equals PLATFORM_IOS.
    /// </summary>
    [System.NonSerialized]
    public static int PLATFORM_DESKTOP = 5;

    // Screen aspect ratios' constants.
    [System.NonSerialized]
    public static float SCREEN_AR_3_2 = 1.50f;
    /// <summary>
    /// These are landscape width-over-height ratios. Awake snaps the measured ratio to exactly one
    /// of these fields, which is why AdjustUIToCurrentScreen can compare deviceScreenAR to them
    /// with == despite float rounding.
    /// </summary>
    [System.NonSerialized]
    public static float SCREEN_AR_4_3 = 1.33f;
    [System.NonSerialized]
    public static float SCREEN_AR_5_3 = 1.66f;
    [System.NonSerialized]
    public static float SCREEN_AR_5_3_B = 1.70f;
    [System.NonSerialized]
    public static float SCREEN_AR_16_9 = 1.77f;
    [System.NonSerialized]
    public static float SCREEN_AR_16_10 = 1.60f;
    [System.NonSerialized]
    public static float SCREEN_AR_9_5 = 1.80f;

    // Screen's states' IDs.
    [System.NonSerialized]
    public static int SPLASH_STATE = 0;
    /// <summary>
    /// loopMainState holds one of these IDs, and Update runs the branch whose comparison matches
    /// it.
    /// </summary>
    [System.NonSerialized]
    public static int MAIN_STATE = 1;
    [System.NonSerialized]
    public static int CREDITS_STATE = 2;
    [System.NonSerialized]
    public static int STAGE_STATE = 3;
    [System.NonSerialized]
    public static int SHOP_ITEMS_STATE = 4;
    [System.NonSerialized]
    public static int SHOP_COINS_STATE = 5;
    [System.NonSerialized]
    public static int PLAY_STATE = 6;
    [System.NonSerialized]
    public static int PAUSE_STATE = 7;
    [System.NonSerialized]
    public static int GAMEOVER_STATE = 8;
    [System.NonSerialized]
    public static int MISSIONS_STATE = 9;

    // Main states' sub-states.
    [System.NonSerialized]
    public static int ENTER_STATE = 0;
    /// <summary>
    /// Each main state runs ENTER for setup, UPDATE every frame until a switch is requested, then
    /// EXIT until its button animation and fade finish. EXIT ends by writing the next main state
    /// with sub-state ENTER, the previous state and NONE as the new target.
    /// </summary>
    [System.NonSerialized]
    public static int UPDATE_STATE = 1;
    [System.NonSerialized]
    public static int EXIT_STATE = 2;

    // Misc. IDs.
    [System.NonSerialized]
    public static int NONE = -1;
    /// <summary>
    /// NONE means "no value" for loopPrevState, loopNewState, currentHowToPlayState and
    /// saveMeForAction.
    /// </summary>
    [System.NonSerialized]
    public static int HOW_TO_ON = 0;
    /// <summary>
    /// currentHowToPlayState goes NONE → HOW_TO_ON when a tutorial page opens, then → HOW_TO_OFF
    /// after the resume tap, then back to NONE once the resume button animation ends.
    /// </summary>
    [System.NonSerialized]
    public static int HOW_TO_OFF = 1;
    /// <summary>
    /// This sets the size of howToTextsNeededList and therefore the PlayerPrefs keys "howTo0-show"
    /// through "howTo4-show".
    /// </summary>
    [System.NonSerialized]
    public static int HOW_TO_COUNT = 5;
    /// <summary>
    /// AdjustUIToCurrentScreen multiplies this static once from Awake. Another call would multiply
    /// it again, because the value is never reset.
    /// </summary>
    [System.NonSerialized]
    public static float BALLOON_BTN_MAX_SCALE = 1.00f;

    // Game's loop states info.
    [System.NonSerialized]
    public static int loopMainState = SPLASH_STATE;
    /// <summary>
    /// The phase of the current main state. Several ENTER branches stay in ENTER across frames
    /// until a condition holds, such as an opaque overlay or a ready stage.
    /// </summary>
    [System.NonSerialized]
    public static int loopSubState = ENTER_STATE;
    /// <summary>
    /// ActivateUI reads this to hide the previous screen's objects, and ENTER branches read it to
    /// decide their setup. For example, main-menu ENTER restarts menu music only after PAUSE or
    /// GAMEOVER.
    /// </summary>
    [System.NonSerialized]
    public static int loopPrevState = NONE;
    /// <summary>
    /// This is chosen in UPDATE and read in EXIT to pick which teardown path runs. It is reset to
    /// NONE once the switch is done.
    /// </summary>
    [System.NonSerialized]
    public static int loopNewState = NONE;
    /// <summary>
    /// Holds one of the PLATFORM_* IDs set in Awake. Almost every plugin call in this class is
    /// gated on it.
    /// </summary>
    [System.NonSerialized]
    public static int devicePlatform;
    /// <summary>
    /// Starts at 2. Awake lowers it on single-core devices: to 0 on iOS, and to 1 on Android or
    /// desktop.
    /// </summary>
    [System.NonSerialized]
    public static int gameGfxQuality = 2;
    /// <summary>
    /// HOW_TO_ON or HOW_TO_OFF while a tutorial page is showing, otherwise NONE. Pausing, game over
    /// and the action buttons all require NONE.
    /// </summary>
    [System.NonSerialized]
    public static int currentHowToPlayState = LoopHandler.NONE;

    // Game's misc global elements.
    [System.NonSerialized]
    public static float xWidth;
    /// <summary>
    /// xWidth is always the longer screen side and yHeight the shorter, whatever the orientation,
    /// so the ratios derived from them are at least 1.
    /// </summary>
    [System.NonSerialized]
    public static float yHeight;
    /// <summary>
    /// True while play is frozen by the pause screen, game over or a tutorial page. It is set and
    /// cleared only by the loop's state branches.
    /// </summary>
    [System.NonSerialized]
    public static bool gameInPause = false;
    /// <summary>
    /// A pending pause request, raised by OnApplicationPause or by the pause branch itself. It is
    /// consumed the next time play is UPDATING, and dropped if the stage is in another state.
    /// </summary>
    [System.NonSerialized]
    public static bool needGamePauseState = false;
    /// <summary>
    /// Raised outside this class to end the run. Play UPDATE turns it into the game-over screen
    /// once the stage is UPDATING and no tutorial is showing, and game-over EXIT clears it.
    /// </summary>
    [System.NonSerialized]
    public static bool needGameOverState = false;
    /// <summary>
    /// A request to show the next tutorial page. Play UPDATE consumes it and enters HOW_TO_ON.
    /// </summary>
    [System.NonSerialized]
    public static bool needHowToPlayPause = false;
    /// <summary>
    /// The measured ratio snapped to one SCREEN_AR_* constant. Layout code branches on it.
    /// </summary>
    [System.NonSerialized]
    public static float deviceScreenAR;
    /// <summary>
    /// One entry per tutorial page. 0 means the page is still needed and 2 means it is not.
    /// InitUserData turns a stored 1 into 0.
    /// </summary>
    [System.NonSerialized]
    public static int[] howToTextsNeededList;
    /// <summary>
    /// One flag per mission, sized by SocialGaming.ACHIEVEMENTS_COUNT. Play UPDATE writes indexes 0
    /// through 10, so that count must be at least 11.
    /// </summary>
    [System.NonSerialized]
    public static int[] missionsGlobalStatus = new int[SocialGaming.ACHIEVEMENTS_COUNT];
    /// <summary>
    /// The best distance, read from PlayerPrefs in InitUserData.
    /// </summary>
    [System.NonSerialized]
    public static int maxDistTraveled;
    /// <summary>
    /// These three settings are 1 for on and 0 for off, persisted under "howToOn", "musicOn" and
    /// "soundOn" and toggled on the settings screen.
    /// </summary>
    [System.NonSerialized]
    public static int enableHowToPlay = 1;
    [System.NonSerialized]
    public static int enableMusic = 1;
    [System.NonSerialized]
    public static int enableSound = 1;
    /// <summary>
    /// Screen size relative to a 480×320 reference. Both components equal the width ratio, so
    /// scaling is uniform.
    /// </summary>
    [System.NonSerialized]
    public static Vector2 scaleFactors;
    /// <summary>
    /// Set once the player has earned a continue on the game-over screen, either at once or from
    /// the video or share callbacks. Game-over EXIT then resumes the run instead of restarting it.
    /// </summary>
    bool isPlayerSaved = false;
    /// <summary>
    /// Guards against a second rewarded-video finish callback continuing the run twice.
    /// </summary>
    bool isVideoWatched = false;
    /// <summary>
    /// True while a save-me video or share dialog is pending. It freezes the continue countdown bar
    /// until a callback clears it.
    /// </summary>
    bool safeSavePause = false;
    /// <summary>
    /// Each run gets one continue offer. Play ENTER resets this to 1 for a new run, and game-over
    /// ENTER spends it.
    /// </summary>
    int continueRemaining = 1;

    // Timers and animation values.
    float timer1;
    float timer2;
    /// <summary>
    /// timer3 counts seconds on the main menu and wraps every 10 s, when the stage environment type
    /// advances.
    /// </summary>
    float timer3;
    /// <summary>
    /// angleRot1 is the shared phase for the sine pulses on the title and the pause, settings and
    /// game-over texts. Each screen's ENTER resets it to 0.
    /// </summary>
    float angleRot1;
    float scaleValue;
    float spinDir;
    float acceleration;
    /// <summary>
    /// AdjustUIToCurrentScreen captures the title's layout scale here, and the main menu pulses the
    /// title around it.
    /// </summary>
    Vector3 defaultTitleScale = Vector3.zero;
    Vector3 defaultRemoveAdsButtonScale = Vector3.zero;

    /// <summary>
    /// Set when a run starts or resumes. Play UPDATE then fades the black overlay out at twice the
    /// normal rate before handling input.
    /// </summary>
    bool needInGameFadeIn = false;
    /// <summary>
    /// Starts at -1 so that the first play frame only records the current level and shows no
    /// level-up text.
    /// </summary>
    int lastPlayerLevel = -1;

    /// <summary>
    /// Set in play UPDATE on a level change, and possibly by other scripts. The level-up and
    /// new-power popups are shown once, then the flag is cleared.
    /// </summary>
    [System.NonSerialized]
    public static bool needPlayerLevelUpText = false;
    /// <summary>
    /// Raised outside this class when a bonus should be granted. Play UPDATE consumes it and rolls
    /// which bonus it becomes.
    /// </summary>
    [System.NonSerialized]
    public static bool needSpecialBonus = false;

    // In-App Item purchased by the player to remove ads.
    bool isAppLicensed = true;
    /// <summary>
    /// Set by BillingSupportedEvent. StartPurchase only contacts the Android store while this is
    /// true.
    /// </summary>
    bool isInAppBillingSupported = false;
    [System.NonSerialized]
    public static bool isTablet = false;
    /// <summary>
    /// True after the Android banner has been created. Later show requests only unhide it, and
    /// RemoveAds destroys it and clears this.
    /// </summary>
    bool isBannerCreated = false;
    /// <summary>
    /// Marks that the player tapped More Games, so the cache callbacks show the panel or open the
    /// store. Background caching alone does nothing.
    /// </summary>
    bool requestMoreApps = false;
    bool requestInterstitial = false;
    /// <summary>
    /// Persisted under the purchase product ID. Every ad call in the loop is skipped while this is
    /// true, and it also changes the main-menu layout and the continue options.
    /// </summary>
    [System.NonSerialized]
    public static bool adsRemoved = false;
    [System.NonSerialized]
    public static int STANDARD;
    [System.NonSerialized]
    public static int CHARTBOOST = 1;
    /// <summary>
    /// Counts up by the clamped frame time. ShowAnInterstitialAd only shows an ad once this reaches
    /// INTERSTITIAL_TTL and resets it to 0 after showing one. Starting at the TTL allows the first
    /// ad at once.
    /// </summary>
    float interstitialTimer = 180.0f;
    /// <summary>
    /// The minimum interval between interstitials, in clamped frame time. At 10 fps each frame adds
    /// only 0.0625 instead of 0.1, so 180 units take about 288 real seconds.
    /// </summary>
    float INTERSTITIAL_TTL = 180.0f;

    string ADMOB_BANNER_ID_ANDROID = "YOUR_ADMOB_BANNER_ID_ANDROID";
    string ADMOB_INTERSTITIAL_ID_ANDROID = "YOUR_ADMOB_INTERSTITIAL_ID_ANDROID";

    string ADMOB_BANNER_ID_IOS = "YOUR_ADMOB_BANNER_ID_IOS";
    string ADMOB_INTERSTITIAL_ID_IOS = "YOUR_ADMOB_INTERSTITIAL_ID_IOS";

    /// <summary>
    /// The continue option offered on the game-over screen: SPEND_MONEY, WATCH_VIDEO,
    /// SHARE_ON_GOOGLE_PLUS or NONE. It also sets how fast the countdown bar drains.
    /// </summary>
    int saveMeForAction = NONE;
    /// <summary>
    /// True once a save-me video has been requested. It lets DidFailToLoadRewardedVideoEvent tell
    /// that failure apart from background caching.
    /// </summary>
    bool requestVideo;
    /// <summary>
    /// A count of successful shares, persisted under "sharedOnGooglePlus".
    /// </summary>
    int sharedOnGooglePlus = 0;
    int SPEND_MONEY = 0;
    int WATCH_VIDEO = 1;
    int SHARE_ON_GOOGLE_PLUS = 2;

    [System.NonSerialized]
    public static int availableCoins = 0;
    [System.NonSerialized]
    public static int lastAvailableCoins;
    int purchasedCoinsAmount;
    bool needFetchingCoins = false;

    /// <summary>
    /// The same string is both the store product ID and the PlayerPrefs key that records the
    /// purchase.
    /// </summary>
    string PURCHASE_REMOVE_ADS = "halloweenscarecrow_remove.ads";
    [System.NonSerialized]
    static int REMOVE_ADS_COST;
    /// <summary>
    /// Request codes for StartPurchase. Only REMOVE_ADS_REQUEST is acted on there.
    /// </summary>
    [System.NonSerialized]
    static int REMOVE_ADS_REQUEST = 0;
    [System.NonSerialized]
    static int SAVE_ME_COST;
    [System.NonSerialized]
    static int SAVE_ME_REQUEST = 1;

    // How To Text variables.
    string[] buttonLabels = new string[1];
    string[] button2Labels = new string[2];

    // Game's object meshRenderers list.
    public MeshRenderer eGameTitleRenderer;
    public MeshRenderer bgStaticRenderer, bgDyn01Renderer, bgBlackRenderer;
    public MeshRenderer buttonStartRenderer, buttonMoreGamesRenderer;
    public MeshRenderer buttonSocialGamingRenderer, buttonRemoveAdsRenderer;
    public MeshRenderer buttonCreditsRenderer, buttonQuitRenderer;
    public MeshRenderer buttonClearDataRenderer;
    public MeshRenderer buttonMenu01Renderer, buttonMenu02Renderer;
    public MeshRenderer buttonResume01Renderer, buttonResume02Renderer, buttonRetryRenderer;
    public MeshRenderer buttonPauseRenderer, buttonBack01Renderer, buttonSaveMeRenderer;
    public MeshRenderer buttonActionJumpRenderer, buttonActionAttackRenderer;
    public MeshRenderer buttonHowToOnRenderer, buttonMusicOnRenderer, buttonSoundOnRenderer;
    public MeshRenderer buttonHowToOffRenderer, buttonMusicOffRenderer, buttonSoundOffRenderer;
    /// <summary>
    /// These two colliders are only hit-tested while the splash screen is active.
    /// </summary>
    public Collider buttonGPlusCloseCollider, buttonGPlusSignInCollider;

    // Game's object colliders list.
    Collider buttonStartCollider, buttonMoreGamesCollider;
    /// <summary>
    /// Awake fills these colliders from the renderers' GameObjects. Every hit test in Update goes
    /// through them.
    /// </summary>
    Collider buttonSocialGamingCollider, buttonRemoveAdsCollider;
    Collider buttonCreditsCollider, buttonQuitCollider;
    Collider buttonClearDataCollider;
    Collider buttonHowToOnCollider, buttonMusicOnCollider, buttonSoundOnCollider;
    Collider buttonBack01Collider, buttonMenu01Collider, buttonMenu02Collider;
    Collider buttonResume01Collider, buttonResume02Collider, buttonRetryCollider;
    Collider buttonPauseCollider, buttonSaveMeCollider;
    Collider buttonActionJumpCollider, buttonActionAttackCollider;

    // Game's mainScreen transitions list.
    public ScreenTransition mainScreenTransitionScript;

    // Game's creditsScreen transitions list.
    public ScreenTransition creditsScreenTransitionScript;

    // Game's pause screen transition script.
    public ScreenTransition pauseScreenTransitionScript;

    // Game's game over screen transition script.
    public ScreenTransition gameoverScreenTransitionScript;

    // Game's logo effect script.
    public LogoEffectHandler logoEffectScript;

    // Game's gameButtons script list.
    ButtonStandardHandler buttonStartScript, buttonMoreGamesScript;
    /// <summary>
    /// Awake fills these button scripts. A button accepts a tap only while its state is RELEASED,
    /// and several EXIT phases wait for that state before moving on.
    /// </summary>
    ButtonStandardHandler buttonSocialGamingScript, buttonRemoveAdsScript;
    ButtonStandardHandler buttonCreditsScript, buttonQuitScript;
    ButtonStandardHandler buttonClearDataScript;
    ButtonStandardHandler buttonHowToOnScript, buttonMusicOnScript, buttonSoundOnScript;
    ButtonStandardHandler buttonBack01Script, buttonMenu01Script, buttonMenu02Script;
    ButtonStandardHandler buttonResume01Script, buttonResume02Script, buttonRetryScript;
    ButtonStandardHandler buttonPauseScript, buttonSaveMeScript;
    ButtonStandardHandler buttonActionJumpScript, buttonActionAttackScript;

    // Game's simple text scripts.
    SimpleTextHandler textPauseScript;
    /// <summary>
    /// These are the handlers on the pause, game-over and popup texts. Their DONE and NONE states
    /// gate input and screen switches.
    /// </summary>
    SimpleTextHandler textGameOverScript;
    SimpleTextHandler textLevelUpScript;
    SimpleTextHandler textNewPowScript;
    SimpleTextHandler textNewSpecialBonusScript;

    // Game's textMeshes list.
    public TextMesh textLoading, textSpecialThanks;
    public TextMesh textPause, textGameOver;
    public TextMesh textStatMaxPowLevel, textStatCoinsCollected;
    public TextMesh textStatEnemiesKilled, textStatDistTraveled, textStatTotalScore;
    public TextMesh textPlayScore, textPlayDist, textPlayerLevel;
    public TextMesh textLevelUp, textNewPow, textNewSpecialBonus;
    public TextMesh textSaveMeAction;

    // UI's gplay and scythe textures references.
    Texture2D gplayControllerTex, gplaySignInTex;
    /// <summary>
    /// Loaded in LoadInGameAssets. The special bonus code puts one of them on the scythe icon
    /// according to PlayerHandler.scytheTypeEnabled.
    /// </summary>
    Texture2D scytheRedTex, scytheBlueTex, scytheMagentaTex;

    // Game's cameras and misc transforms.
    Camera mainCamera;
    /// <summary>
    /// cameraTransform is the main camera's parent, so positioning it moves the whole camera rig.
    /// </summary>
    Transform cameraTransform, objectTransform;

    // Game's scene handlers.
    public StageHandler stageScript;

    // How To Play Manager Handler scripts.
    public HowToPlayManager howToManagerScript;

    // Game's FX elements list.
    public ParticleSystem gameTitleParticleFX;

    // Game's special elements list.
    public Transform splashScreenTransform;
    /// <summary>
    /// The root of the in-game HUD. In-game textures are loaded into and cleared from its child
    /// renderers.
    /// </summary>
    public Transform playScreenTransform;
    /// <summary>
    /// The root of the continue ("save me") panel on the game-over screen.
    /// </summary>
    public Transform saveMeUITransform;
    Transform eGameTitleTransform;

    // Game's inGame icons list.
    public MeshRenderer iconScytheRenderer;
    BounceEffect iconScytheScript;

    // Game's inGame gauges list.
    public MeshRenderer energyBarBackgroundRenderer, energyBarForegroundRenderer;
    /// <summary>
    /// Its x scale shows coin progress toward the next power level, from 0 (empty) to 1.25 (full).
    /// </summary>
    Transform energyBarForegroundTransform;
    public MeshFilter energyBarForegroundMeshFilter;
    /// <summary>
    /// Its x scale is the continue countdown, starting at 11.25 and draining to 0.
    /// </summary>
    Transform saveTimeBarTransform;
    public MeshFilter saveTimeBarMeshFilter;

    /// <summary>
    /// Initializes game's global elements.
    /// </summary>
    public virtual void Awake()
    {
        // Initializes mesh renderers.
        eGameTitleTransform = eGameTitleRenderer.transform;
        // The collider shortcut looks up the Collider on the same GameObject. A button without one
        // leaves null here, and the first hit test against it throws.
        buttonStartCollider = buttonStartRenderer.collider;
        buttonMoreGamesCollider = buttonMoreGamesRenderer.collider;
        buttonSocialGamingCollider = buttonSocialGamingRenderer.collider;
        buttonRemoveAdsCollider = buttonRemoveAdsRenderer.collider;
        buttonCreditsCollider = buttonCreditsRenderer.collider;
        buttonQuitCollider = buttonQuitRenderer.collider;
        buttonClearDataCollider = buttonClearDataRenderer.collider;
        buttonHowToOnCollider = buttonHowToOnRenderer.collider;
        buttonMusicOnCollider = buttonMusicOnRenderer.collider;
        buttonSoundOnCollider = buttonSoundOnRenderer.collider;
        buttonBack01Collider = buttonBack01Renderer.collider;
        buttonMenu01Collider = buttonMenu01Renderer.collider;
        buttonMenu02Collider = buttonMenu02Renderer.collider;
        buttonResume01Collider = buttonResume01Renderer.collider;
        buttonResume02Collider = buttonResume02Renderer.collider;
        buttonRetryCollider = buttonRetryRenderer.collider;
        buttonPauseCollider = buttonPauseRenderer.collider;
        buttonSaveMeCollider = buttonSaveMeRenderer.collider;
        buttonActionJumpCollider = buttonActionJumpRenderer.collider;
        buttonActionAttackCollider = buttonActionAttackRenderer.collider;

        // Initializes game's special scripts.
        buttonStartScript = buttonStartRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        // Some scripts are fetched through the collider and some through the renderer. Both sit on
        // the same GameObject, so the lookup finds the same component either way.
        buttonMoreGamesScript = buttonMoreGamesCollider.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonSocialGamingScript = buttonSocialGamingCollider.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonRemoveAdsScript = buttonRemoveAdsRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonCreditsScript = buttonCreditsCollider.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonQuitScript = buttonQuitRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonClearDataScript = buttonClearDataRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonHowToOnScript = buttonHowToOnRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonMusicOnScript = buttonMusicOnRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonSoundOnScript = buttonSoundOnRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonBack01Script = buttonBack01Renderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonMenu01Script = buttonMenu01Renderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonMenu02Script = buttonMenu02Renderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonResume01Script = buttonResume01Renderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonResume02Script = buttonResume02Renderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonRetryScript = buttonRetryRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonPauseScript = buttonPauseRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonSaveMeScript = buttonSaveMeRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonActionJumpScript = buttonActionJumpRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        buttonActionAttackScript = buttonActionAttackRenderer.GetComponent(typeof(ButtonStandardHandler)) as ButtonStandardHandler;
        iconScytheScript = iconScytheRenderer.GetComponent(typeof(BounceEffect)) as BounceEffect;

        // The text scripts drive the fade-in and fade-out of the pause, game-over and popup texts.
        textPauseScript = textPause.GetComponent(typeof(SimpleTextHandler)) as SimpleTextHandler;
        textGameOverScript = textGameOver.GetComponent(typeof(SimpleTextHandler)) as SimpleTextHandler;
        textLevelUpScript = textLevelUp.GetComponent(typeof(SimpleTextHandler)) as SimpleTextHandler;
        textNewPowScript = textNewPow.GetComponent(typeof(SimpleTextHandler)) as SimpleTextHandler;
        textNewSpecialBonusScript = textNewSpecialBonus.GetComponent(typeof(SimpleTextHandler)) as SimpleTextHandler;

        // Initializes miscellaneems transforms.
        mainCamera = Camera.main;
        // Camera.main needs a camera tagged as main, and that camera must have a parent, because
        // the rig is moved through it.
        cameraTransform = mainCamera.transform.parent;
        objectTransform = transform;
        energyBarForegroundTransform = energyBarForegroundRenderer.transform;
        saveTimeBarTransform = saveTimeBarMeshFilter.transform;

        // Detects current device's platform.
        if (Screen.width >= Screen.height){
            // Normalizes to landscape. A portrait 1080×1920 screen gives xWidth 1920 and yHeight
            // 1080, the same as in landscape.
            xWidth = Screen.width;
            yHeight = Screen.height;
        } else {
            xWidth = Screen.height;
            yHeight = Screen.width;
        }
        // Snaps the ratio to the first bucket whose constant plus tolerance it does not exceed.
        // 1024×768 gives 1.333 ≤ 1.415, so 4:3. 1920×1080 gives 1.778, which passes the 1.415,
        // 1.55, 1.63, 1.68 and 1.735 limits and stops at 1.785, so 16:9. 2560×1080 gives 2.37 and
        // falls through to 9:5.
        deviceScreenAR = xWidth / yHeight;
        if (deviceScreenAR <= SCREEN_AR_4_3 + 0.085f){
            deviceScreenAR = SCREEN_AR_4_3;
        } else if (deviceScreenAR <= SCREEN_AR_3_2 + 0.05f){
            deviceScreenAR = SCREEN_AR_3_2;
        } else if (deviceScreenAR <= SCREEN_AR_16_10 + 0.03f){
            deviceScreenAR = SCREEN_AR_16_10;
        } else if (deviceScreenAR <= SCREEN_AR_5_3 + 0.02f){
            deviceScreenAR = SCREEN_AR_5_3;
        } else if (deviceScreenAR <= SCREEN_AR_5_3_B + 0.035f){
            deviceScreenAR = SCREEN_AR_5_3_B;
        } else if (deviceScreenAR <= SCREEN_AR_16_9 + 0.015f){
            deviceScreenAR = SCREEN_AR_16_9;
        } else {
            deviceScreenAR = SCREEN_AR_9_5;
        }
        // Divides by the 480×320 reference, then copies x into y for uniform scaling. 1920×1080
        // gives (4, 3.375), and y then becomes 4.
        scaleFactors = new Vector2(xWidth/480, yHeight/320);
        scaleFactors.y = scaleFactors.x;
        // Each branch assigns a PLATFORM_* value. Runtimes matching none of them keep the default
        // 0.
        if(Application.platform == RuntimePlatform.IPhonePlayer){
            devicePlatform = PLATFORM_IOS;
        }
        else if(Application.platform == RuntimePlatform.Android){
            devicePlatform = PLATFORM_ANDROID;
        }
        else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer
                || Application.isEditor || Application.isWebPlayer){
            devicePlatform = PLATFORM_DESKTOP;
        }

        // Sets the screen sleep timeout on mobile platforms.
        if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
            // Restores the system screen timeout on mobile. Play ENTER switches to NeverSleep, and
            // leaving play restores this.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        // Attemps to detect if the device is a Tablet.
        if (devicePlatform == PLATFORM_IOS){
            // On iOS only the core count is checked and no tablet test runs. On Android and
            // desktop, a single-core device gets quality 1.
            if (SystemInfo.processorCount == 1){
                gameGfxQuality = 0;
            }
        } else if (devicePlatform == PLATFORM_ANDROID || devicePlatform == PLATFORM_DESKTOP){
            float widthInches;
            float heightInches;
            // Screen.dpi is 0 when the platform cannot report it, and then the device counts as a
            // phone. Otherwise the diagonal in inches is computed. 1920×1080 at 160 dpi gives 12 ×
            // 6.75 in, a diagonal of about 13.8, so tablet. The flag is only ever set true here.
            if (Screen.dpi <= 0){
                isTablet = false;
            } else {
                widthInches = xWidth/Screen.dpi;
                heightInches = yHeight/Screen.dpi;
                double diagonalInches = Mathf.Sqrt(Mathf.Pow(widthInches, 2) + Mathf.Pow(heightInches, 2));
                if (diagonalInches > 6){
                    isTablet = true;
                }
            }
            if (SystemInfo.processorCount == 1){
                gameGfxQuality = 1;
            }
        }

        // Initializes social gaming plugin.
        if (devicePlatform == PLATFORM_ANDROID){
            // Opens the social session for the platform's service. Other platforms pass
            // SocialGaming.NONE.
            SocialGaming.InitGameSession(SocialGaming.PLAY_GAMES);
        } else if (devicePlatform == PLATFORM_IOS){
            SocialGaming.InitGameSession(SocialGaming.GAME_CENTER);
        } else{
            SocialGaming.InitGameSession(SocialGaming.NONE);
        }

        // Initializes Prime31 alert button event druring Android native alert pop-up.
        if (devicePlatform == PLATFORM_ANDROID){
            // The Android native alerts used for quitting, clearing data and removing ads all
            // report back through AlertButtonClickedEvent.
            EtceteraAndroidManager.alertButtonClickedEvent += this.AlertButtonClickedEvent;
        } else if (devicePlatform == PLATFORM_IOS){

        }

        // Initializes ads and Prime31 advertising events.
        if (devicePlatform == PLATFORM_ANDROID){
            // Subscribes the AdMob and Chartboost callbacks before initializing those SDKs, so no
            // early event is missed. Then initializes Chartboost and AppBrain.
            AdMobAndroidManager.interstitialReceivedAdEvent += InterstitialReceivedAdEvent;
            AdMobAndroidManager.interstitialFailedToReceiveAdEvent += InterstitialFailedToReceiveAdEvent;
            ChartboostAndroidManager.didCacheInterstitialEvent += DidCacheInterstitialEvent;
            ChartboostAndroidManager.didCacheMoreAppsEvent += DidCacheMoreAppsEvent;
            ChartboostAndroidManager.didFailToCacheInterstitialEvent += DidFailToCacheInterstitialEvent;
            ChartboostAndroidManager.didFailToCacheMoreAppsEvent += DidFailToCacheMoreAppsEvent;
            ChartboostAndroidManager.didFinishRewardedVideoEvent += DidFinishRewardedVideoEvent;
            ChartboostAndroidManager.didCompleteRewardedVideoEvent += DidCompleteRewardedVideoEvent;
            ChartboostAndroidManager.didFailToLoadRewardedVideoEvent += DidFailToLoadRewardedVideoEvent;
            ChartboostAndroid.init( "YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", false );
            AppBrainSdk.AppBrain.Init();
        } else if (devicePlatform == PLATFORM_IOS){

        }

        // Initializes Google+ events.
        if (devicePlatform == PLATFORM_ANDROID){
            // Share results arrive in FinishedSharingEvent, which can grant a continue.
            GPGManager.finishedSharingEvent += FinishedSharingEvent;
        } else if (devicePlatform == PLATFORM_IOS){

        }

        // Initializes ads and IN_App_Billing items.
        var ads = new string[]{PURCHASE_REMOVE_ADS};
        // Subscribes the billing callbacks, then initializes the Android billing plugin with the
        // app's public key. BillingSupportedEvent follows when the service is available.
        if (devicePlatform == PLATFORM_ANDROID){
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            string key1 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
            GoogleIAB.init( key1 );
        } else if (devicePlatform == PLATFORM_IOS){

        }

        // Requests 60 frames per second.
        Application.targetFrameRate = 60;

        // InitUserData must run before AdjustUIToCurrentScreen, because the layout reads
        // adsRemoved. ActivateUI then runs with the state at SPLASH and enables the splash screen
        // and black overlay.
        InitUserData();
        AdjustUIToCurrentScreen();
        ActivateUI();
        // Places the camera rig at the menu pose before the first frame.
        cameraTransform.position = StageHandler.CAM_MENU_POS;
        cameraTransform.eulerAngles = StageHandler.CAM_MENU_ROT;

        // Pre-allocates memory blocks and releases them.
        object[] memoryBlocks = new object[4096];
        // Allocates 4096 arrays of 1024 bytes (4 MiB), drops the only reference, and then
        // UnloadUnusedGameAssets ends with CleanUp, which forces a garbage collection over them.
        for (int blockIndex = 0; blockIndex < memoryBlocks.Length; blockIndex++){
            memoryBlocks[blockIndex] = new byte[1024];
        }
        memoryBlocks = null;
        UnloadUnusedGameAssets();
    }

    /// <summary>
    /// Prepares the game's start background context.
    /// </summary>
    public virtual void Start()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable){
            if (devicePlatform == PLATFORM_ANDROID){

            }
            else if (devicePlatform == PLATFORM_IOS){
                
            }
        }

        if (devicePlatform == PLATFORM_ANDROID){
            // Sets a Chartboost option on Android once at startup.
            ChartboostAndroid.setImpressionsUseActivities(true);
        } else if (devicePlatform == PLATFORM_IOS){
            
        }

    }

    /// <summary>
    /// Updates the game's loop.
    /// </summary>
    public virtual void Update()
    {
        // Evaluates base components.
        float delta = Time.deltaTime;
        // Caps the step at 1/16 s, so a 0.5 s hitch advances fades, timers and pulses by only
        // 0.0625.
        if (delta > 0.0625f){
            delta = 0.0625f;
        }

        // Updates interstitial waiting interval.
        if (interstitialTimer < 0){

        } else{
            // Adds the clamped frame time toward the next allowed interstitial.
            interstitialTimer += delta;
        }

        // Evaluates player taps.
        Ray ray = new Ray();
        // Every flag below is reset each frame, set by at most one hit per touch or click, and
        // read only later in this same Update.
        RaycastHit hit = new RaycastHit();

        bool touchBegan = false;
        bool touchMoved = false;
        bool gplusCloseTouched = false;
        bool gplusSignInTouched = false;
        bool buttonStartTouched = false;
        bool buttonMoreGamesTouched = false;
        bool buttonSocialGamingTouched = false;
        bool buttonRemoveAdsTouched = false;
        bool buttonCreditsTouched = false;
        bool buttonQuitTouched = false;
        bool buttonClearDataTouched = false;
        bool buttonHowToOnTouched = false;
        bool buttonMusicOnTouched = false;
        bool buttonSoundOnTouched = false;
        bool buttonBack01Touched = false;
        bool buttonMenu01Touched = false;
        bool buttonResume01Touched = false;
        bool buttonResume02Touched = false;
        bool buttonRetryTouched = false;
        bool buttonPauseTouched = false;
        bool buttonSaveMeTouched = false;
        bool buttonActionJumpTouched = false;
        bool buttonActionAttackTouched = false;

        // On mobile every touch is examined. Only touches in the Began phase are hit-tested, so a
        // held finger triggers a button once. The chain inside each state gives at most one button
        // per touch, with the first match in the listed order winning. Rays are limited to 20
        // units.
        if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
            int touchIndex = 0;
            while (touchIndex < Input.touches.Length){
            	ray = mainCamera.ScreenPointToRay(Input.touches[touchIndex].position);
                if (Input.touches[touchIndex].phase == TouchPhase.Began){
                    touchBegan = true;
                    if (loopMainState == SPLASH_STATE){
                        if (buttonGPlusCloseCollider.Raycast(ray, out hit, 20.0f)){
                            gplusCloseTouched = true;
                        } else if (buttonGPlusSignInCollider.Raycast(ray, out hit, 20.0f)){
                            gplusSignInTouched = true;
                        }
                    }
                    else if (loopMainState == LoopHandler.MAIN_STATE){
                        // A button is accepted only while its press animation is RELEASED, so
                        // repeated taps during the animation are ignored.
                        if (buttonStartScript.state == ButtonStandardHandler.RELEASED && buttonStartCollider.Raycast(ray, out hit, 20.0f)){
                            buttonStartTouched = true;
                        } else if (buttonMoreGamesScript.state == ButtonStandardHandler.RELEASED && buttonMoreGamesCollider.Raycast(ray, out hit, 20.0f)){
                            buttonMoreGamesTouched = true;
                        } else if (buttonSocialGamingScript.state == ButtonStandardHandler.RELEASED && buttonSocialGamingCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSocialGamingTouched = true;
                        } else if (buttonRemoveAdsScript.state == ButtonStandardHandler.RELEASED && buttonRemoveAdsCollider.Raycast(ray, out hit, 20.0f)){
                            buttonRemoveAdsTouched = true;
                        } else if (buttonCreditsScript.state == ButtonStandardHandler.RELEASED && buttonCreditsCollider.Raycast(ray, out hit, 20.0f)){
                            buttonCreditsTouched = true;
                        } else if (buttonQuitScript.state == ButtonStandardHandler.RELEASED && buttonQuitCollider.Raycast(ray, out hit, 20.0f)){
                            buttonQuitTouched = true;
                        }
                    } else if (loopMainState == LoopHandler.CREDITS_STATE){
                        if (buttonClearDataScript.state == ButtonStandardHandler.RELEASED && buttonClearDataCollider.Raycast(ray, out hit, 20.0f)){
                            buttonClearDataTouched = true;
                        } else if (buttonHowToOnScript.state == ButtonStandardHandler.RELEASED && buttonHowToOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonHowToOnTouched = true;
                        } else if (buttonMusicOnScript.state == ButtonStandardHandler.RELEASED && buttonMusicOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonMusicOnTouched = true;
                        } else if (buttonSoundOnScript.state == ButtonStandardHandler.RELEASED && buttonSoundOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSoundOnTouched = true;
                        } else if (buttonBack01Script.state == ButtonStandardHandler.RELEASED && buttonBack01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonBack01Touched = true;
                        }
                    } else if (loopMainState == LoopHandler.PLAY_STATE){
                        // In play, the resume button is tested only while active. Jump and attack
                        // need only an active object, with no RELEASED check, so quick repeated
                        // taps all register.
                        if (buttonPauseScript.state == ButtonStandardHandler.RELEASED && buttonPauseCollider.Raycast(ray, out hit, 20.0f)){
                            buttonPauseTouched = true;
                        } else if (buttonResume02Renderer.gameObject.activeSelf && buttonResume02Script.state == ButtonStandardHandler.RELEASED && buttonResume02Collider.Raycast(ray, out hit, 20.0f)){
                            buttonResume02Touched = true;
                        } else if (buttonActionJumpCollider.gameObject.activeSelf && buttonActionJumpCollider.Raycast(ray, out hit, 20.0f)){
                            buttonActionJumpTouched = true;
                        } else if (buttonActionAttackCollider.gameObject.activeSelf && buttonActionAttackCollider.Raycast(ray, out hit, 20.0f)){
                            buttonActionAttackTouched = true;
                        }
                    } else if (loopMainState == LoopHandler.PAUSE_STATE){
                        if (buttonMenu01Script.state == ButtonStandardHandler.RELEASED && buttonMenu01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonMenu01Touched = true;
                        } else if (buttonResume01Script.state == ButtonStandardHandler.RELEASED && buttonResume01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonResume01Touched = true;
                        }
                    } else if (loopMainState == LoopHandler.GAMEOVER_STATE){
                        if (buttonMenu02Script.state == ButtonStandardHandler.RELEASED && buttonMenu02Collider.Raycast(ray, out hit, 20.0f)){
                            // The game-over Menu button raises buttonMenu01Touched, which is the
                            // flag the game-over branch reads.
                            buttonMenu01Touched = true;
                        } else if (buttonRetryScript.state == ButtonStandardHandler.RELEASED && buttonRetryCollider.Raycast(ray, out hit, 20.0f)){
                            buttonRetryTouched = true;
                        } else if (buttonSaveMeCollider.gameObject.activeSelf && buttonSaveMeCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSaveMeTouched = true;
                        }
                    }
                } else if (Input.touches[touchIndex].phase == TouchPhase.Moved || Input.touches[touchIndex].phase == TouchPhase.Stationary){
                    touchMoved = true;
                    if (loopMainState == LoopHandler.PLAY_STATE){

                    }
                }
                touchIndex++;
            }
        } else if (devicePlatform == PLATFORM_DESKTOP){
            // On desktop, pressing either mouse button acts as a tap at the pointer, tested
            // against the same per-state buttons as touch input.
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)){
                ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                    if (loopMainState == LoopHandler.SPLASH_STATE){
                        if (buttonGPlusCloseCollider.Raycast(ray, out hit, 20.0f)){
                            gplusCloseTouched = true;
                        } else if (buttonGPlusSignInCollider.Raycast(ray, out hit, 20.0f)){
                            gplusSignInTouched = true;
                        }
                    }
                    else if (loopMainState == LoopHandler.MAIN_STATE){
                        if (buttonStartScript.state == ButtonStandardHandler.RELEASED && buttonStartCollider.Raycast(ray, out hit, 20.0f)){
                            buttonStartTouched = true;
                        } else if (buttonMoreGamesScript.state == ButtonStandardHandler.RELEASED && buttonMoreGamesCollider.Raycast(ray, out hit, 20.0f)){
                            buttonMoreGamesTouched = true;
                        } else if (buttonSocialGamingScript.state == ButtonStandardHandler.RELEASED && buttonSocialGamingCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSocialGamingTouched = true;
                        } else if (buttonRemoveAdsScript.state == ButtonStandardHandler.RELEASED && buttonRemoveAdsCollider.Raycast(ray, out hit, 20.0f)){
                            buttonRemoveAdsTouched = true;
                        } else if (buttonCreditsScript.state == ButtonStandardHandler.RELEASED && buttonCreditsCollider.Raycast(ray, out hit, 20.0f)){
                            buttonCreditsTouched = true;
                        } else if (buttonQuitScript.state == ButtonStandardHandler.RELEASED && buttonQuitCollider.Raycast(ray, out hit, 20.0f)){
                            buttonQuitTouched = true;
                        }
                    } else if (loopMainState == LoopHandler.CREDITS_STATE){
                        if (buttonClearDataScript.state == ButtonStandardHandler.RELEASED && buttonClearDataCollider.Raycast(ray, out hit, 20.0f)){
                            buttonClearDataTouched = true;
                        } else if (buttonHowToOnScript.state == ButtonStandardHandler.RELEASED && buttonHowToOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonHowToOnTouched = true;
                        } else if (buttonMusicOnScript.state == ButtonStandardHandler.RELEASED && buttonMusicOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonMusicOnTouched = true;
                        } else if (buttonSoundOnScript.state == ButtonStandardHandler.RELEASED && buttonSoundOnCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSoundOnTouched = true;
                        } else if (buttonBack01Script.state == ButtonStandardHandler.RELEASED && buttonBack01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonBack01Touched = true;
                        }
                    } else if (loopMainState == LoopHandler.PLAY_STATE){
                        if (buttonPauseScript.state == ButtonStandardHandler.RELEASED && buttonPauseCollider.Raycast(ray, out hit, 20.0f)){
                            buttonPauseTouched = true;
                        } else if (buttonResume02Renderer.gameObject.activeSelf && buttonResume02Script.state == ButtonStandardHandler.RELEASED && buttonResume02Collider.Raycast(ray, out hit, 20.0f)){
                            buttonResume02Touched = true;
                        } else if (buttonActionJumpCollider.gameObject.activeSelf && buttonActionJumpCollider.Raycast(ray, out hit, 20.0f)){
                            buttonActionJumpTouched = true;
                        } else if (buttonActionAttackCollider.gameObject.activeSelf){
                            // While the attack button is active, a right click anywhere counts as
                            // attack unless pause, resume or jump matched first.
                            if (buttonActionAttackCollider.Raycast(ray, out hit, 20.0f) || Input.GetMouseButtonDown(1)){
                                buttonActionAttackTouched = true;
                            }
                        }
                    } else if (loopMainState == LoopHandler.PAUSE_STATE){
                        if (buttonMenu01Script.state == ButtonStandardHandler.RELEASED && buttonMenu01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonMenu01Touched = true;
                        } else if (buttonResume01Script.state == ButtonStandardHandler.RELEASED && buttonResume01Collider.Raycast(ray, out hit, 20.0f)){
                            buttonResume01Touched = true;
                        }
                    } else if (loopMainState == LoopHandler.GAMEOVER_STATE){
                        if (buttonMenu02Script.state == ButtonStandardHandler.RELEASED && buttonMenu02Collider.Raycast(ray, out hit, 20.0f)){
                            buttonMenu01Touched = true;
                        } else if (buttonRetryScript.state == ButtonStandardHandler.RELEASED && buttonRetryCollider.Raycast(ray, out hit, 20.0f)){
                            buttonRetryTouched = true;
                        } else if (buttonSaveMeCollider.gameObject.activeSelf && buttonSaveMeCollider.Raycast(ray, out hit, 20.0f)){
                            buttonSaveMeTouched = true;
                        }
                    }
            } else if (Input.GetMouseButton(0) || Input.GetMouseButton(1)){
                ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                if (loopMainState == LoopHandler.PLAY_STATE){

                }
            }
        }

        // Processes splash screen state.
        if (loopMainState == LoopHandler.SPLASH_STATE){
            // Loads the menu textures and sounds and starts the logo effect, then moves straight
            // to UPDATE.
            if (loopSubState == LoopHandler.ENTER_STATE){
                LoadMenuAssets(true);
                logoEffectScript.Init();
                loopSubState = LoopHandler.UPDATE_STATE;
            } else if (loopSubState == LoopHandler.UPDATE_STATE){
                // Tests for logo transition effect to be completed...
                if (logoEffectScript.state == LogoEffectHandler.DONE){
                        // When the logo effect reports DONE, menu music starts, Android pre-caches
                        // the More Games panel, and the state moves to EXIT.
                        AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
                    if (devicePlatform == PLATFORM_ANDROID){
                        ChartboostAndroid.cacheMoreApps("Default");
                    }
                    else if (devicePlatform == PLATFORM_IOS){
                    }
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.MAIN_STATE;
                }
            } else if (loopSubState == LoopHandler.EXIT_STATE){
                // isAppLicensed starts true and nothing in this class changes it, so on all three
                // platforms the splash exits in the first EXIT frame.
                bool testAppLicense = false;
                if (devicePlatform == PLATFORM_ANDROID || devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_DESKTOP){
                    if (isAppLicensed){
                        testAppLicense = true;
                    }
                }
                if (testAppLicense){
                    float l = 1;
                    // Makes the black overlay fully opaque. Main-menu ENTER runs its one-time
                    // setup only while alpha equals 1. The splash screen itself is hidden when
                    // main ENTER calls ActivateUI with previous state SPLASH.
                    Color c = bgBlackRenderer.material.color;
                    c.a = l;
                    bgBlackRenderer.material.color = c;
                    logoEffectScript.Clear();
                    AudioManager.PlaySoundFX(AudioManager.UI_SHOW_TITLE);
                    CleanUp();

                    loopMainState = LoopHandler.MAIN_STATE;
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.SPLASH_STATE;
                        loopNewState = LoopHandler.NONE;
                }
            }
        }
        
        // Processes main screen state.
        else if (loopMainState == LoopHandler.MAIN_STATE){
            if (loopSubState == LoopHandler.ENTER_STATE){
                // The setup block runs on the first ENTER frame after splash, pause or game over,
                // since each sets alpha to exactly 1 before switching. The fade below lowers alpha
                // in that same frame, so the block runs once. Coming from settings the overlay is
                // already 0, so the block is skipped and the settings case further down activates
                // the UI.
                if (bgBlackRenderer.material.color.a == 1){
                    // Returning from a run: hides the loading text, restarts menu music, restores
                    // the normal screen timeout, and starts the coroutine that brings the banner
                    // back.
                    if (loopPrevState == LoopHandler.PAUSE_STATE || loopPrevState == LoopHandler.GAMEOVER_STATE){
                        textLoading.gameObject.SetActive(false);
                        textLoading.renderer.enabled = false;
                        AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
                        if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
                            Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        }
                        if (!adsRemoved){
                            StartCoroutine(ShowBannerAd(false, 0));
                        }
                    }
                    // Pre-caches an interstitial for the next transition, unless ads were removed.
                    if (!adsRemoved){
                        PreCacheInterstitialAd();
                    }
                    ActivateUI();
                    mainScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                    stageScript.CreateStartScene();
                }
                // Runs on every ENTER frame. It holds the title at its base scale and fades the
                // overlay by the clamped delta per frame, so a fade from 1 takes about one second,
                // or 60 frames at 60 fps.
                angleRot1 = 0;
                eGameTitleTransform.localScale = defaultTitleScale;
                Color c = bgBlackRenderer.material.color;
                c.a = bgBlackRenderer.material.color.a - delta;
                bgBlackRenderer.material.color = c;
                // Once the fade finishes, alpha is pinned at 0 and the one-time arrival tasks run
                // before UPDATE.
                if (bgBlackRenderer.material.color.a <= 0){
                    Color c2 = bgBlackRenderer.material.color;
                    c2.a = 0;
                    bgBlackRenderer.material.color = c2;

                    // The only activation for arrivals from the settings screen, because the alpha
                    // == 1 block above did not run for them.
                    if (loopPrevState == LoopHandler.CREDITS_STATE){
                        ActivateUI();
                        mainScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                    }

                    // On Android with a connection, asks the review plugin for a rating prompt
                    // each time the menu finishes fading in. Whether a prompt appears is decided
                    // by the plugin.
                    if (devicePlatform == PLATFORM_ANDROID){
                        if (Application.internetReachability != NetworkReachability.NotReachable) {
                            EtceteraAndroid.askForReview(2, 0, 1,
                                "Scarecrow in ZombieLand!",
                                "Support this game and rate it on Google Play! Thank You!", false );
                        }
                    }
                    else if (devicePlatform == PLATFORM_IOS){
                        if (Application.internetReachability != NetworkReachability.NotReachable) {
                        }
                    }

                    if (devicePlatform == PLATFORM_ANDROID){
                        SocialGaming.CheckConnectionToGooglePlus();
                    }

                    // Shows the controller texture on the social button when the player is signed
                    // in, otherwise the sign-in texture. The change goes to the shared material,
                    // so every renderer using it changes.
                    if (devicePlatform == PLATFORM_ANDROID){
                        if (SocialGaming.IsPlayerAuthenticated() && gplayControllerTex != null){
                           buttonSocialGamingRenderer.sharedMaterial.mainTexture = gplayControllerTex;
                        }
                        else if (gplaySignInTex != null){
                           buttonSocialGamingRenderer.sharedMaterial.mainTexture = gplaySignInTex;
                        }
                    }

                    // UPDATE now handles the title pulse, environment cycling and button taps.
                    loopSubState = LoopHandler.UPDATE_STATE;
                }
            } else if (loopSubState == LoopHandler.UPDATE_STATE){
                // The title pulse adds sin(4·t)·0.15 to the base x and y scale, a ±0.15 swing
                // repeating about every 1.57 s. The Start button pulses on Time.time at a separate
                // rate.
                angleRot1 += delta;
                scaleValue = Mathf.Sin( angleRot1 * 4 ) * 0.15f;
                eGameTitleTransform.localScale = defaultTitleScale + new Vector3(scaleValue, scaleValue, 0);
                // Updates button start scaling effect.
                buttonStartRenderer.transform.localScale = new Vector3(12.0f + Mathf.Sin(Time.time * 10) * 0.5f, 3.0f + Mathf.Sin(Time.time * 10) * 0.25f, 3.0f);
                // Every 10 s of menu time the stage environment advances one type, wrapping from
                // ENV_WHITE back to ENV_RED. UpdateEnvEffects gets the seconds elapsed in the
                // current period.
                timer3 += delta;
                if (timer3 >= 10){
                    StageHandler.envType++;
                    if (StageHandler.envType > StageHandler.ENV_WHITE){
                        StageHandler.envType = StageHandler.ENV_RED;
                    }
                    timer3 = 0;
                }
                stageScript.UpdateEnvEffects(timer3, delta);

                // Validates scene transitions.
                if (buttonStartTouched && mainScreenTransitionScript.state == ScreenTransition.NONE){
                    // Menu buttons act only while the screen transition is idle (NONE), so taps
                    // during the fade-in do nothing. Start and Credits only start the button
                    // animation and set EXIT with a target; the EXIT branch does the switch.
                    buttonStartScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.PLAY_STATE;
                } else if (buttonMoreGamesTouched && mainScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonMoreGamesScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // If the More Games panel is cached it is shown now and re-cached for next
                    // time. Otherwise a cache is requested, and requestMoreApps lets
                    // DidCacheMoreAppsEvent or DidFailToCacheMoreAppsEvent finish the request.
                    requestMoreApps = true;
                    if (devicePlatform == PLATFORM_ANDROID){
                        if (!ChartboostAndroid.hasCachedMoreApps("Default")){
                            ChartboostAndroid.cacheMoreApps("Default");
                        } else {
                            requestMoreApps = false;
                            ChartboostAndroid.showMoreApps("Default");
                            ChartboostAndroid.cacheMoreApps("Default");
                        }
                    } else if (devicePlatform == PLATFORM_IOS){

                    }
                } else if (buttonSocialGamingTouched && mainScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonSocialGamingScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Android opens both leaderboards and achievements. iOS opens only
                    // leaderboards.
                    if (devicePlatform == PLATFORM_ANDROID){
                        SocialGaming.ShowLeaderboards();
                        SocialGaming.ShowAchievements();
                    } else if (devicePlatform == PLATFORM_IOS){
                        SocialGaming.ShowLeaderboards();
                    }
                } else if (buttonRemoveAdsTouched && mainScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonRemoveAdsScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Android asks for confirmation with a native alert. Its "Remove!" answer
                    // reaches AlertButtonClickedEvent and then StartPurchase. Desktop unlocks at
                    // once through CompletePurchase.
                    if (devicePlatform == PLATFORM_ANDROID){
                        EtceteraAndroid.showAlert("Remove Ads?", "Remove all Ads from the game now!", "Remove!", "Cancel");
                    }
                    else if (devicePlatform == PLATFORM_IOS){
                        
                    }
                    else if (devicePlatform == PLATFORM_DESKTOP){
                        CompletePurchase(PURCHASE_REMOVE_ADS);
                    }
                } else if (buttonCreditsTouched && mainScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonCreditsScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.CREDITS_STATE;
                } else if (buttonQuitTouched || Input.GetKeyDown(KeyCode.Escape)){
                    // Escape counts as Quit on every platform, although ActivateUI hides the Quit
                    // button on iOS and desktop. On Android with ads and a connection, an AppBrain
                    // interstitial is shown. Otherwise a native alert appears, whose "Quit" answer
                    // exits through AlertButtonClickedEvent. Desktop quits directly.
                    if (mainScreenTransitionScript.state == ScreenTransition.NONE){
                        buttonQuitScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                        if (devicePlatform == PLATFORM_ANDROID){
                            if (!adsRemoved &&
                                Application.internetReachability != NetworkReachability.NotReachable) {
                                AppBrainSdk.AppBrain.GetAds().ShowInterstitial(true);
                            } else{
                                EtceteraAndroid.showAlert("Quit Game", "Do you really want to quit?", "Quit", "Cancel");
                            }
                        } else if (devicePlatform == PLATFORM_DESKTOP){
                            Application.Quit();
                        }
                    }
                }
            } else if (loopSubState == LoopHandler.EXIT_STATE){
                // EXIT to play waits for the Start button animation to end. On the first such
                // frame the overlay alpha is still exactly 0, so music stops, the loading text
                // appears, the menu transition fades out and the banner coroutine starts, all
                // once.
                if (loopNewState == LoopHandler.PLAY_STATE && buttonStartScript.state == ButtonStandardHandler.RELEASED){
                    if (bgBlackRenderer.material.color.a == 0){
                        AudioManager.StopMusic();
                        textLoading.gameObject.SetActive(true);
                        textLoading.renderer.enabled = true;
                        if (mainScreenTransitionScript.state == ScreenTransition.NONE){
                            mainScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                        }
                        if (!adsRemoved){
                        	StartCoroutine(ShowBannerAd(true, 0));
                        }
                    }
                    // The overlay gains the clamped delta each frame. The switch happens only when
                    // it is opaque and the transition reports DONE, so whichever of the two
                    // finishes last decides the timing.
                    Color c = bgBlackRenderer.material.color;
                    c.a = bgBlackRenderer.material.color.a + delta;
                    bgBlackRenderer.material.color = c;
                    if (bgBlackRenderer.material.color.a >= 1 && mainScreenTransitionScript.state == ScreenTransition.DONE){
                        if (!adsRemoved){
                            if (devicePlatform == PLATFORM_ANDROID){
                                ShowAnInterstitialAd();
                            } else if (devicePlatform == PLATFORM_IOS){
                            }
                        }
                        if (devicePlatform == PLATFORM_ANDROID){
                            SocialGaming.CheckConnectionToGooglePlus();
                        }
                        mainScreenTransitionScript.Clear();
                        mainScreenTransitionScript.gameObject.SetActive(false);
                        Color c2 = bgBlackRenderer.material.color;
                        c2.a = 1;
                        bgBlackRenderer.material.color = c2;
                        // Menu textures are cleared, CleanUp releases them, and only then are the
                        // in-game textures loaded, so both sets are not held at once. Play ENTER
                        // follows with previous state MAIN.
                        UnloadMenuAssets();
                        CleanUp();
                        LoadInGameAssets();
                        loopMainState = LoopHandler.PLAY_STATE;
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.MAIN_STATE;
                        loopNewState = LoopHandler.NONE;
                    }
                } else if (loopNewState == LoopHandler.CREDITS_STATE && buttonCreditsScript.state == ButtonStandardHandler.RELEASED){
                    // Going to settings only fades the menu transition out; the black overlay is
                    // not used. Settings ENTER follows with previous state MAIN.
                    if (mainScreenTransitionScript.state == ScreenTransition.NONE){
                        mainScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                    } else if (mainScreenTransitionScript.state == ScreenTransition.DONE){
                        mainScreenTransitionScript.Clear();
                        loopMainState = LoopHandler.CREDITS_STATE;
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.MAIN_STATE;
                        loopNewState = LoopHandler.NONE;
                    }
                }
            }
        }

        // Processes credits screen state.
        else if (loopMainState == LoopHandler.CREDITS_STATE){
            // Activates the settings panel (ActivateUI hides the menu panel because the previous
            // state is MAIN), starts its fade-in and resets the pulse phase.
            if (loopSubState == LoopHandler.ENTER_STATE){
                ActivateUI();
                creditsScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                angleRot1 = 0;
                loopSubState = LoopHandler.UPDATE_STATE;
            } else if (loopSubState == LoopHandler.UPDATE_STATE){
                // The thanks text pulses by sin(6·t)·0.05 around unit scale, but only while the
                // transition is idle.
                if (creditsScreenTransitionScript.state == ScreenTransition.NONE){
                	angleRot1 += delta;
                    scaleValue = Mathf.Sin( angleRot1 * 6 ) * 0.05f;
                    textSpecialThanks.transform.localScale = new Vector3(1, 1, 1) + new Vector3(scaleValue, scaleValue, 0);
                }
                // Back or Escape leaves the screen, accepted only once the fade-in has finished.
                if (buttonBack01Touched || Input.GetKeyDown(KeyCode.Escape)){
                    if (creditsScreenTransitionScript.state == ScreenTransition.NONE){
                        buttonBack01Script.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                        loopSubState = LoopHandler.EXIT_STATE;
                        loopNewState = LoopHandler.MAIN_STATE;
                    }
                } else if (buttonHowToOnTouched && creditsScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonHowToOnScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Turning tutorials off writes 2 for every page and turning them on writes 0,
                    // each persisted per page. InitUserData reads these values back at the next
                    // launch.
                    if (enableHowToPlay == 1){
                       enableHowToPlay = 0;
                       buttonHowToOffRenderer.gameObject.SetActive(true);
                       int i = 0;
                       while (i < howToTextsNeededList.Length) {
                            howToTextsNeededList[i] = 2;
                            PlayerPrefs.SetInt("howTo"+i+"-show", howToTextsNeededList[i]);
                            i++;
                       }
                    } else {
                        enableHowToPlay = 1;
                        buttonHowToOffRenderer.gameObject.SetActive(false);
                        int i = 0;
                        while (i < howToTextsNeededList.Length) {
                            howToTextsNeededList[i] = 0;
                            PlayerPrefs.SetInt("howTo"+i+"-show", howToTextsNeededList[i]);
                            i++;
                       }
                    }
                    PlayerPrefs.SetInt("howToOn", enableHowToPlay);
                } else if (buttonMusicOnTouched && creditsScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonMusicOnScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Music takes effect at once: it stops, or the menu track restarts. The
                    // setting is then persisted.
                    if (enableMusic == 1){
                        enableMusic = 0;
                        buttonMusicOffRenderer.gameObject.SetActive(true);
                        AudioManager.StopMusic();
                    } else {
                        enableMusic = 1;
                        buttonMusicOffRenderer.gameObject.SetActive(false);
                        AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
                    }
                    PlayerPrefs.SetInt("musicOn", enableMusic);
                } else if (buttonSoundOnTouched && creditsScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonSoundOnScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Sound only flips the flag and its off overlay and persists the value.
                    if (enableSound == 1){
                        enableSound = 0;
                        buttonSoundOffRenderer.gameObject.SetActive(true);
                    } else {
                        enableSound = 1;
                        buttonSoundOffRenderer.gameObject.SetActive(false);
                    }
                    PlayerPrefs.SetInt("soundOn", enableSound);
                } else if (buttonClearDataTouched && creditsScreenTransitionScript.state == ScreenTransition.NONE){
                    buttonClearDataScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    // Android confirms with a native alert whose "Clear" answer runs
                    // ClearUserData. Desktop clears at once.
                    if (devicePlatform == PLATFORM_ANDROID){
                        EtceteraAndroid.showAlert("Clear Data", "Do you really want to clear all the game's data?", "Clear", "No");
                    } else if (devicePlatform == PLATFORM_IOS){
                    } else if (devicePlatform == PLATFORM_DESKTOP){
                        ClearUserData();
                    }
                }
            } else if (loopSubState == LoopHandler.EXIT_STATE){
                // After the Back animation, the panel fades out. When the fade reports DONE, main
                // ENTER follows with previous state CREDITS.
                if (buttonBack01Script.state == ButtonStandardHandler.RELEASED){
                    if (creditsScreenTransitionScript.state == ScreenTransition.NONE){
                        creditsScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                    } else if (creditsScreenTransitionScript.state == ScreenTransition.DONE){
                        creditsScreenTransitionScript.Clear();
                        loopMainState = LoopHandler.MAIN_STATE;
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.CREDITS_STATE;
                        loopNewState = LoopHandler.NONE;
                    }
                }
            }
        }

        // Processes play screen state.
        else if (loopMainState == LoopHandler.PLAY_STATE){
            if (loopSubState == LoopHandler.ENTER_STATE){
                // Stage state NONE means no run exists yet, so the stage is set up and every
                // per-run value is reset. In any state other than NONE or UPDATING, ENTER just
                // waits for the next frame.
                if (StageHandler.stageState == StageHandler.NONE){
                    stageScript.Init();
                    isPlayerSaved = false;
                    isVideoWatched = false;
                    needInGameFadeIn = true;
                    // Grants this run's single continue offer. The resume branch below leaves it
                    // alone, so a spent continue stays spent.
                    continueRemaining = 1;
                    textPlayScore.text = ""+ScoreHandler.currentScore+" pts";
                    textPlayDist.text = ""+ScoreHandler.distTraveled+" m";
                    textPlayerLevel.text = "Pow-Lv."+(PlayerHandler.level+1);
                    // The energy bar starts empty (x scale 0).
                    Vector3 barScale = energyBarForegroundTransform.localScale;
                    barScale.x = 0f;
                    energyBarForegroundTransform.localScale = barScale;
                    // The in-game track starts here only when arriving from the main menu.
                    if (loopPrevState == LoopHandler.MAIN_STATE){
                        AudioManager.PlayMusic(AudioManager.INGAME_MUSIC);
                    }
                    if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
                        Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    }
                    // Pre-caches an interstitial and schedules the banner to hide after 15 s. The
                    // coroutine cancels the hide if the main state changes before then.
                    if (!adsRemoved){
                        PreCacheInterstitialAd();
                        StartCoroutine(ShowBannerAd(false, 15.00f));
                    }
                    if (!adsRemoved){
                        // Keeps a rewarded video cached, because game-over ENTER offers the video
                        // continue only when one is ready.
                        if (!ChartboostAndroid.hasCachedRewardedVideo("Default")){
                            ChartboostAndroid.cacheRewardedVideo("Default");
                        }
                    }
                    loopSubState = LoopHandler.UPDATE_STATE;
                } else if (StageHandler.stageState == StageHandler.UPDATING){
                    needInGameFadeIn = true;
                    if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_RED || PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_BLUE
                        || PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_MAGENTA){
                        iconScytheRenderer.gameObject.SetActive(true);
                        iconScytheScript.Init();
                    }
                    isPlayerSaved = false;
                    isVideoWatched = false;
                    AudioManager.PlayMusic(AudioManager.INGAME_MUSIC);
                    if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
                        Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    }
                    if (!adsRemoved){
                        StartCoroutine(ShowBannerAd(false, 5.00f));
                    }
                    loopSubState = LoopHandler.UPDATE_STATE;
                }
            } else {
                // UPDATE acts only while the stage is INITIALIZING, WAITING or UPDATING. The chain
                // sets priority: fade-in first, then game over, then pause, then normal play.
                if (loopSubState == LoopHandler.UPDATE_STATE){
                    if (StageHandler.stageState == StageHandler.INITIALIZING || StageHandler.stageState == StageHandler.WAITING
                        || StageHandler.stageState == StageHandler.UPDATING){
                        if (needInGameFadeIn){
                            // The loading text stays until the stage leaves INITIALIZING.
                            if (StageHandler.stageState != StageHandler.INITIALIZING){
                                if (textLoading.gameObject.activeSelf){
                                    textLoading.gameObject.SetActive(false);
                                    textLoading.renderer.enabled = false;
                                }
                            }
                            // Fades the overlay at twice the clamped delta, so from 1 it clears in
                            // about 0.5 s. At 0 the overlay renderer is disabled and ActivateUI
                            // shows the play HUD, hiding the previous screen's objects.
                            Color c = bgBlackRenderer.material.color;
                            c.a = bgBlackRenderer.material.color.a - (delta*2);
                            bgBlackRenderer.material.color = c;
                            if (bgBlackRenderer.material.color.a <= 0){
                                needInGameFadeIn = false;
                                bgBlackRenderer.enabled = false;
                                Color c2 = bgBlackRenderer.material.color;
                                c2.a = 0;
                                bgBlackRenderer.material.color = c2;
                                ActivateUI();
                            }
                        } else if (needGameOverState && StageHandler.stageState == StageHandler.UPDATING
                                    && currentHowToPlayState == NONE){
                            // Marks the game paused, drops any pending pause request, and leaves
                            // through EXIT toward the game-over screen.
                            gameInPause = true;
                            needGamePauseState = false;
                            loopSubState = LoopHandler.EXIT_STATE;
                            loopNewState = LoopHandler.GAMEOVER_STATE;
                        } else if ((needGamePauseState || buttonPauseTouched || Input.GetKeyDown(KeyCode.Escape))
                                    && currentHowToPlayState == NONE){
                            // A pause can come from OnApplicationPause, the Pause button or
                            // Escape, and is refused while a tutorial page shows. If the stage is
                            // not UPDATING, the request is dropped rather than kept.
                            if (StageHandler.stageState == StageHandler.UPDATING){
                                buttonPauseScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                                gameInPause = true;
                                // Keeps the request raised until pause EXIT clears it on resume.
                                if (needGamePauseState == false){
                                    needGamePauseState = true;
                                }
                                AudioManager.PauseMusic();
                                loopSubState = LoopHandler.EXIT_STATE;
                                loopNewState = LoopHandler.PAUSE_STATE;
                            } else{
                                if (needGamePauseState == true){
                                    needGamePauseState = false;
                                }
                            }
                        } else if (StageHandler.stageState == StageHandler.UPDATING){
                            // After the resume tap, this waits for the resume button animation to
                            // end. When howToManagerScript.Clear() returns true, the HUD, stat
                            // texts and energy bar are restored and the overlay is hidden. When it
                            // returns false, only the tutorial state is reset.
                            if (currentHowToPlayState == HOW_TO_OFF){
                                if (buttonResume02Script.state == ButtonStandardHandler.RELEASED){
                                    if (howToManagerScript.Clear()){
                                        gameInPause = false;
                                        currentHowToPlayState = NONE;
                                        buttonResume02Renderer.gameObject.SetActive(false);
                                        buttonPauseRenderer.gameObject.SetActive(true);
                                        buttonActionJumpRenderer.gameObject.SetActive(true);
                                        buttonActionAttackRenderer.gameObject.SetActive(true);
                                        textPlayScore.gameObject.SetActive(true);
                                        textPlayDist.gameObject.SetActive(true);
                                        textPlayerLevel.gameObject.SetActive(true);
                                        if (ScoreHandler.showComboStat){
                                            ScoreHandler.textComboTransform.gameObject.SetActive(true);
                                        }
                                        if (ScoreHandler.showCoinsStat){
                                            ScoreHandler.textCoinsTransform.gameObject.SetActive(true);
                                        }
                                        if (ScoreHandler.showScoreStat){
                                            ScoreHandler.textScoreTransform.gameObject.SetActive(true);
                                        }
                                        energyBarForegroundTransform.gameObject.SetActive(true);
                                        energyBarBackgroundRenderer.gameObject.SetActive(true);
                                        bgBlackRenderer.enabled = false;
                                        Color c = bgBlackRenderer.material.color;
                                        c.a = 0;
                                        bgBlackRenderer.material.color = c;
                                    } else{
                                        currentHowToPlayState = NONE;
                                    }
                                }
                            }
                            else if (buttonResume02Touched){
                                // The resume tap only switches to HOW_TO_OFF. The HUD is restored
                                // in a later frame, once the button animation has finished.
                                buttonResume02Script.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                                currentHowToPlayState = HOW_TO_OFF;
                            }
                            else if (needHowToPlayPause){
                                // Consumes the tutorial request. It marks the game paused, opens
                                // the page, swaps the Pause button for the resume button, hides
                                // the HUD, clears any popup texts and dims the scene with a
                                // half-transparent overlay.
                                gameInPause = true;
                                needHowToPlayPause = false;
                                currentHowToPlayState = HOW_TO_ON;
                                howToManagerScript.Init();
                                buttonResume02Renderer.gameObject.SetActive(true);
                                buttonPauseRenderer.gameObject.SetActive(false);
                                // Jump and attack stay visible for the page with ID 0 and are
                                // hidden for every later page.
                                if (howToManagerScript.currentHowToID > 0){
                                    buttonActionJumpRenderer.gameObject.SetActive(false);
                                }
                                if (howToManagerScript.currentHowToID > 0){
                                    buttonActionAttackRenderer.gameObject.SetActive(false);
                                }
                                textPlayScore.gameObject.SetActive(false);
                                textPlayDist.gameObject.SetActive(false);
                                textPlayerLevel.gameObject.SetActive(false);
                                if (ScoreHandler.showComboStat){
                                    ScoreHandler.textComboTransform.gameObject.SetActive(false);
                                }
                                if (ScoreHandler.showCoinsStat){
                                    ScoreHandler.textCoinsTransform.gameObject.SetActive(false);
                                }
                                if (ScoreHandler.showScoreStat){
                                    ScoreHandler.textScoreTransform.gameObject.SetActive(false);
                                }
                                textLevelUpScript.Clear();
                                textNewPowScript.Clear();
                                textNewSpecialBonusScript.Clear();
                                energyBarForegroundTransform.gameObject.SetActive(false);
                                energyBarBackgroundRenderer.gameObject.SetActive(false);
                                bgBlackRenderer.enabled = true;
                                Color c = bgBlackRenderer.material.color;
                                c.a = 0.50f;
                                bgBlackRenderer.material.color = c;
                            } else{
                                // When nothing else applies, the resume button's x and y scale
                                // pulse between 3.5 and 4.5 at sin(10·Time.time).
                                buttonResume02Renderer.transform.localScale = new Vector3(4.0f + Mathf.Sin(Time.time * 10) * 0.5f,
                                                                                        4.0f + Mathf.Sin(Time.time * 10) * 0.5f, 4.0f);
                            }

                            // Updates in-game HUD elements.
                            if (ScoreHandler.currentScore != ScoreHandler.lastScore){
                                // The score and distance texts are rebuilt only when their values
                                // change, and the last shown value is stored back on ScoreHandler.
                                textPlayScore.text = ""+ScoreHandler.currentScore+" pts";
                                ScoreHandler.lastScore = ScoreHandler.currentScore;
                            }
                            if (ScoreHandler.distTraveled != ScoreHandler.lastDistTraveled){
                                textPlayDist.text = ""+ScoreHandler.distTraveled+" m";
                                ScoreHandler.lastDistTraveled = ScoreHandler.distTraveled;
                            }

                            // The label shows level+1. A change to levels 1–12 (shown as 2–13)
                            // updates the label and queues the level-up popup. Level 0 is only
                            // recorded.
                            if (lastPlayerLevel != PlayerHandler.level){
                                if (PlayerHandler.level+1 <= 13 && PlayerHandler.level != 0){
                                    textPlayerLevel.text = "Pow-Lv."+(PlayerHandler.level+1);
                                    needPlayerLevelUpText = true;
                                }
                                lastPlayerLevel = PlayerHandler.level;
                            }

                            // Validates in-game action buttons.
                            if ((buttonActionJumpTouched || Input.GetKeyDown("r")) && currentHowToPlayState == NONE
                                    && !buttonPauseTouched){
                                // Jump comes from the button or the R key, and attack from the
                                // button or, on desktop, a right click. Both are refused while a
                                // tutorial shows or in a frame where Pause was tapped, and jump
                                // wins if both arrive together. A frame with neither clears both
                                // flags, so an action lasts only until the next input-free frame.
                                buttonActionJumpScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.NONE);
                                PlayerHandler.executeJumpAction = true;
                            } else if (buttonActionAttackTouched && currentHowToPlayState == NONE
                                    && !buttonPauseTouched){
                                buttonActionAttackScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.NONE);
                                PlayerHandler.executeShootAction = true;
                            } else{
                                PlayerHandler.executeShootAction = false;
                                PlayerHandler.executeJumpAction = false;
                            }

                            // Picks the popup text for the power unlocked at each level from 1 to
                            // 12. Level 12 also changes the label to the max text.
                            if (needPlayerLevelUpText){
                                needPlayerLevelUpText = false;
                                if (PlayerHandler.level == 1){
                                    textNewPow.text = "Double-Jump!";
                                } else if (PlayerHandler.level == 2){
                                    textNewPow.text = "The Hat (extra life)";
                                } else if (PlayerHandler.level == 3){
                                    textNewPow.text = "More rapid attacks!";
                                } else if (PlayerHandler.level == 4){
                                    textNewPow.text = "Extra attack range!";
                                } else if (PlayerHandler.level == 5){
                                   textNewPow.text = "Boomerang effect!";
                                } else if (PlayerHandler.level == 6){
                                    textNewPow.text = "More rapid attacks!";
                                } else if (PlayerHandler.level == 7){
                                    textNewPow.text = "Extra attack range!";
                                } else if (PlayerHandler.level == 8){
                                    textNewPow.text = "Double-Score!!";
                                } else if (PlayerHandler.level == 9){
                                    textNewPow.text = "More rapid attacks!";
                                } else if (PlayerHandler.level == 10){
                                    textNewPow.text = "Extra attack range!";
                                } else if (PlayerHandler.level == 11){
                                    textNewPow.text = "Triple-Score!!!";
                                } else if (PlayerHandler.level == 12){
                                    textNewPow.text = "Quadruple-Score!!!!";
                                    textPlayerLevel.text = "Pow-Lv.Max";
                                }
                                // The level-up banner and the power description fade in together.
                                textLevelUpScript.Init(SimpleTextHandler.START_FADE_IN);
                                textNewPowScript.Init(SimpleTextHandler.START_FADE_IN);
                            }

                            // Consumes the bonus request and rolls an integer from 1 to 100,
                            // because Random.Range excludes its upper bound for ints.
                            if (needSpecialBonus){
                                needSpecialBonus = false;
                                bool showBonusText = true;
                                bool autoRemoveScythe = false;
                                int bonusTypeDice = UnityEngine.Random.Range(1, 101);
                                int rareSpecialBonus, ultraRareSpecialBonus;
                                int rareItemBonus, epicBonus, legendaryBonus;
                                rareSpecialBonus = LevelsConfigurator.STAR_PROB;
                                // The thresholds are running sums of the LevelsConfigurator
                                // probabilities. With probabilities 10, 10, 10, 20, 10 and 10 the
                                // ranges would be star 1–10, magnet 11–20, crow 21–30, red 31–50,
                                // blue 51–60 and violet 61–70, and 71–100 grants nothing.
                                ultraRareSpecialBonus = LevelsConfigurator.MAGNET_PROB + rareSpecialBonus;
                                rareItemBonus = LevelsConfigurator.CROW_PROB + ultraRareSpecialBonus;
                                epicBonus = LevelsConfigurator.SCYTHE_RED_PROB + rareItemBonus;
                                legendaryBonus = LevelsConfigurator.SCYTHE_BLUE_PROB + epicBonus;
                                int magentaScytheBonus = LevelsConfigurator.SCYTHE_MAGENTA_PROB + legendaryBonus;
                                // Star, magnet and crow set autoRemoveScythe, which only skips the
                                // scythe icon activation below. Each scythe sets its type, its
                                // shot count and a material-change flag for the player.
                                if (bonusTypeDice > 0 && bonusTypeDice <= rareSpecialBonus){
                                    textNewSpecialBonus.text = "You got a Star!";
                                    PlayerHandler.enableInvincibility = true;
                                    autoRemoveScythe = true;
                                } else if (bonusTypeDice > rareSpecialBonus && bonusTypeDice <= ultraRareSpecialBonus){
                                    textNewSpecialBonus.text = "You got a Magnet!";
                                    PlayerHandler.enableMagnet = true;
                                    autoRemoveScythe = true;
                                } else if (bonusTypeDice > ultraRareSpecialBonus && bonusTypeDice <= rareItemBonus){
                                    textNewSpecialBonus.text = "You got a Crow!";
                                    PlayerHandler.enableCrow = true;
                                    autoRemoveScythe = true;
                                }
                                else if (bonusTypeDice > rareItemBonus && bonusTypeDice <= epicBonus){
                                    textNewSpecialBonus.text = "You got a Red-Scythe!";
                                    PlayerHandler.scytheTypeEnabled = PlayerHandler.SCYTHE_RED;
                                    PlayerHandler.currentScytheShoots = PlayerHandler.MAX_RED_SCYTHE_SHOOTS;
                                    PlayerHandler.scytheChangeMat = true;

                                }
                                else if (bonusTypeDice > epicBonus && bonusTypeDice <= legendaryBonus){
                                    textNewSpecialBonus.text = "You got a Blue-Scythe!";
                                    PlayerHandler.scytheTypeEnabled = PlayerHandler.SCYTHE_BLUE;
                                    PlayerHandler.currentScytheShoots = PlayerHandler.MAX_BLUE_SCYTHE_SHOOTS;
                                    PlayerHandler.scytheChangeMat = true;
                                }
                                else if (bonusTypeDice > legendaryBonus && bonusTypeDice <= magentaScytheBonus){
                                    textNewSpecialBonus.text = "You got a Violet-Scythe!";
                                    PlayerHandler.scytheTypeEnabled = PlayerHandler.SCYTHE_MAGENTA;
                                    PlayerHandler.currentScytheShoots = PlayerHandler.MAX_MAGENTA_SCYTHE_SHOOTS;
                                    PlayerHandler.scytheChangeMat = true;
                                }
                                else{
                                    // A roll above the summed probabilities grants no bonus and
                                    // shows no text.
                                    showBonusText = false;
                                }
                                if (showBonusText){
                                    textNewSpecialBonusScript.Init(SimpleTextHandler.START_FADE_IN);
                                }

                                // The icon texture follows whichever scythe is held, even when
                                // this roll granted a different bonus.
                                if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_RED){
                                    iconScytheRenderer.material.mainTexture = scytheRedTex;
                                } else if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_BLUE){
                                    iconScytheRenderer.material.mainTexture = scytheBlueTex;
                                } else if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_MAGENTA){
                                    iconScytheRenderer.material.mainTexture = scytheMagentaTex;
                                }
                                // The icon is (re)activated and bounced only when this roll was a
                                // scythe or granted nothing while a special scythe is held.
                                if (!autoRemoveScythe){
                                    if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_RED || PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_BLUE
                                        || PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_MAGENTA){
                                        iconScytheRenderer.gameObject.SetActive(true);
                                        iconScytheScript.Init();
                                    }
                                }
                                // Plays the sound for the first of invincibility, magnet or crow
                                // that is set, checked in that order. A scythe roll plays nothing
                                // here.
                                if (PlayerHandler.enableInvincibility == true){
                                    AudioManager.PlaySoundFX(AudioManager.BONUS_STAR);
                                } else if (PlayerHandler.enableMagnet == true){
                                    AudioManager.PlaySoundFX(AudioManager.BONUS_MAGNET);
                                } else if (PlayerHandler.enableCrow == true){
                                    AudioManager.PlaySoundFX(AudioManager.BONUS_CROW);
                                }
                            }

                            // Holding the basic scythe hides the special scythe icon.
                            if (PlayerHandler.scytheTypeEnabled == PlayerHandler.SCYTHE_BASIC){
                                if (iconScytheRenderer.gameObject.activeSelf){
                                    iconScytheRenderer.gameObject.SetActive(false);
                                }
                            }

                            // The bar is coins past the level's threshold times 1.25/step. Level 0
                            // uses 20 coins, levels 1–9 use 10 coins each from 20 + (level−1)·10,
                            // level 10 uses 90 from 110, and level 11 uses 150 from 200. At level
                            // 3 with 45 coins: 0.125·(45−40) = 0.625, half full. From level 12 on
                            // it stays 1.25.
                            int step = 1;
                            float steps = 0;
                            float newScale = 1.25f;
                            if (PlayerHandler.level == 0){
                                step = 20;
                                steps = 1.25f/step;
                                newScale = steps*ScoreHandler.coinsCollectedCount;
                            } else if (PlayerHandler.level == 1){
                                step = 10;
                                steps = 1.25f/step;
                                newScale = steps*(ScoreHandler.coinsCollectedCount - 20);
                            } else if (PlayerHandler.level <= 9){
                                step = 10;
                                steps = 1.25f/step;
                                newScale = steps*(ScoreHandler.coinsCollectedCount - (20 + ((PlayerHandler.level-1) * 10)));
                            } else if (PlayerHandler.level == 10){
                                step = 90;
                                steps = 1.25f/step;
                                newScale = steps*(ScoreHandler.coinsCollectedCount - 110);
                            } else if (PlayerHandler.level == 11){
                                step = 150;
                                steps = 1.25f/step;
                                newScale = steps*(ScoreHandler.coinsCollectedCount - 200);
                            }
                            // Caps the bar at 1.25, full width.
                            if (newScale > 1.25f){
                                newScale = 1.25f;
                            }
                            Vector3 barScale = energyBarForegroundTransform.localScale;
                            barScale.x = newScale;
                            energyBarForegroundTransform.localScale = barScale;

                            // Each check flags one mission as 1 when its threshold is reached.
                            // Because of the else-if chain at most one mission is flagged per
                            // frame: at 900 m with missions 0–2 unset, it takes three frames to
                            // flag all three.
                            if (missionsGlobalStatus[0] == 0 && ScoreHandler.distTraveled >= 200){
                                missionsGlobalStatus[0] = 1;
                            } else if (missionsGlobalStatus[1] == 0 && ScoreHandler.distTraveled >= 400){
                                missionsGlobalStatus[1] = 1;
                            } else if (missionsGlobalStatus[2] == 0 && ScoreHandler.distTraveled >= 800){
                                missionsGlobalStatus[2] = 1;
                            } else if (missionsGlobalStatus[3] == 0 && ScoreHandler.distTraveled >= 1400){
                                missionsGlobalStatus[3] = 1;
                            } else if (missionsGlobalStatus[4] == 0 && ScoreHandler.enemiesKilledCount >= 25){
                                missionsGlobalStatus[4] = 1;
                            } else if (missionsGlobalStatus[5] == 0 && ScoreHandler.enemiesKilledCount >= 50){
                                missionsGlobalStatus[5] = 1;
                            } else if (missionsGlobalStatus[6] == 0 && ScoreHandler.enemiesKilledCount >= 150){
                                missionsGlobalStatus[6] = 1;
                            } else if (missionsGlobalStatus[7] == 0 && ScoreHandler.coinsCollectedCount >= 50){
                                missionsGlobalStatus[7] = 1;
                            } else if (missionsGlobalStatus[8] == 0 && ScoreHandler.coinsCollectedCount >= 150){
                                missionsGlobalStatus[8] = 1;
                            } else if (missionsGlobalStatus[9] == 0 && ScoreHandler.coinsCollectedCount >= 300){
                                missionsGlobalStatus[9] = 1;
                            } else if (missionsGlobalStatus[10] == 0 && ScoreHandler.coinsCollectedCount >= 450){
                                missionsGlobalStatus[10] = 1;
                            }

                            // Lets the social module process its work on every frame of active
                            // play.
                            SocialGaming.UpdateSocialGaming();
                        }
                    }
                } else if (loopSubState == LoopHandler.EXIT_STATE){
                    // Leaving play waits for the Pause button animation. It then drops tutorial
                    // and popup requests, restores the screen timeout, brings the banner back and
                    // enters PAUSE or GAMEOVER as loopNewState says.
                    if (buttonPauseScript.state == ButtonStandardHandler.RELEASED){
                        currentHowToPlayState = NONE;
                        needHowToPlayPause = false;
                        needPlayerLevelUpText = false;
                        needSpecialBonus = false;
                        if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_ANDROID){
                            Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        }
                        if (!adsRemoved){
                            StartCoroutine(ShowBannerAd(true, 0));
                        }
                        if (loopNewState == LoopHandler.PAUSE_STATE){
                            loopMainState = LoopHandler.PAUSE_STATE;
                        } else if (loopNewState == LoopHandler.GAMEOVER_STATE){
                            loopMainState = LoopHandler.GAMEOVER_STATE;
                        }
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.PLAY_STATE;
                        loopNewState = LoopHandler.NONE;
                    }
                }
            }
        }

        // Processes pause screen state.
        else if (loopMainState == LoopHandler.PAUSE_STATE){
            // Activates the pause panel (ActivateUI hides the play HUD because the previous state
            // is PLAY), dims the scene to half alpha and starts the text and panel fade-ins.
            if (loopSubState == LoopHandler.ENTER_STATE){
                ActivateUI();
                bgBlackRenderer.enabled = true;
                Color c = bgBlackRenderer.material.color;
                c.a = 0.50f;
                bgBlackRenderer.material.color = c;
                textPauseScript.Init(SimpleTextHandler.START_FADE_IN);
                pauseScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                angleRot1 = 0;
                loopSubState = LoopHandler.UPDATE_STATE;
            } else if (loopSubState == LoopHandler.UPDATE_STATE){
                // When the text fade-in reports DONE, it is cleared and the pause sound plays
                // once. While the text is idle it pulses by sin(6·t)·0.05.
                if (textPauseScript.state == SimpleTextHandler.DONE){
                    textPauseScript.Clear();
                    AudioManager.PlaySoundFX(AudioManager.UI_PAUSE);
                } else if (textPauseScript.state == NONE){
                	angleRot1 += delta;
                    scaleValue = Mathf.Sin( angleRot1 * 6 ) * 0.05f;
                    textPause.transform.localScale = new Vector3(1, 1, 1) + new Vector3(scaleValue, scaleValue, 0);
                }
                // Resume or Escape is accepted only when both the panel fade and the text are
                // idle. It starts the text fade-out and leaves through EXIT.
                if (buttonResume01Touched || Input.GetKeyDown(KeyCode.Escape)){
                    if (pauseScreenTransitionScript.state == ScreenTransition.NONE && textPauseScript.state == SimpleTextHandler.NONE){
                        buttonResume01Script.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                        textPauseScript.Init(SimpleTextHandler.START_FADE_OUT);
                        loopSubState = LoopHandler.EXIT_STATE;
                        loopNewState = LoopHandler.PLAY_STATE;
                    }
                } else if (buttonMenu01Touched && pauseScreenTransitionScript.state == ScreenTransition.NONE
                            && textPauseScript.state == SimpleTextHandler.NONE){
                    // Menu clears the stage at once, then fades out before the switch.
                    buttonMenu01Script.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    textPauseScript.Init(SimpleTextHandler.START_FADE_OUT);
                    stageScript.Clear(true);
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.MAIN_STATE;
                }
            } else if (loopSubState == LoopHandler.EXIT_STATE){
                // After the Resume animation the panel fades out. On DONE the pause flags clear,
                // the overlay hides, the scene is tidied, and play ENTER follows with previous
                // state PAUSE. ENTER then picks its branch from StageHandler.stageState.
                if (loopNewState == LoopHandler.PLAY_STATE && buttonResume01Script.state == ButtonStandardHandler.RELEASED){
                    if (pauseScreenTransitionScript.state == ScreenTransition.NONE){
                        pauseScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                    } else if (pauseScreenTransitionScript.state == ScreenTransition.DONE){
                        pauseScreenTransitionScript.Clear();
                        gameInPause = false;
                        needGamePauseState = false;
                        bgBlackRenderer.enabled = false;
                        Color c = bgBlackRenderer.material.color;
                        c.a = 0;
                        bgBlackRenderer.material.color = c;
                        stageScript.CleanUpScene();

                        CleanUp();

                        loopMainState = LoopHandler.PLAY_STATE;
                            loopSubState = LoopHandler.ENTER_STATE;
                            loopPrevState = LoopHandler.PAUSE_STATE;
                            loopNewState = LoopHandler.NONE;
                    }
                } else if (loopNewState == LoopHandler.MAIN_STATE && buttonMenu01Script.state == ButtonStandardHandler.RELEASED){
                    // The loading text is a one-time latch: showing it and starting the panel
                    // fade-out happen only in the first frame it is inactive.
                    if (textLoading.gameObject.activeSelf == false){
                        textLoading.gameObject.SetActive(true);
                        textLoading.renderer.enabled = true;
                        if (pauseScreenTransitionScript.state == ScreenTransition.NONE){
                            pauseScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                        }
                    }
                    // The overlay rises toward opaque by the clamped delta per frame. Teardown
                    // waits until it is opaque and the panel fade reports DONE.
                    Color c = bgBlackRenderer.material.color;
                    c.a = bgBlackRenderer.material.color.a + delta;
                    bgBlackRenderer.material.color = c;
                    if (bgBlackRenderer.material.color.a >= 1 && pauseScreenTransitionScript.state == ScreenTransition.DONE){
                        pauseScreenTransitionScript.Clear();
                        pauseScreenTransitionScript.transform.parent.gameObject.SetActive(false);
                        gameInPause = false;
                        needGamePauseState = false;
                        Color c2 = bgBlackRenderer.material.color;
                        c2.a = 1;
                        bgBlackRenderer.material.color = c2;

                        // Final stage clear, in-game textures released, then menu assets loaded.
                        // Main ENTER follows with alpha 1 and previous state PAUSE, so menu music
                        // and the banner come back.
                        stageScript.ClearFinal();

                        UnloadInGameAssets();
                        CleanUp();
                        LoadMenuAssets(true);

                        loopMainState = LoopHandler.MAIN_STATE;
                            loopSubState = LoopHandler.ENTER_STATE;
                            loopPrevState = LoopHandler.PAUSE_STATE;
                            loopNewState = LoopHandler.NONE;
                    }
                }
            }
        }

        // Processes Game Over screen state.
        else if (loopMainState == LoopHandler.GAMEOVER_STATE){
            // Activates the game-over panel, flushes combo stats and lets the stage save its data
            // before the stats are read for display.
            if (loopSubState == LoopHandler.ENTER_STATE){
                ActivateUI();
                ScoreHandler.FlushComboStats();
                stageScript.SaveData();
                // The shown level is level+1. From 13 on it is labelled as the max.
                if (PlayerHandler.level+1 >= 13){
                   textStatMaxPowLevel.text = "Max Pow Lv: 13 (max)";
                } else{
                   textStatMaxPowLevel.text = "Max Pow Lv: "+(PlayerHandler.level+1);
                }
                textStatCoinsCollected.text = "Coins Collected: "+ScoreHandler.coinsCollectedCount;
                textStatEnemiesKilled.text = "Enemies Killed: "+ScoreHandler.enemiesKilledCount;
                textStatDistTraveled.text = "Distance: "+ScoreHandler.distTraveled+" m";
                // The total score adds twice the distance to the points: 1200 pts and 350 m show
                // 1900.
                textStatTotalScore.text = "Score: "+(ScoreHandler.currentScore + (ScoreHandler.distTraveled*2))+" pts";
                bgBlackRenderer.enabled = true;
                Color c = bgBlackRenderer.material.color;
                c.a = 0.50f;
                bgBlackRenderer.material.color = c;
                angleRot1 = 0;
                // The final "dead" message is shown when the continue is already spent, or when
                // the player state is not DEAD. Otherwise this run's one continue is offered and
                // spent here.
                if (continueRemaining == 0 || PlayerHandler.state != PlayerHandler.DEAD){
                    textGameOver.text = "You are dead!";
                    textGameOverScript.Init(SimpleTextHandler.START_FADE_IN);
                    gameoverScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                } else if (continueRemaining == 1){
                    continueRemaining = 0;
                    textGameOver.text = "Continue?";
                    textGameOverScript.Init(SimpleTextHandler.START_FADE_IN);
                    // For the continue offer the panel fade-in is not started. SetStartPos(1) is
                    // called instead, and the fade-in starts only when the countdown runs out.
                    gameoverScreenTransitionScript.SetStartPos(1);
                    // The countdown bar starts at 11.25. Draining at 1.5 per second that is 7.5 s,
                    // or 3.75 s at the faster rate used when no option is available.
                    Vector3 barScale = saveTimeBarTransform.localScale;
                    barScale.x = 11.25f;
                    saveTimeBarTransform.localScale = barScale;
                    saveMeUITransform.gameObject.SetActive(true);
                    (saveMeUITransform.GetComponent(typeof(BounceEffect)) as BounceEffect).Init();
                    // With ads removed, the only option is continuing for 150+ coins collected;
                    // desktop always qualifies.
                    if  (adsRemoved){
                        if (ScoreHandler.coinsCollectedCount >= 150 || devicePlatform == PLATFORM_DESKTOP){
                            saveMeForAction = SPEND_MONEY;
                            textSaveMeAction.text = "Collected 150+ Coins!";
                        } else{
                            saveMeForAction = NONE;
                            textSaveMeAction.text = "Need 150+ Coins!";
                        }
                    } else{
                        // Otherwise the order is: a cached rewarded video, then a share when
                        // online and signed in, then a free continue on desktop, else no option,
                        // and the bar drains at the faster rate.
                        if (ChartboostAndroid.hasCachedRewardedVideo("Default")){
                            saveMeForAction = WATCH_VIDEO;
                            textSaveMeAction.text = "Watch a few-sec Video-Ad!";
                        } else if (Application.internetReachability != NetworkReachability.NotReachable
                            && PlayGameServices.isSignedIn()){
                            saveMeForAction = SHARE_ON_GOOGLE_PLUS;
                            textSaveMeAction.text = "Share on Google+";
                        } else{
                            if (devicePlatform == PLATFORM_DESKTOP){
                                saveMeForAction = SPEND_MONEY;
                            } else{
                                saveMeForAction = NONE;
                            }
                            textSaveMeAction.text = "No Video-Ad available!";
                        }
                    }
                }
                loopSubState = LoopHandler.UPDATE_STATE;
            } else if (loopSubState == LoopHandler.UPDATE_STATE){
                // The title pulses by sin(6·t)·0.05 once its fade-in has finished or been cleared.
                if (textGameOverScript.state == SimpleTextHandler.DONE || textGameOverScript.state == SimpleTextHandler.NONE){
                    angleRot1 += delta;
                    scaleValue = Mathf.Sin(angleRot1 * 6) * 0.05f;
                    textGameOver.transform.localScale = new Vector3(1, 1, 1) + new Vector3(scaleValue, scaleValue, 0);
                }
                // On iOS an interstitial is requested on every frame the final message shows DONE.
                // ShowAnInterstitialAd limits this through interstitialTimer.
                if (textGameOverScript.state == SimpleTextHandler.DONE && textGameOver.text != "Continue?"
                        && !adsRemoved && devicePlatform == PLATFORM_IOS){
                    ShowAnInterstitialAd();
                }
                if (buttonRetryTouched && gameoverScreenTransitionScript.state == ScreenTransition.NONE
                            && textGameOverScript.state == SimpleTextHandler.NONE){
                    // Retry and Menu need an idle panel fade and an idle text. Both clear the
                    // stage at once and leave through EXIT.
                    buttonRetryScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    textGameOverScript.Init(SimpleTextHandler.START_FADE_OUT);
                    stageScript.Clear(true);
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.PLAY_STATE;
                } else if ((buttonMenu01Touched || Input.GetKeyDown(KeyCode.Escape))
                            && gameoverScreenTransitionScript.state == ScreenTransition.NONE
                            && textGameOverScript.state == SimpleTextHandler.NONE){
                    buttonMenu02Script.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                    textGameOverScript.Init(SimpleTextHandler.START_FADE_OUT);
                    stageScript.Clear(true);
                    loopSubState = LoopHandler.EXIT_STATE;
                    loopNewState = LoopHandler.MAIN_STATE;
                } else if (buttonSaveMeTouched){
                    // Save-me works at most once, because isPlayerSaved blocks further taps after
                    // success.
                    if (!isPlayerSaved){
                        buttonSaveMeScript.Init(ButtonStandardHandler.SCALE_DOWN, AudioManager.UI_BUTTON_PRESSED);
                        // The video path is also taken when ads aren't removed and a video has
                        // been cached since ENTER, even if the offered option was share or none.
                        // safeSavePause freezes the countdown, and the continue arrives through
                        // DidCompleteRewardedVideoEvent followed by DidFinishRewardedVideoEvent.
                        if (saveMeForAction == WATCH_VIDEO || (!adsRemoved &&  ChartboostAndroid.hasCachedRewardedVideo("Default"))){
                            saveMeForAction = WATCH_VIDEO;
                            safeSavePause = true;
                            requestVideo = true;
                            ChartboostAndroid.showRewardedVideo("Default");
                        } else if (saveMeForAction == SHARE_ON_GOOGLE_PLUS){
                            // Opens the share dialog with the total score. FinishedSharingEvent
                            // decides whether the continue is granted.
                            safeSavePause = true;
                            PlayGameServices.showShareDialog("I just got "+(ScoreHandler.currentScore + (ScoreHandler.distTraveled*2))+"pts in Scarecrow in ZombieLand for Android! Try it now!",
                                                            "https://apps.example/details?id=com.example.game");
                        } else if (saveMeForAction == SPEND_MONEY){
                            // Coin and desktop continues are granted at once.
                            isPlayerSaved = true;
                            SavePlayerAndGoOn();
                        }
                    }
                }
                // The countdown runs only after the text fade-in has finished and while no video
                // or share is pending.
                if (textGameOverScript.state == SimpleTextHandler.DONE && !safeSavePause){
                    if (saveMeUITransform.gameObject.activeSelf){
                        if (saveMeForAction != NONE){
                            // The bar drains at 1.5 per second when an option exists and at 3 per
                            // second when none does.
                            Vector3 v = saveTimeBarTransform.localScale;
                            v.x -= delta*1.5f;
                            saveTimeBarTransform.localScale = v;
                        } else{
                            Vector3 v = saveTimeBarTransform.localScale;
                            v.x -= delta*3.0f;
                            saveTimeBarTransform.localScale = v;
                        }
                        // On expiry the bar is pinned at 0, the save panel hides, the final
                        // message replaces the question and the deferred panel fade-in starts.
                        if (saveTimeBarTransform.localScale.x <= 0){
                            Vector3 v = saveTimeBarTransform.localScale;
                            v.x = 0;
                            saveTimeBarTransform.localScale = v;
                            saveMeUITransform.gameObject.SetActive(false);
                            textGameOver.text = "You are Dead!";
                            gameoverScreenTransitionScript.Init(ScreenTransition.START_FADE_IN, 5.00f, 1.10f);
                        }
                    } else{
                        // With the save panel hidden, assets are cleaned and the text handler
                        // cleared. Retry and Menu accept a tap only while that handler reports
                        // NONE.
                        CleanUp();
                        textGameOverScript.Clear();
                    }
                }

                SocialGaming.UpdateSocialGaming();
            } else if (loopSubState == LoopHandler.EXIT_STATE){
                // A restart or resume waits until both the Retry and save-me animations have
                // ended.
                if (loopNewState == LoopHandler.PLAY_STATE && buttonRetryScript.state == ButtonStandardHandler.RELEASED
                    && buttonSaveMeScript.state == ButtonStandardHandler.RELEASED){
                    // This one-time latch shows the loading text. The panel fade-out starts only
                    // for a restart; a continue never started that fade-in.
                    if (textLoading.gameObject.activeSelf == false){
                        textLoading.gameObject.SetActive(true);
                        textLoading.renderer.enabled = true;
                        if (!isPlayerSaved && gameoverScreenTransitionScript.state == ScreenTransition.NONE){
                            gameoverScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                        }
                    }
                    Color c = bgBlackRenderer.material.color;
                    c.a = bgBlackRenderer.material.color.a + delta;
                    bgBlackRenderer.material.color = c;
                    // Only the opaque overlay is required here. Unlike the menu path below, the
                    // panel fade is not waited for.
                    if (bgBlackRenderer.material.color.a >= 1){
                        if (!adsRemoved){
                            if (devicePlatform == PLATFORM_ANDROID){
                                ShowAnInterstitialAd();
                            } else if (devicePlatform == PLATFORM_IOS){
                            }
                        }
                        // A restart hides the game-over panel, clears the stage completely and
                        // builds a new start scene. A continue only tidies the scene, leaving the
                        // run that ResumeStage is resuming. Play ENTER follows with previous state
                        // GAMEOVER.
                        if (!isPlayerSaved){
                            gameoverScreenTransitionScript.Clear();
                            gameoverScreenTransitionScript.transform.parent.gameObject.SetActive(false);
                        }
                        gameInPause = false;
                        needGameOverState = false;
                        Color c2 = bgBlackRenderer.material.color;
                        c2.a = 1;
                        bgBlackRenderer.material.color = c2;
                        if (!isPlayerSaved){
                            stageScript.ClearFinal();
                        } else{
                            stageScript.CleanUpScene();
                        }

                        CleanUp();

                        if (!isPlayerSaved){
                            stageScript.CreateStartScene();
                        }
                        loopMainState = LoopHandler.PLAY_STATE;
                            loopSubState = LoopHandler.ENTER_STATE;
                            loopPrevState = LoopHandler.GAMEOVER_STATE;
                            loopNewState = LoopHandler.NONE;
                    }
                } else if (loopNewState == LoopHandler.MAIN_STATE && buttonMenu02Script.state == ButtonStandardHandler.RELEASED){
                    // The path back to the menu matches the pause menu path: latch, fade to
                    // opaque, interstitial, final clear, asset swap, then main ENTER with previous
                    // state GAMEOVER.
                    if (textLoading.gameObject.activeSelf == false){
                        textLoading.gameObject.SetActive(true);
                        textLoading.renderer.enabled = true;
                        if (gameoverScreenTransitionScript.state == ScreenTransition.NONE){
                            gameoverScreenTransitionScript.Init(ScreenTransition.START_FADE_OUT, 4.00f, 0);
                        }
                    }
                    Color c = bgBlackRenderer.material.color;
                    c.a = bgBlackRenderer.material.color.a + delta;
                    bgBlackRenderer.material.color = c;

                    // Teardown needs both the opaque overlay and the finished panel fade-out.
                    if (bgBlackRenderer.material.color.a >= 1 && gameoverScreenTransitionScript.state == ScreenTransition.DONE){
                        if (!adsRemoved){
                            if (devicePlatform == PLATFORM_ANDROID){
                                ShowAnInterstitialAd();
                            } else if (devicePlatform == PLATFORM_IOS){
                            }
                        }
                        gameoverScreenTransitionScript.Clear();
                        gameoverScreenTransitionScript.transform.parent.gameObject.SetActive(false);
                        gameInPause = false;
                        needGameOverState = false;
                        Color c2 = bgBlackRenderer.material.color;
                        c2.a = 1;
                        bgBlackRenderer.material.color = c2;

                        stageScript.ClearFinal();

                        UnloadInGameAssets();
                        CleanUp();
                        LoadMenuAssets(true);

                        loopMainState = LoopHandler.MAIN_STATE;
                        loopSubState = LoopHandler.ENTER_STATE;
                        loopPrevState = LoopHandler.GAMEOVER_STATE;
                        loopNewState = LoopHandler.NONE;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Performs special tasks when game's pauses is raised.
    /// </summary>
    public virtual void OnApplicationPause(bool pause)
    {
        // Only a pause event during active play raises a request, and only if no game over, pause
        // or request is already pending. Update turns it into the pause screen in a later frame.
        // The resume event does nothing, so play stays on the pause screen.
        if(loopMainState == LoopHandler.PLAY_STATE && loopSubState == LoopHandler.UPDATE_STATE){
            if(pause){
                if (!needGameOverState && !needGamePauseState && !gameInPause){
                    needGamePauseState = true;
                }
            }
        }
    }

    /// <summary>
    /// Performs game's tasks and process when user quits the game.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        if (devicePlatform == PLATFORM_ANDROID){

        } else if (devicePlatform == PLATFORM_IOS){
        }
        // Clears the texture references of both UI sets when the application quits.
        UnloadMenuAssets();
        UnloadInGameAssets();
    }

    /// <summary>
    /// Unloads non-essential platform game's resources.
    /// </summary>
    void UnloadUnusedGameAssets()
    {
        if (devicePlatform == PLATFORM_ANDROID){

        } else if (devicePlatform == PLATFORM_IOS){

        }
        // Lets the social module and the stage release their own assets, then CleanUp unloads and
        // collects.
        SocialGaming.UnloadUnusedGameAssets();
        stageScript.UnloadUnusedGameAssets();

        CleanUp();
    }

    /// <summary>
    /// Unloads unused game's assets, and collect system's garbages.
    /// </summary>
    public static void CleanUp()
    {
        // Resources.UnloadUnusedAssets starts an asynchronous unload of assets nothing references,
        // and GC.Collect forces a blocking collection. It is called at screen switches right after
        // textures have been cleared or swapped.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Loads game's menu assets into memory.
    /// </summary>
    void LoadMenuAssets(bool fullLoad)
    {
        // Textures are matched to renderers by material name and assigned to the shared material,
        // so every renderer using that material changes. Each path is relative to a Resources
        // folder, and a missing asset yields a null texture. Every call in this class passes true
        // for fullLoad.
        Component[] children = null;
        Renderer renderer = null;
        if (fullLoad){
            // The splash screen's social frame texture is set only during the splash, and only on
            // Android and desktop. Inactive children are included.
            children = splashScreenTransform.GetComponentsInChildren(typeof(Renderer), true);
            foreach (Renderer child in children){
                renderer = child;
                if (loopMainState == SPLASH_STATE){
                    if (devicePlatform == PLATFORM_ANDROID || devicePlatform == PLATFORM_DESKTOP){
                        if (renderer.sharedMaterial.name == "img_menu_frame_google_plus"){
                            renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/frame_g+") as Texture;
                        }
                    }
                }
            }
        }

        if (fullLoad){
            // The main menu panel's children, including inactive ones, get their background,
            // title, effect and button textures.
            children = mainScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
            foreach (Renderer child in children){
                renderer = child;
                if (renderer.sharedMaterial.name == "bg_main_static"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/Game_Splash") as Texture;
                } else if (renderer.sharedMaterial.name == "img_menu_game_title"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/Game_Title") as Texture;
                } else if (renderer.sharedMaterial.name == "img_menu_title_fx"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("Fx/Textures/FxHeavenLight") as Texture;
                }
                else if (renderer.sharedMaterial.name == "button_more_games"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/more_games") as Texture;
                }
                else if (renderer.sharedMaterial.name == "button_credits"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/settings") as Texture;
                }
                else if (renderer.sharedMaterial.name == "button_removeAds"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/remove_Ads") as Texture;
                }
                else if (renderer.sharedMaterial.name == "button_start_game"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/Button_Large_Play") as Texture;
                }

                // On Android both social textures are kept in fields, and the social button starts
                // with the sign-in one. Main ENTER swaps it according to sign-in state. iOS and
                // desktop use another texture, and their Quit button gets none here because
                // ActivateUI hides it.
                if (devicePlatform == PLATFORM_ANDROID){
                   gplayControllerTex = Resources.Load("UI/UserInterface_Menu/pg") as Texture2D;
                   gplaySignInTex = Resources.Load("UI/UserInterface_Menu/g+") as Texture2D;
                    if (renderer.sharedMaterial.name == "button_social_gaming"){
                        renderer.sharedMaterial.mainTexture = gplaySignInTex;
                    } else if (renderer.sharedMaterial.name == "button_quit"){
                        renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/quit") as Texture;
                    }
                } else if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_DESKTOP){
                    if (renderer.sharedMaterial.name == "button_social_gaming"){
                        renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/gc") as Texture;
                    }
                }
            }
        }

        if (fullLoad){
            // The settings panel gets its frame and button textures, including the shared off
            // overlay.
            children = creditsScreenTransitionScript.GetComponentsInChildren(typeof(Renderer), true);
            foreach (Renderer child in children){
                renderer = child;
                if (renderer.sharedMaterial.name == "bg_main_dynamic"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/frame_01") as Texture;
                } else if (renderer.sharedMaterial.name == "button_back_01"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/back") as Texture;
                } else if (renderer.sharedMaterial.name == "button_clear_data"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/clear_data") as Texture;
                } else if (renderer.sharedMaterial.name == "button_enable_how_to_play"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/tutorial") as Texture;
                } else if (renderer.sharedMaterial.name == "button_enable_music"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/music") as Texture;
                } else if (renderer.sharedMaterial.name == "button_enable_sound"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/sound") as Texture;
                } else if (renderer.sharedMaterial.name == "button_disable_setting"){
                    renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/button_off") as Texture;
                }
            }
        }

        // Menu audio loads on every call.
        AudioManager.LoadMenuAssets();
    }

    /// <summary>
    /// Loads game's in-game assets into memory.
    /// </summary>
    void LoadInGameAssets()
    {
        // The three scythe icon textures are kept in fields for the special bonus code.
        scytheRedTex = Resources.Load("UI/UserInterface_InGame/scythe_red_icon") as Texture2D;
        scytheBlueTex = Resources.Load("UI/UserInterface_InGame/scythe_blue_icon") as Texture2D;
        scytheMagentaTex = Resources.Load("UI/UserInterface_InGame/scythe_magenta_icon") as Texture2D;

        Component[] children = null;
        Renderer renderer = null;
        children = playScreenTransform.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            // Jump and shoot are matched with Contains, so any material whose name includes those
            // words matches. All other materials need an exact name.
            if (renderer.sharedMaterial.name.Contains("button_action_jump")){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_InGame/Buttons/jump_button") as Texture;
            } else if (renderer.sharedMaterial.name.Contains("button_action_shoot")){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_InGame/Buttons/attack_button") as Texture;
            } else if (renderer.sharedMaterial.name == "button_pause"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/pause") as Texture;
            } else if (renderer.sharedMaterial.name == "button_resume"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/play") as Texture;
            } else if (renderer.sharedMaterial.name == "img_ingame_coin"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_InGame/Coin") as Texture;
            } else if (renderer.sharedMaterial.name == "img_ingame_bar_background"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_InGame/Bars/ui_EnergyBarBGR") as Texture;
            } else if (renderer.sharedMaterial.name == "img_ingame_bar_foreground"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_InGame/Bars/ui_EnergyBarFGR") as Texture;
            }
        }

        // The pause panel shares the menu and play button textures with the game-over panel.
        children = pauseScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (renderer.sharedMaterial.name == "button_menu"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/menu") as Texture;
            } else if (renderer.sharedMaterial.name == "button_resume"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/play") as Texture;
            }
        }

        // The game-over panel gets its menu, retry, save-me, frame and tutorial background
        // textures.
        children = gameoverScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (renderer.sharedMaterial.name == "button_menu"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/menu") as Texture;
            } else if (renderer.sharedMaterial.name == "button_retry"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/retry") as Texture;
            } else if (renderer.sharedMaterial.name == "button_saveMe"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/Button_Large_Empty") as Texture;
            } else if (renderer.sharedMaterial.name == "img_gameover_frame"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/UI_Frame") as Texture;
            } else if (renderer.sharedMaterial.name == "how_to_play_img_bg"){
                renderer.sharedMaterial.mainTexture = Resources.Load("UI/UserInterface_Menu/frame_01") as Texture;
            }
        }

        // Preloads related assets.
        AudioManager.LoadInGameAssets();
        // In-game audio and tutorial assets load along with the textures.
        howToManagerScript.LoadInGameAssets();
    }

    /// <summary>
    /// Unloads game's menu assets from memory.
    /// </summary>
    void UnloadMenuAssets()
    {
        Component[] children = null;
        Renderer renderer = null;
        // Clearing mainTexture on every menu renderer drops the last references, so the following
        // CleanUp can unload the textures. Objects whose name contains "Text_" keep theirs, so
        // text meshes still render.
        children = mainScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (!renderer.gameObject.name.Contains("Text_")){
                renderer.sharedMaterial.mainTexture = null;
            }
        }
        
        children = creditsScreenTransitionScript.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (!renderer.gameObject.name.Contains("Text_")){
                renderer.sharedMaterial.mainTexture = null;
            }
        }

        // Menu audio is unloaded as well.
        AudioManager.UnloadMenuAssets();
    }

    /// <summary>
    /// Unloads game's in-game assets from memory.
    /// </summary>
    void UnloadInGameAssets()
    {
        Component[] children = null;
        Renderer renderer = null;

        // The same clearing is applied to the HUD, pause and game-over panels before menu assets
        // are reloaded.
        children = playScreenTransform.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (!renderer.gameObject.name.Contains("Text_")){
                renderer.sharedMaterial.mainTexture = null;
            }
        }

        children = pauseScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (!renderer.gameObject.name.Contains("Text_")){
                renderer.sharedMaterial.mainTexture = null;
            }
        }

        children = gameoverScreenTransitionScript.transform.parent.GetComponentsInChildren(typeof(Renderer), true);
        foreach (Renderer child in children){
            renderer = child;
            if (!renderer.gameObject.name.Contains("Text_")){
                renderer.sharedMaterial.mainTexture = null;
            }
        }

        // Unloads related assets.
        AudioManager.UnloadInGameAssets();
        // In-game audio and tutorial assets are released together with the textures.
        howToManagerScript.UnloadInGameAssets();
    }

    /// <summary>
    /// Performs player saving task and continues current gameplay.
    /// </summary>
    void SavePlayerAndGoOn()
    {
        // Fades out the question, unfreezes and clears the save-me option, hides the panel and
        // starts the stage's resume coroutine. Game-over EXIT then resumes play, taking the
        // continue path because every caller sets isPlayerSaved first.
        textGameOverScript.Init(SimpleTextHandler.START_FADE_OUT);
        safeSavePause = false;
        saveMeForAction = NONE;
        saveMeUITransform.gameObject.SetActive(false);
        StartCoroutine(stageScript.ResumeStage());
        loopSubState = LoopHandler.EXIT_STATE;
        loopNewState =LoopHandler.PLAY_STATE;
    }

    /// <summary>
    /// Synchronizes player's data in cloud.
    /// </summary>
    void SyncCloudData()
    {
        if (devicePlatform == PLATFORM_ANDROID){

        } else if (devicePlatform == PLATFORM_IOS){

        }
    }

    /// <summary>
    /// Activates main screen's UI elements.
    /// </summary>
    void ActivateUI()
    {
        // First shows the current main state's objects, then hides those of loopPrevState. Callers
        // must set both states before calling. In Awake the state is SPLASH and the previous state
        // NONE.
        if(loopMainState == LoopHandler.SPLASH_STATE){
            bgBlackRenderer.gameObject.SetActive(true);
            splashScreenTransform.gameObject.SetActive(true);
        }
        else if(loopMainState == LoopHandler.MAIN_STATE){
            mainScreenTransitionScript.transform.parent.gameObject.SetActive(true);
            mainScreenTransitionScript.gameObject.SetActive(true);
            // Quit is never shown on iOS or desktop.
            if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_DESKTOP){
                buttonQuitRenderer.gameObject.SetActive(false);
            }
            // The remove-ads button is shown exactly when ads are still active.
            if (adsRemoved){
                buttonRemoveAdsRenderer.gameObject.SetActive(false);
            } else {
                buttonRemoveAdsRenderer.gameObject.SetActive(true);
            }
            
        }
        else if(loopMainState == LoopHandler.CREDITS_STATE){
            // Each off overlay mirrors its setting: visible when the flag is 0.
            creditsScreenTransitionScript.gameObject.SetActive(true);
            if (enableHowToPlay == 1){
                buttonHowToOffRenderer.gameObject.SetActive(false);
            } else {
                buttonHowToOffRenderer.gameObject.SetActive(true);
            }
            if (enableMusic == 1){
                buttonMusicOffRenderer.gameObject.SetActive(false);
            } else {
                buttonMusicOffRenderer.gameObject.SetActive(true);
            }
            if (enableSound == 1){
                buttonSoundOffRenderer.gameObject.SetActive(false);
            } else {
                buttonSoundOffRenderer.gameObject.SetActive(true);
            }
        }
        else if(loopMainState == LoopHandler.PLAY_STATE){
            // Play shows the energy bar, the Pause, jump and attack buttons, and the score,
            // distance, level and popup texts.
            energyBarBackgroundRenderer.gameObject.SetActive(true);
            energyBarForegroundRenderer.gameObject.SetActive(true);
            
            buttonPauseRenderer.gameObject.SetActive(true);
            buttonActionJumpRenderer.gameObject.SetActive(true);
            buttonActionAttackRenderer.gameObject.SetActive(true);
            
            textPlayScore.gameObject.SetActive(true);
            textPlayDist.gameObject.SetActive(true);
            textPlayerLevel.gameObject.SetActive(true);
            textLevelUp.gameObject.SetActive(true);
            textNewPow.gameObject.SetActive(true);
            textNewSpecialBonus.gameObject.SetActive(true);
        }
        else if(loopMainState == LoopHandler.PAUSE_STATE){
            pauseScreenTransitionScript.transform.parent.gameObject.SetActive(true);
        }
        else if(loopMainState == LoopHandler.GAMEOVER_STATE){
            gameoverScreenTransitionScript.transform.parent.gameObject.SetActive(true);
        }
        // Leaving the main menu hides only the menu transition object, not its parent. The pause
        // and game-over panels are hidden through their parents.
        if(loopPrevState == LoopHandler.SPLASH_STATE){
            splashScreenTransform.gameObject.SetActive(false);
        }
        else if(loopPrevState == LoopHandler.MAIN_STATE){
            mainScreenTransitionScript.gameObject.SetActive(false);
        }
        else if(loopPrevState == LoopHandler.CREDITS_STATE){
            creditsScreenTransitionScript.gameObject.SetActive(false);
        }
        else if(loopPrevState == LoopHandler.PLAY_STATE){
            // Leaving play also hides the scythe icon, which play ENTER's resume branch re-enables
            // when needed.
            energyBarBackgroundRenderer.gameObject.SetActive(false);
            energyBarForegroundRenderer.gameObject.SetActive(false);
            
            buttonPauseRenderer.gameObject.SetActive(false);
            buttonActionJumpRenderer.gameObject.SetActive(false);
            buttonActionAttackRenderer.gameObject.SetActive(false);
            iconScytheRenderer.gameObject.SetActive(false);
            
            textPlayScore.gameObject.SetActive(false);
            textPlayDist.gameObject.SetActive(false);
            textPlayerLevel.gameObject.SetActive(false);
            textLevelUp.gameObject.SetActive(false);
            textNewPow.gameObject.SetActive(false);
            textNewSpecialBonus.gameObject.SetActive(false);
        }
        else if(loopPrevState == LoopHandler.PAUSE_STATE){
            pauseScreenTransitionScript.transform.parent.gameObject.SetActive(false);
        }
        else if(loopPrevState == LoopHandler.GAMEOVER_STATE){
            gameoverScreenTransitionScript.transform.parent.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Initializes the user's data.
    /// </summary>
    void InitUserData()
    {
        // The first-launch flag is written once. ClearUserData carries it across a wipe.
        if (PlayerPrefs.GetInt("first_launch", 0) == 0){
            PlayerPrefs.SetInt("first_launch", 1);
        }

        // A missing key counts as on.
        enableHowToPlay = PlayerPrefs.GetInt("howToOn", 1);
        enableMusic = PlayerPrefs.GetInt("musicOn", 1);
        enableSound = PlayerPrefs.GetInt("soundOn", 1);
        int i = 0;
        bool testHowTo = true;
        howToTextsNeededList = new int[HOW_TO_COUNT];
        i = 0;
        // A stored 1 is treated as 0 (page still needed). Tutorials are switched off only when no
        // page is still needed: [2,2,2,2,2] turns them off, while [2,0,2,2,2] leaves the saved
        // setting.
        while (i < howToTextsNeededList.Length) {
            howToTextsNeededList[i] = PlayerPrefs.GetInt("howTo" + i + "-show", 0);
            if (howToTextsNeededList[i] == 1){
                howToTextsNeededList[i] = 0;
            }
            if (howToTextsNeededList[i] == 0){
                testHowTo = false;
            }
            i++;
        }
        if (testHowTo){
            enableHowToPlay = 0;
            PlayerPrefs.SetInt("howToOn", enableHowToPlay);
        }
        // Any non-zero value under the product key means ads were removed.
        if (PlayerPrefs.GetInt(PURCHASE_REMOVE_ADS, 0) == 0){
            adsRemoved = false;
        } else{
            adsRemoved = true;
        }
        maxDistTraveled = PlayerPrefs.GetInt("maxDistTraveled", 0);
        i = 0;
        // Loads every mission flag, defaulting to 0 (not done).
        while (i < missionsGlobalStatus.Length) {
            missionsGlobalStatus[i] = PlayerPrefs.GetInt("missionsGlobalStatus-"+i, 0);
            i++;
        }
        sharedOnGooglePlus = PlayerPrefs.GetInt("sharedOnGooglePlus", 0);
        // Writes the first-launch and tutorial values to disk now.
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Clears the user's data.
    /// </summary>
    void ClearUserData()
    {
        // The first-launch value and the ad purchase are read before DeleteAll wipes every key and
        // are written back, so a wipe never re-enables ads.
        int firstLaunch = PlayerPrefs.GetInt("first_launch", 1);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("first_launch", firstLaunch);
        if (adsRemoved){
            PlayerPrefs.SetInt(PURCHASE_REMOVE_ADS, 1);
        } else{
            PlayerPrefs.SetInt(PURCHASE_REMOVE_ADS, 0);
        }
        // Reloading after the wipe gives the defaults: tutorial, music and sound on, and all
        // missions unset.
        InitUserData();
        SocialGaming.ClearSocialGamingData();
        if (devicePlatform == PLATFORM_ANDROID){
            EtceteraAndroid.resetAskForReview();
        } else if (devicePlatform == PLATFORM_IOS){
        }
        // Overlays are hidden only for enabled settings. After a wipe all three are enabled.
        if (enableHowToPlay == 1){
           buttonHowToOffRenderer.gameObject.SetActive(false);
        }
        if (enableMusic == 1){
           buttonMusicOffRenderer.gameObject.SetActive(false);
        }
        if (enableSound == 1){
           buttonSoundOffRenderer.gameObject.SetActive(false);
        }
        // Restarts the menu music and plays the clear sound if enabled.
        if (enableMusic == 1){
            AudioManager.PlayMusic(AudioManager.MENU_MUSIC);
        }
        if (enableSound == 1){
            AudioManager.PlaySoundFX(AudioManager.UI_CLEAR_DATA);
        }
    }

    /// <summary>
    /// Adjusts user interface components to current demands.
    /// </summary>
    void AdjustUIToCurrentScreen()
    {
        // relationAR is the raw, unsnapped ratio over 1.5. 1920×1080 gives 1.778/1.5 ≈ 1.185, and
        // 480×320 gives 1. Horizontal positions and sizes are multiplied by it.
        float screenAR = xWidth/yHeight;
        float relationAR = screenAR/SCREEN_AR_3_2;
        // Every ratio bucket maps baseAR to 1.0, so relationAR keeps the value computed above.
        float baseAR = 1.0f;
        if (deviceScreenAR == SCREEN_AR_3_2){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_4_3){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_16_10){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_5_3){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_5_3_B){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_16_9){
            baseAR = 1.0f;
        } else if (deviceScreenAR == SCREEN_AR_9_5){
            baseAR = 1.0f;
        }
        relationAR *= baseAR;

        // Adds a fixed amount to each panel's current scale per bucket: 0.125 for 4:3 (0.05 for
        // the settings panel), 3:2 and 5:3, and 0.12 for 16:10 and 16:9. 5:3_B and 9:5 get no
        // addition. The amounts are added to the current scale, so a second call would add them
        // again.
        if (deviceScreenAR == SCREEN_AR_4_3){
            mainScreenTransitionScript.transform.parent.localScale = mainScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            creditsScreenTransitionScript.transform.localScale = creditsScreenTransitionScript.transform.localScale 
                                                                + new Vector3(0.05f, 0.05f, 0.05f);
            pauseScreenTransitionScript.transform.parent.localScale = pauseScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            gameoverScreenTransitionScript.transform.parent.localScale = gameoverScreenTransitionScript.transform.parent.localScale 
                                                                        + new Vector3(0.125f, 0.125f, 0.125f);
            playScreenTransform.localScale = playScreenTransform.localScale 
                                                + new Vector3(0.125f, 0.125f, 0.125f);

        } else if (deviceScreenAR == SCREEN_AR_3_2){
            mainScreenTransitionScript.transform.parent.localScale = mainScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            creditsScreenTransitionScript.transform.localScale = creditsScreenTransitionScript.transform.localScale 
                                                                + new Vector3(0.125f, 0.125f, 0.125f);
            pauseScreenTransitionScript.transform.parent.localScale = pauseScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            gameoverScreenTransitionScript.transform.parent.localScale = gameoverScreenTransitionScript.transform.parent.localScale 
                                                                        + new Vector3(0.125f, 0.125f, 0.125f);
            playScreenTransform.localScale = playScreenTransform.localScale 
                                                + new Vector3(0.125f, 0.125f, 0.125f);

        } else if (deviceScreenAR == SCREEN_AR_5_3){
            mainScreenTransitionScript.transform.parent.localScale = mainScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            creditsScreenTransitionScript.transform.localScale = creditsScreenTransitionScript.transform.localScale 
                                                                + new Vector3(0.125f, 0.125f, 0.125f);
            pauseScreenTransitionScript.transform.parent.localScale = pauseScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.125f, 0.125f, 0.125f);
            gameoverScreenTransitionScript.transform.parent.localScale = gameoverScreenTransitionScript.transform.parent.localScale 
                                                                        + new Vector3(0.125f, 0.125f, 0.125f);
            playScreenTransform.localScale = playScreenTransform.localScale 
                                                + new Vector3(0.125f, 0.125f, 0.125f);

        } else if (deviceScreenAR == SCREEN_AR_16_10){
            mainScreenTransitionScript.transform.parent.localScale = mainScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.12f, 0.12f, 0.12f);
            creditsScreenTransitionScript.transform.localScale = creditsScreenTransitionScript.transform.localScale 
                                                                + new Vector3(0.12f, 0.12f, 0.12f);
            pauseScreenTransitionScript.transform.parent.localScale = pauseScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.12f, 0.12f, 0.12f);
            gameoverScreenTransitionScript.transform.parent.localScale = gameoverScreenTransitionScript.transform.parent.localScale 
                                                                        + new Vector3(0.12f, 0.12f, 0.12f);
            playScreenTransform.localScale = playScreenTransform.localScale 
                                                + new Vector3(0.12f, 0.12f, 0.12f);

        } else if (deviceScreenAR == SCREEN_AR_16_9){
            mainScreenTransitionScript.transform.parent.localScale = mainScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.12f, 0.12f, 0.12f);
            creditsScreenTransitionScript.transform.localScale = creditsScreenTransitionScript.transform.localScale 
                                                                + new Vector3(0.12f, 0.12f, 0.12f);
            pauseScreenTransitionScript.transform.parent.localScale = pauseScreenTransitionScript.transform.parent.localScale 
                                                                    + new Vector3(0.12f, 0.12f, 0.12f);
            gameoverScreenTransitionScript.transform.parent.localScale = gameoverScreenTransitionScript.transform.parent.localScale 
                                                                        + new Vector3(0.12f, 0.12f, 0.12f);
            playScreenTransform.localScale = playScreenTransform.localScale 
                                                + new Vector3(0.12f, 0.12f, 0.12f);
        }

        // The title scales with relationAR: at 1.185 it becomes about 29.6 × 14.8 × 14.8. The main
        // menu later pulses around this size.
        eGameTitleRenderer.transform.localScale = new Vector3(25*relationAR, 12.50f*relationAR, 12.50f*relationAR);
        // Outside 4:3 the backgrounds stretch only when the screen is wider than 3:2, otherwise
        // they stay 50 × 25. 4:3 uses fixed uniform sizes of 30.6 and 38.
        if (deviceScreenAR != SCREEN_AR_4_3){
            if ((50f*relationAR) > 50f){
                bgStaticRenderer.transform.localScale = new Vector3((50f*relationAR), (25*relationAR), (25*relationAR));
                bgDyn01Renderer.transform.localScale = new Vector3((50f*relationAR), (25*relationAR), (25*relationAR));
            }
            else{
                bgStaticRenderer.transform.localScale = new Vector3(50f, 25f, (25));
                bgDyn01Renderer.transform.localScale = new Vector3(50f, 25f, (25));
            }
        } else{
            bgStaticRenderer.transform.localScale = new Vector3(30.6f, 30.6f, 30.6f);
            bgDyn01Renderer.transform.localScale = new Vector3(38f, 38f, 38f);
        }
        // Android lays out five menu buttons 0.13·relationAR apart. At 1.185 their x positions are
        // −0.308, −0.154, 0, 0.154 and 0.308.
        if (devicePlatform == PLATFORM_ANDROID){
            buttonCreditsRenderer.transform.localPosition = new Vector3(-0.13f*relationAR, -0.23f, 0);
            buttonMoreGamesRenderer.transform.localPosition = new Vector3(0.13f*relationAR, -0.23f, 0);
            buttonRemoveAdsRenderer.transform.localPosition = new Vector3(0*relationAR, -0.23f, 0);
            buttonSocialGamingRenderer.transform.localPosition = new Vector3(0.26f*relationAR, -0.23f, 0);
            buttonQuitRenderer.transform.localPosition = new Vector3(-0.26f*relationAR, -0.23f, 0);
        } else if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_DESKTOP){
            // iOS and desktop hide Quit. With ads present, four buttons sit at ±0.065 and ±0.195.
            // Without ads, three remain, and remove-ads is parked at the centre behind More Games
            // while hidden. RemoveAds reapplies this layout after a purchase.
            if (!adsRemoved){
                buttonCreditsRenderer.transform.localPosition = new Vector3(-0.195f*relationAR, -0.23f, 0);
                buttonMoreGamesRenderer.transform.localPosition = new Vector3(0.065f*relationAR, -0.23f, 0);
                buttonRemoveAdsRenderer.transform.localPosition = new Vector3(-0.065f*relationAR, -0.23f, 0);
                buttonSocialGamingRenderer.transform.localPosition = new Vector3(0.195f*relationAR, -0.23f, 0);
            } else{
                buttonCreditsRenderer.transform.localPosition = new Vector3(-0.13f*relationAR, -0.23f, 0);
                buttonMoreGamesRenderer.transform.localPosition = new Vector3(0*relationAR, -0.23f, 0);
                buttonRemoveAdsRenderer.transform.localPosition = new Vector3(0*relationAR, -0.23f, 0);
                buttonSocialGamingRenderer.transform.localPosition = new Vector3(0.13f*relationAR, -0.23f, 0);
            }
        }
        // Settings buttons and HUD elements keep fixed y positions, and their x is scaled so they
        // spread out on wider screens.
        buttonClearDataRenderer.transform.localPosition = new Vector3(0*relationAR, -0.02f, 0);
        buttonHowToOnRenderer.transform.localPosition = new Vector3(0.12f*relationAR, -0.14f, 0);
        buttonMusicOnRenderer.transform.localPosition = new Vector3(-0.12f*relationAR, -0.14f, 0);
        buttonSoundOnRenderer.transform.localPosition = new Vector3(0*relationAR, -0.14f, 0);
        textSpecialThanks.transform.localScale = new Vector3(1*relationAR, 1*relationAR, 1*relationAR);
        buttonPauseRenderer.transform.localPosition = new Vector3(-0.4f*relationAR, 0.26f, 0);
        buttonActionJumpRenderer.transform.localPosition = new Vector3(0.36f*relationAR, -0.23f, 0);
        buttonActionAttackRenderer.transform.localPosition = new Vector3(-0.36f*relationAR, -0.23f, 0);
        textPlayScore.transform.localPosition = new Vector3(0.42f*relationAR, 0.26f, 0);
        textPlayDist.transform.localPosition = new Vector3(0.42f*relationAR, 0.22f, 0);
        // The title's base scale is captured after sizing, so the menu pulse adds to the adjusted
        // size.
        defaultTitleScale = eGameTitleRenderer.transform.localScale;
        // At 3:2 and 4:3 the balloon button limit scales by relationAR, otherwise by half of it.
        // At 16:9 with relationAR 1.185 it becomes about 0.59.
        if (deviceScreenAR == SCREEN_AR_3_2 || deviceScreenAR == SCREEN_AR_4_3){
            BALLOON_BTN_MAX_SCALE *= relationAR;
        } else{
            BALLOON_BTN_MAX_SCALE *= relationAR*0.5f;
        }
        // MeshFilter.mesh gives this filter its own mesh instance, so moving every vertex 0.0118
        // units left changes only these two bars.
        Mesh energyBarForegroundMesh = energyBarForegroundMeshFilter.mesh;
        Vector3[] vertices = energyBarForegroundMesh.vertices;
        int i = 0;
        while (i < vertices.Length) {
            vertices[i].x = vertices[i].x - 0.0118f;
            i++;
        }
        energyBarForegroundMesh.vertices = vertices;
        // The countdown bar mesh gets the same shift.
        Mesh saveTimeBarMesh = saveTimeBarMeshFilter.mesh;
        vertices = saveTimeBarMesh.vertices;
        i = 0;
        while (i < vertices.Length) {
            vertices[i].x = vertices[i].x - 0.0118f;
            i++;
        }
        saveTimeBarMesh.vertices = vertices;
    }

    /// <summary>
    /// Shows a banner Ad after a defined secs. value.
    /// </summary>
    IEnumerator ShowBannerAd(bool show, float waitTime)
    {
        // With a delay, the main state is remembered, and the banner change is skipped if the
        // state differs after the wait. A 15 s hide scheduled on entering play is dropped if the
        // player pauses at 10 s.
        if (waitTime > 0){
            int currentMainState = loopMainState;
            yield return new WaitForSeconds(waitTime);
            if (currentMainState != loopMainState){
                yield break;
            }
        }
        // show = false hides the Android banner, and only if it was created. Calls with show =
        // false come from play ENTER, and calls with show = true from leaving play.
        if (!show){
            if (devicePlatform == PLATFORM_ANDROID  && isBannerCreated){
                AdMobAndroid.hideBanner( true );
            } else if (devicePlatform == PLATFORM_IOS && isBannerCreated){

            }
        } else{
            // Showing needs a connection. The first Android call creates a bottom-centre banner,
            // phone or tablet size by isTablet, and later calls unhide it. The flag is set before
            // creation, so creation is requested only once.
            if (Application.internetReachability != NetworkReachability.NotReachable){
                if (devicePlatform == PLATFORM_ANDROID){
                    if (!isBannerCreated){
                        isBannerCreated = true;
                        if (!isTablet){
                            AdMobAndroid.createBanner(ADMOB_BANNER_ID_ANDROID, AdMobAndroidAd.phone_320x50,
                                                        AdMobAdPlacement.BottomCenter);
                        } else{
                            AdMobAndroid.createBanner(ADMOB_BANNER_ID_ANDROID, AdMobAndroidAd.tablet_728x90,
                                                        AdMobAdPlacement.BottomCenter);
                        }
                    } else{
                        if (isBannerCreated){
                            AdMobAndroid.hideBanner( false );
                        }
                    }
                } else if (devicePlatform == PLATFORM_IOS){
                    // On iOS the coroutine ends when no banner exists.
                    if (!isBannerCreated){
                        yield break;
                    }
                    if (isBannerCreated){

                    }
                }
            }
        }
    }

    /// <summary>
    /// Precaches an Interstitial Ad for instant playback.
    /// </summary>
    void PreCacheInterstitialAd()
    {
        // Does nothing offline. Otherwise it requests an AdMob interstitial and caches a
        // Chartboost one, but only for whichever is not ready yet.
        if (Application.internetReachability == NetworkReachability.NotReachable){
            return;
        }
        if (!AdMobAndroid.isInterstitalReady()){
            AdMobAndroid.requestInterstital( ADMOB_INTERSTITIAL_ID_ANDROID );
        }
        if (!ChartboostAndroid.hasCachedInterstitial("Default")) {
            ChartboostAndroid.cacheInterstitial("Default");
        }
    }

    /// <summary>
    /// Shows an Interstitial Ad.
    /// </summary>
    void ShowAnInterstitialAd()
    {
        // Does nothing offline, or before INTERSTITIAL_TTL of clamped frame time has passed since
        // the last ad shown.
        if (Application.internetReachability == NetworkReachability.NotReachable){
            return;
        }
        if (interstitialTimer >= INTERSTITIAL_TTL){
            bool requested = false;
            // A roll from 1 to 100 splits evenly: 1–50 tries AdMob first, 51–100 tries Chartboost
            // first, and each falls back to the other network.
            int chance = UnityEngine.Random.Range(1, 101);
            if (chance <= 50){
                if (AdMobAndroid.isInterstitalReady()){
                    AdMobAndroid.displayInterstital();
                    requested = true;
                } else if (ChartboostAndroid.hasCachedInterstitial("Default")) {
                    ChartboostAndroid.showInterstitial("Default");
                    requested = true;
                }
            } else{
                if (ChartboostAndroid.hasCachedInterstitial("Default")) {
                    ChartboostAndroid.showInterstitial("Default");
                    requested = true;
                } else if (AdMobAndroid.isInterstitalReady()){
                    AdMobAndroid.displayInterstital();
                    requested = true;
                }
            }
            // The timer restarts only when an ad was shown. If neither network was ready, the next
            // call can try again at once.
            if (requested){
                interstitialTimer = 0;
            }
        }
    }

    /// <summary>
    /// Tests if the purchase would be valid.
    /// </summary>
    void AntiPiracyCheck()
    {
    }

    /// <summary>
    /// Unlocks a specified IAP item.
    /// </summary>
    /// <param name='productId'>
    /// Product identifier.
    /// </param>
    void CompletePurchase ( string productId )
    {
        // Only the remove-ads product is recognized, and any other ID does nothing.
        if (productId == PURCHASE_REMOVE_ADS){
            RemoveAds();
        }
    }

    /// <summary>
    /// Validates the Ads IAP.
    /// </summary>
    void RemoveAds()
    {
        // Android and desktop record the purchase at once. Android also destroys the banner and
        // clears isBannerCreated. The iOS branch does not change adsRemoved.
        if (devicePlatform == PLATFORM_ANDROID){
            adsRemoved = true;
            PlayerPrefs.SetInt(PURCHASE_REMOVE_ADS, 1);
            PlayerPrefs.Save();
            if (isBannerCreated){
                isBannerCreated = false;
                AdMobAndroid.destroyBanner();
            }
        } else if (devicePlatform == PLATFORM_IOS){
        } else if (devicePlatform == PLATFORM_DESKTOP){
            adsRemoved = true;
            PlayerPrefs.SetInt(PURCHASE_REMOVE_ADS, 1);
            PlayerPrefs.Save();
        }
        // Once ads are removed the button hides, and iOS and desktop re-center the remaining three
        // menu buttons with the same math as AdjustUIToCurrentScreen.
        if (adsRemoved){
            buttonRemoveAdsRenderer.gameObject.SetActive(false);
            if (devicePlatform == PLATFORM_IOS || devicePlatform == PLATFORM_DESKTOP){
                float screenAR = xWidth/yHeight;
                float relationAR = screenAR/SCREEN_AR_3_2;

                buttonCreditsRenderer.transform.localPosition = new Vector3(-0.13f*relationAR, -0.23f, 0);
                buttonMoreGamesRenderer.transform.localPosition = new Vector3(0*relationAR, -0.23f, 0);
                buttonRemoveAdsRenderer.transform.localPosition = new Vector3(0*relationAR, -0.23f, 0);
                buttonSocialGamingRenderer.transform.localPosition = new Vector3(0.13f*relationAR, -0.23f, 0);
            }
        }
    }
    
    /// <summary>
    /// Initializes an asynchronous IAP process during game's runtime.
    /// </summary>
    /// <param name='requestId'>
    /// Request identifier.
    /// </param>
    public virtual void StartPurchase (int requestId)
    {
        // Only REMOVE_ADS_REQUEST is handled. On Android the store is contacted only after
        // BillingSupportedEvent; otherwise an alert explains that billing is unavailable. The
        // result arrives in PurchaseSucceededEvent or PurchaseFailedEvent.
        if (requestId == REMOVE_ADS_REQUEST){
            if (devicePlatform == PLATFORM_ANDROID){
                if (isInAppBillingSupported){
                    GoogleIAB.purchaseProduct( PURCHASE_REMOVE_ADS );
                } else{
                    EtceteraAndroid.showAlert( "Service Unavailable", "In App Billing is not available on this Android device. Update your device or the Google Play App.", "Ok" );
                }
            } else if (devicePlatform == PLATFORM_IOS){
            }
        }
    }

    /// <summary>
    /// Executes the restore transactions action.
    /// </summary>
    void RestoreTransactions()
    {
        if (devicePlatform == PLATFORM_ANDROID){

        } else if (devicePlatform == PLATFORM_IOS){
        }
    }

      /// <summary>
    /// Interprets the button pressed event's response.
    /// </summary>
    void AlertButtonClickedEvent ( string positiveButton )
    {
        // The Android alert returns the label of the pressed button, matched here against the
        // exact labels passed to showAlert: "Quit" exits, "Clear" wipes data and "Remove!" starts
        // the purchase. "Retry" runs AntiPiracyCheck and zeroes timer1. Cancel, No and Ok fall
        // through with no action.
        if (positiveButton == "Quit"){
            Application.Quit();
        } else if (positiveButton == "Retry"){
            AntiPiracyCheck();
            timer1 = 0;
        } else if (positiveButton == "Clear"){
            ClearUserData();
        } else if (positiveButton == "Remove!"){
            StartPurchase(REMOVE_ADS_REQUEST);
        }
    }
    
    /// <summary>
    /// Callbacks received whenever the IAB Service is connected and supported.
    /// </summary>
    void BillingSupportedEvent()
    {
        // Enables purchases and queries the store for the remove-ads product, so an earlier
        // purchase can be restored.
        isInAppBillingSupported = true;
        var ads = new string[]{PURCHASE_REMOVE_ADS};
        GoogleIAB.queryInventory( ads );
    }

    /// <summary>
    /// Gets the purchase product list during the query inventory succeeded event.
    /// </summary>
    void QueryInventorySucceededEvent(List<GooglePurchase> productList, List<GoogleSkuInfo> skuList)
    {
        // A remove-ads purchase the store reports as completed is applied, unless ads are already
        // removed.
        foreach (GooglePurchase p in productList){
            if ((p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) && (p.productId == PURCHASE_REMOVE_ADS) && !adsRemoved){
                    CompletePurchase ( p.productId );
            }
        }
    }

    /// <summary>
    /// Performs a validation process when purchase event is done.
    /// </summary>
    void PurchaseSucceededEvent(GooglePurchase transaction)
    {
        // Applies the purchased product, then confirms with an alert.
        CompletePurchase ( transaction.productId );
        EtceteraAndroid.showAlert( "Purchase Done", "Your recent purchased item has been received!", "Ok" );
    }

    /// <summary>
    /// Performs a purchase failed event's response.
    /// </summary>
    void PurchaseFailedEvent( string error, int response)
    {
        // Shows a generic failure alert. The error text and response code are not used.
        EtceteraAndroid.showAlert( "Purchase Failed", "Your recent purchase has failed! Please try later.", "Ok" );
    }

    /// <summary>
    /// Processes a consume purchase event's response.
    /// </summary>
    public virtual void ConsumePurchaseSucceededEvent(GooglePurchase transaction)
    {
    }

    /// <summary>
    /// Consume operation failed.
    /// </summary>
    public virtual void ConsumePurchaseFailedEvent(string error)
    {
    }

    /// <summary>
    /// Processes a Chartboost's cache interstitial event's response.
    /// </summary>
    void DidCacheInterstitialEvent( string location )
    {
        
    }

    /// <summary>
    /// Processes a Chartboost's fail to cache interstitial event's response.
    /// </summary>
    void DidFailToCacheInterstitialEvent( string location, string error )
    {
        
    }

    /// <summary>
    /// Processes a Chartboost's cache more games event's response.
    /// </summary>
    void DidCacheMoreAppsEvent( string location )
    {
        // Acts only when the player asked for More Games. It clears the request, shows the panel
        // if the menu is still on screen, and caches the next one.
        if (!requestMoreApps){
            return;
        }
        requestMoreApps = false;
        if(loopMainState == MAIN_STATE){
            ChartboostAndroid.showMoreApps( location );
        }
        ChartboostAndroid.cacheMoreApps( location );
    }

    /// <summary>
    /// Processes a Chartboost's fail to cache more games event's response.
    /// </summary>
    void DidFailToCacheMoreAppsEvent( string location, string error )
    {
        // If the player asked and is still on the menu, a failed cache opens the store's publisher
        // search instead. The request is cleared either way.
        if (requestMoreApps){
            if (loopMainState == MAIN_STATE){
                AndroidStoreFacade.OpenAndroidStore("market://search?q=pub:\"Example Studio\"");
            }
        }
        // Clearing the request here means a later background cache event shows nothing.
        requestMoreApps = false;
    }

    /// <summary>
    /// Processes a Chartboost's fonish watching rewarded video ad event's response.
    /// </summary>
    void DidFinishRewardedVideoEvent ( string location, string reason )
    {
        // The continue happens only if the completion callback already set isPlayerSaved, and
        // isVideoWatched stops a second finish from continuing again. A video closed early sends
        // only this event, so the countdown just resumes.
        if (loopMainState == GAMEOVER_STATE){
            if (saveMeForAction == WATCH_VIDEO && isPlayerSaved && !isVideoWatched){
                SavePlayerAndGoOn();
                isVideoWatched = true;
            } else{
            	// Unfreezes the countdown so the offer can still expire.
            	safeSavePause = false;
            }
        }
    }

    /// <summary>
    /// Processes a Chartboost's complete watching Rewarded Video Ad event's response.
    /// </summary>
    void DidCompleteRewardedVideoEvent ( int rewardAmount )
    {
        // Records the earned continue. DidFinishRewardedVideoEvent performs it.
        if (loopMainState == GAMEOVER_STATE && saveMeForAction == WATCH_VIDEO && !isVideoWatched){
           isPlayerSaved = true;
        }
    }

    /// <summary>
    /// Processes a Chartboost's fail to load Rewarded Video Ad event's response.
    /// </summary>
    void DidFailToLoadRewardedVideoEvent ( string location, string error )
    {
        // Reacts only to a save-me request: it clears the request, unfreezes the countdown and
        // tells the player to try later.
        if (requestVideo){
            requestVideo = false;
            safeSavePause = false;
            EtceteraAndroid.showAlert( "Video Unavailable", "Please try again in a few minutes.", "Ok" );
        }
    }

    /// <summary>
    /// Processes a AdMob interstitial received Ad event's response.
    /// </summary>
    void InterstitialReceivedAdEvent()
    {
        
    }
    
    /// <summary>
    /// Processes a AdMob interstitial fails to receive Ad event's response.
    /// </summary>
    void InterstitialFailedToReceiveAdEvent( string error )
    {
        
    }

    /// <summary>
    /// Processes a Google+ finished sharing event's response.
    /// </summary>
    public virtual void FinishedSharingEvent( string errorOrNull )
    {
        // A null or empty argument means the share succeeded. The share count is persisted, and a
        // pending share continue is granted.
        if (string.IsNullOrEmpty(errorOrNull)){
            sharedOnGooglePlus++;
            PlayerPrefs.SetInt("sharedOnGooglePlus", sharedOnGooglePlus);
            if(saveMeForAction == SHARE_ON_GOOGLE_PLUS){
                isPlayerSaved = true;
                SavePlayerAndGoOn();
            }
        } else {
            // A failed or cancelled share unfreezes the countdown.
            safeSavePause = false;
        }
    }
}
