// The plainest scene the game's scripts need, built in code as the engine would load it: the
// camera rig with the user interface, the loop, audio, stage, pools and every prefab the
// scripts reference. Art is blank: each renderer only carries a material with the name the
// scripts look up.
using System.Collections.Generic;
using UnityEngine;

public class Scene
{
    /// <summary>
    /// Layer numbers come from StageHandler's constants, so everything built here shares the
    /// scripts' layers. Controller, for instance, turns PLATFORM and FLOAT into bit masks.
    /// </summary>
    static readonly int PLAYER = StageHandler.PLAYER, RAGDOLL = StageHandler.RAGDOLL, PLATFORM = StageHandler.PLATFORM,
        GENERATOR = StageHandler.GENERATOR, ZOMBIE = StageHandler.ENEMY_ZOMBIE, PUMPKIN = StageHandler.ENEMY_PUMPKIN,
        OBSTACLE = StageHandler.OBSTACLE, COIN = StageHandler.BONUS_COIN, FLOAT = StageHandler.PLATFORM_FLOAT,
        SCYTHE = StageHandler.PLAYER_SCYTHE, SEEKER = StageHandler.SEEKER, QCUBE = StageHandler.BONUS_QCUBE,
        MAGNET = StageHandler.MAGNET_FIELD, CROW = StageHandler.CROW;

    /// <summary>
    /// Loop, Music, Buttons, Pictures and Texts are what callers get from Build. The prefabs and
    /// footstep fields are only used while building.
    /// </summary>
    public LoopHandler Loop;
    public AudioSource Music;
    /// <summary>
    /// Every renderer made by Button is added in build order, so names can repeat: there are two
    /// "resume" and two "menu" buttons.
    /// </summary>
    public readonly List<Renderer> Buttons = new List<Renderer>();
    /// <summary>Pictures the session reports when they show: the splash logo, the settings' off marks, the special scythe's icon (and the player's hat, which the session adds).</summary>
    public readonly List<Renderer> Pictures = new List<Renderer>();
    /// <summary>
    /// Only texts built with printed left true are listed here. The in-game score, distance and
    /// level texts pass false.
    /// </summary>
    public readonly List<TextMesh> Texts = new List<TextMesh>();
    /// <summary>
    /// This is the parent of every prefab, so it must be set before any prefab builder runs;
    /// BuildAll sets it first.
    /// </summary>
    Transform prefabs;
    /// <summary>
    /// This is one mono clip of 22050 samples at 44100 Hz, half a second long. It is shared by the
    /// player's footstep source and both footstep fields.
    /// </summary>
    AudioClip footstep;

    /// <summary>
    /// Construction and building happen in one call, so callers never receive a half-built Scene.
    /// </summary>
    public static Scene Build()
    {
        var scene = new Scene();
        scene.BuildAll();
        return scene;
    }

    void BuildAll()
    {
        // This is set first because BuildPlayer, BuildPiece and the other prefab builders all
        // parent their objects under it.
        prefabs = EngineHost.PrefabHolder.transform;
        footstep = AudioClip.Create("footsteps", 22050, 1, 44100, false);

        // The rig stands at (0, 7.5, 16), turned 180 degrees about y, so its local (x, y, z) maps
        // to world (-x, y, -z) around that point. The camera sits at the rig's origin.
        var rig = Obj("CameraRig", null, new Vector3(0, 7.5f, 16), Vector3.one);
        rig.transform.eulerAngles = new Vector3(0, 180, 0);
        var cam = Obj("Main Camera", rig.transform, Vector3.zero, Vector3.one);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        // Audio.
        var audio = Obj("Audio", null, Vector3.zero, Vector3.one).AddComponent<AudioManager>();
        // The music source loops and the sounds source does not. Neither plays on awake, and
        // neither gets a clip here.
        audio.ASMusic = Source(Obj("Music", audio.transform, Vector3.zero, Vector3.one), true, false, null);
        audio.ASSounds = Source(Obj("Sounds", audio.transform, Vector3.zero, Vector3.one), false, false, null);
        Music = audio.ASMusic;

        // The background follows the camera rig.
        var bg01 = Quad("Bg01", rig.transform, new Vector3(0, 0, 26), new Vector3(60, 30, 1), "bg_far");
        // Local depths 26, 32 and 48 lie along the rig's forward axis, so these quads sit ever
        // farther ahead of the camera and move with the rig.
        var bg02 = Quad("Bg02", rig.transform, new Vector3(0, 0, 32), new Vector3(60, 30, 1), "bg_fog");
        var bgPlane = Quad("BgPlane", rig.transform, new Vector3(0, -12, 48), new Vector3(90, 30, 1), "bg_plane");
        // The wave effect needs a mesh filter, which a bare quad lacks, so QuadMesh adds one.
        var wave = bg02.gameObject.AddComponent<SinusCurveModifier>();
        wave.meshFilter = QuadMesh(bg02.gameObject);
        wave.scale = 0.2f;
        var dayLight = Obj("DayLight", null, Vector3.zero, Vector3.one);
        var sunsetLight = Obj("SunsetLight", null, Vector3.zero, Vector3.one);
        // The three background quads and both light objects start inactive; StageHandler receives
        // references to them just below.
        foreach (var go in new[] { bg01.gameObject, bg02.gameObject, bgPlane.gameObject, dayLight, sunsetLight })
            go.SetActive(false);

        // The generator point runs ahead of the camera, at the platforms' depth.
        var genPoint = Obj("GenPoint", rig.transform, new Vector3(16, -7.5f, 7.5f), Vector3.one, GENERATOR).AddComponent<GenPointHandler>();
        // Through the rig's turn, local (16, -7.5, 7.5) becomes world (-16, -7.5, -7.5) + (0, 7.5,
        // 16) = (-16, 0, 8.5). That is the same depth, 8.5, at which the player and the pieces are
        // built. The trigger box is 1 by 4 by 6.
        Box(genPoint.gameObject, true, new Vector3(1, 4, 6));

        // The UI sits one unit in front of the camera, so UI sizes such as a 0.1 button width are
        // measured in that small space.
        var ui = Obj("UI", cam.transform, new Vector3(0, 0, 1), Vector3.one).transform;
        // Loop and its stageScript must exist before BuildUi, which writes its renderers, texts
        // and transitions into Loop.
        Loop = Obj("Loop", null, Vector3.zero, Vector3.one).AddComponent<LoopHandler>();
        var stage = Obj("Stage", null, Vector3.zero, Vector3.one).AddComponent<StageHandler>();
        Loop.stageScript = stage;
        // BuildUi must run before BuildScore, because BuildScore reads Loop.playScreenTransform,
        // which BuildUi sets.
        BuildUi(ui, stage);

        stage.dayLight = dayLight.transform;
        stage.sunsetLight = sunsetLight.transform;
        stage.bg01Transform = bg01.transform;
        stage.bg02Renderer = bg02;
        stage.bgPlaneTransform = bgPlane.transform;
        stage.genPointScript = genPoint;
        stage.levelConfigScript = Obj("Levels", null, Vector3.zero, Vector3.one).AddComponent<LevelsConfigurator>();
        stage.scoreScript = BuildScore(ui);
        stage.enemyPoolScript = BuildEnemyPool();
        stage.fxPlayerSmokePrefab = Fx("FxSmoke");
        stage.playerPrefab = BuildPlayer();
        stage.startScenePrefab = BuildStartScene();
        stage.recordLinePrefab = BuildRecordLine();
        // One question cube prefab is shared by all four piece prefabs.
        var qCube = BuildQCube();
        // The widths 30, 15, 10 and 5 decide, inside BuildPiece, how many coins each piece gets,
        // which hazards it carries and whether it has a floating platform.
        stage.block30Prefab = BuildPiece("Block30", 30, qCube);
        stage.block15Prefab = BuildPiece("Block15", 15, qCube);
        stage.platformFull10Prefab = BuildPiece("PlatformFull10", 10, qCube);
        stage.platformFull5Prefab = BuildPiece("PlatformFull5", 5, qCube);
    }

    // ---------------------------------------------------------------- user interface

    void BuildUi(Transform ui, StageHandler stage)
    {
        var loop = Loop;
        // Quad gives each renderer its own new Material, so setting the colour on sharedMaterial
        // darkens only this overlay. Alpha 1 makes it opaque.
        loop.bgBlackRenderer = Quad("Black", ui, new Vector3(0, 0, -0.02f), new Vector3(2, 1.4f, 1), "bg_black");
        loop.bgBlackRenderer.sharedMaterial.color = new Color(0, 0, 0, 1);
        loop.textLoading = Text("Text_Loading", ui, new Vector3(0, -0.2f, -0.03f), "Loading...", false);

        // Splash: the logo, and the sign-in frame the scripts raycast (never opened).
        loop.splashScreenTransform = Obj("SplashScreen", ui, Vector3.zero, Vector3.one).transform;
        // The logo starts with alpha 0, fully transparent, and is listed in Pictures.
        var logo = Quad("splash_logo", loop.splashScreenTransform, Vector3.zero, new Vector3(0.6f, 0.3f, 1), "img_logo");
        logo.sharedMaterial.color = new Color(1, 1, 1, 0);
        Pictures.Add(logo);
        loop.logoEffectScript = logo.gameObject.AddComponent<LogoEffectHandler>();
        var gplus = Quad("GPlusFrame", loop.splashScreenTransform, Vector3.zero, new Vector3(0.8f, 0.5f, 1), "img_menu_frame_google_plus");
        // Both colliders are solid size-one boxes on objects scaled 0.1 by 0.1 and 0.3 by 0.1, so
        // the scale gives their extent. Deactivating the frame below hides them too.
        loop.buttonGPlusCloseCollider = Box(Obj("GPlusClose", gplus.transform, new Vector3(0.4f, 0.4f, 0), new Vector3(0.1f, 0.1f, 1)), false, Vector3.one);
        loop.buttonGPlusSignInCollider = Box(Obj("GPlusSignIn", gplus.transform, new Vector3(0, -0.3f, 0), new Vector3(0.3f, 0.1f, 1)), false, Vector3.one);
        gplus.gameObject.SetActive(false);

        // Main menu.
        var main = Obj("MainScreen", ui, Vector3.zero, Vector3.one).transform;
        var mainT = Obj("MainTransition", main, Vector3.zero, Vector3.one);
        loop.mainScreenTransitionScript = mainT.AddComponent<ScreenTransition>();
        // Art is scaled 0.02, so its children are sized in units of 0.02. For example, the title
        // at local y 7 lands 0.14 above the UI centre.
        var art = Obj("Art", mainT.transform, new Vector3(0, 0, 0.01f), Vector3.one * 0.02f).transform;
        loop.bgStaticRenderer = Quad("BgStatic", art, new Vector3(0, 0, 0.5f), Vector3.one, "bg_main_static");
        loop.eGameTitleRenderer = Quad("Title", art, new Vector3(0, 7, 0), Vector3.one, "img_menu_game_title");
        Quad("TitleFx", art, new Vector3(0, 7, 0.2f), new Vector3(30, 15, 1), "img_menu_title_fx");
        loop.gameTitleParticleFX = Obj("TitleParticles", art, new Vector3(0, 7, 0), Vector3.one).AddComponent<ParticleSystem>();
        var startAnchor = Obj("StartAnchor", mainT.transform, new Vector3(0, -0.07f, 0), Vector3.one * 0.02f).transform;
        // The start button gets a size-one collider, and its local scale of (12, 3, 3) under the
        // 0.02 anchor gives it an extent of 0.24 by 0.06.
        loop.buttonStartRenderer = Button("start", startAnchor, Vector3.zero, "button_start_game", Vector3.one);
        loop.buttonStartRenderer.transform.localScale = new Vector3(12, 3, 3);
        // The settings button uses the credits material and the credits fields, matching the
        // scripts' name for the settings screen.
        loop.buttonCreditsRenderer = Button("settings", mainT.transform, Vector3.zero, "button_credits");
        loop.buttonMoreGamesRenderer = Button("more_games", mainT.transform, Vector3.zero, "button_more_games");
        loop.buttonRemoveAdsRenderer = Button("remove_ads", mainT.transform, Vector3.zero, "button_removeAds");
        loop.buttonSocialGamingRenderer = Button("leaderboards", mainT.transform, Vector3.zero, "button_social_gaming");
        loop.buttonQuitRenderer = Button("quit", mainT.transform, Vector3.zero, "button_quit");
        // The main menu starts inactive, like the settings, pause and game-over roots below. The
        // splash and play roots stay active.
        main.gameObject.SetActive(false);

        // Settings ("credits" in the scripts).
        var settings = Obj("SettingsScreen", ui, Vector3.zero, Vector3.one);
        loop.creditsScreenTransitionScript = settings.AddComponent<ScreenTransition>();
        loop.bgDyn01Renderer = Quad("BgDynamic", settings.transform, new Vector3(0, 0, 0.01f), Vector3.one, "bg_main_dynamic");
        loop.buttonBack01Renderer = Button("back", settings.transform, new Vector3(-0.4f, 0.22f, 0), "button_back_01");
        loop.buttonClearDataRenderer = Button("clear_data", settings.transform, Vector3.zero, "button_clear_data");
        loop.buttonHowToOnRenderer = Button("how_to", settings.transform, Vector3.zero, "button_enable_how_to_play");
        loop.buttonMusicOnRenderer = Button("music", settings.transform, Vector3.zero, "button_enable_music");
        loop.buttonSoundOnRenderer = Button("sound", settings.transform, Vector3.zero, "button_enable_sound");
        // Each off mark is a child of its on button, set 0.005 in front of it, listed in Pictures
        // and inactive.
        loop.buttonHowToOffRenderer = OffMark("how_to_off", loop.buttonHowToOnRenderer.transform);
        loop.buttonMusicOffRenderer = OffMark("music_off", loop.buttonMusicOnRenderer.transform);
        loop.buttonSoundOffRenderer = OffMark("sound_off", loop.buttonSoundOnRenderer.transform);
        loop.textSpecialThanks = Text("Text_SpecialThanks", settings.transform, new Vector3(0, 0.12f, 0), "Settings - thanks for playing!", true);
        settings.SetActive(false);

        // In-game screen.
        var play = Obj("PlayScreen", ui, Vector3.zero, Vector3.one).transform;
        // The play screen root stays active. Its HUD parts are deactivated one by one further down
        // instead.
        loop.playScreenTransform = play;
        loop.energyBarBackgroundRenderer = Quad("EnergyBarBack", play, new Vector3(0, 0.26f, 0), new Vector3(0.3f, 0.03f, 1), "img_ingame_bar_background");
        var barAnchor = Obj("EnergyBarAnchor", play, new Vector3(-0.15f, 0.26f, -0.001f), new Vector3(0.2f, 0.02f, 1)).transform;
        // QuadMesh puts the mesh's left edge on the pivot (x runs from 0 to 1), so under the
        // anchor at x -0.15 the bar grows rightward. A local x scale of 0 means empty, and an x
        // scale of 1 spans 0.2, from -0.15 to 0.05.
        loop.energyBarForegroundRenderer = Quad("EnergyBar", barAnchor, Vector3.zero, new Vector3(0, 1, 1), "img_ingame_bar_foreground");
        loop.energyBarForegroundMeshFilter = QuadMesh(loop.energyBarForegroundRenderer.gameObject);
        loop.buttonPauseRenderer = Button("pause", play, Vector3.zero, "button_pause");
        loop.buttonActionJumpRenderer = Button("jump", play, Vector3.zero, "button_action_jump");
        loop.buttonActionAttackRenderer = Button("attack", play, Vector3.zero, "button_action_shoot");
        var resumeAnchor = Obj("ResumeAnchor", play, new Vector3(0, -0.12f, -0.01f), Vector3.one * 0.02f).transform;
        loop.buttonResume02Renderer = Button("resume", resumeAnchor, Vector3.zero, "button_resume", Vector3.one);
        // printed false keeps these three texts out of Texts.
        loop.textPlayScore = Text("Text_PlayScore", play, Vector3.zero, "0 pts", false, false);
        loop.textPlayDist = Text("Text_PlayDist", play, Vector3.zero, "0 m", false, false);
        loop.textPlayerLevel = Text("Text_PlayerLevel", play, new Vector3(0.42f, 0.18f, 0), "Pow-Lv.1", false, false);
        loop.textLevelUp = Announcement("Text_LevelUp", play, new Vector3(0, 0.12f, 0), "Pow-Lv Up!");
        loop.textNewPow = Announcement("Text_NewPow", play, new Vector3(0, 0.07f, 0), "");
        loop.textNewSpecialBonus = Announcement("Text_NewSpecialBonus", play, new Vector3(0, 0.02f, 0), "");
        loop.iconScytheRenderer = Quad("scythe_icon", play, new Vector3(-0.42f, 0.16f, 0), new Vector3(0.06f, 0.06f, 1), "img_ingame_scythe_icon");
        loop.iconScytheRenderer.gameObject.AddComponent<BounceEffect>();
        Pictures.Add(loop.iconScytheRenderer);
        var howTo = Obj("HowTo", play, Vector3.zero, Vector3.one).AddComponent<HowToPlayManager>();
        // The array takes its length from LoopHandler.HOW_TO_COUNT, while the loop below fills one
        // entry per text, five in all. The constant must therefore be at least five.
        howTo.pages = new GameObject[LoopHandler.HOW_TO_COUNT];
        string[] pages = {
            "How to play: you run by yourself. Tap JUMP (or press R) to jump.",
            "Tap ATTACK (or right-click) to throw your scythe at zombies and pumpkins.",
            "Collect coins to raise your Pow-Lv: double jump, the hat, faster and longer attacks.",
            "Jump into a question cube for a special bonus.",
            "Avoid rocks, forks and pits. Good luck!" };
        for (int i = 0; i < pages.Length; i++)
            howTo.pages[i] = Text("Text_HowTo" + (i + 1), howTo.transform, new Vector3(0, 0.05f, -0.01f), pages[i], false).gameObject;
        loop.howToManagerScript = howTo;
        var startText = Obj("StartText", play, Vector3.zero, Vector3.one).AddComponent<Simple2TextHandler>();
        startText.text01 = Text("Text_Start1", startText.transform, new Vector3(0, 0.1f, 0), "Get ready...", false);
        startText.text02 = Text("Text_Start2", startText.transform, new Vector3(0, 0.05f, 0), "Run!", false);
        stage.startGameTextScript = startText;
        // These HUD parts start inactive even though their parent stays active.
        foreach (var r in new Renderer[] { loop.energyBarBackgroundRenderer, loop.energyBarForegroundRenderer, loop.buttonPauseRenderer,
                     loop.buttonActionJumpRenderer, loop.buttonActionAttackRenderer, loop.buttonResume02Renderer, loop.iconScytheRenderer })
            r.gameObject.SetActive(false);

        // Pause.
        var pause = Obj("PauseScreen", ui, Vector3.zero, Vector3.one).transform;
        var pauseT = Obj("PauseTransition", pause, Vector3.zero, Vector3.one);
        loop.pauseScreenTransitionScript = pauseT.AddComponent<ScreenTransition>();
        // This screen holds the 01 menu and resume buttons; the game-over screen holds menu 02,
        // and the play screen holds resume 02.
        loop.buttonMenu01Renderer = Button("menu", pauseT.transform, new Vector3(-0.12f, -0.1f, 0), "button_menu");
        loop.buttonResume01Renderer = Button("resume", pauseT.transform, new Vector3(0.12f, -0.1f, 0), "button_resume");
        loop.textPause = Text("Text_Pause", pause, new Vector3(0, 0.12f, 0), "Paused", false);
        loop.textPause.gameObject.AddComponent<SimpleTextHandler>();
        pause.gameObject.SetActive(false);

        // Game over, with the save-me offer.
        var over = Obj("GameOverScreen", ui, Vector3.zero, Vector3.one).transform;
        var overT = Obj("GameOverTransition", over, Vector3.zero, Vector3.one);
        loop.gameoverScreenTransitionScript = overT.AddComponent<ScreenTransition>();
        Quad("Frame", overT.transform, new Vector3(0, 0, 0.01f), new Vector3(0.7f, 0.45f, 1), "img_gameover_frame");
        loop.buttonMenu02Renderer = Button("menu", overT.transform, new Vector3(-0.15f, -0.2f, 0), "button_menu");
        loop.buttonRetryRenderer = Button("retry", overT.transform, new Vector3(0.15f, -0.2f, 0), "button_retry");
        // The stat texts start empty and active, so they appear only once their inactive parent
        // screen does.
        loop.textStatMaxPowLevel = Text("Text_StatPowLevel", overT.transform, new Vector3(0, 0.08f, 0), "", true);
        loop.textStatCoinsCollected = Text("Text_StatCoins", overT.transform, new Vector3(0, 0.04f, 0), "", true);
        loop.textStatEnemiesKilled = Text("Text_StatEnemies", overT.transform, new Vector3(0, 0, 0), "", true);
        loop.textStatDistTraveled = Text("Text_StatDistance", overT.transform, new Vector3(0, -0.04f, 0), "", true);
        loop.textStatTotalScore = Text("Text_StatScore", overT.transform, new Vector3(0, -0.08f, 0), "", true);
        loop.textGameOver = Text("Text_GameOver", over, new Vector3(0, 0.18f, 0), "", false);
        loop.textGameOver.gameObject.AddComponent<SimpleTextHandler>();
        // SaveMe sits 0.01 in front of the game-over screen, bounces, and starts inactive inside
        // it.
        var saveMe = Obj("SaveMe", over, new Vector3(0, -0.05f, -0.01f), Vector3.one);
        saveMe.AddComponent<BounceEffect>();
        loop.saveMeUITransform = saveMe.transform;
        loop.buttonSaveMeRenderer = Button("save_me", saveMe.transform, Vector3.zero, "button_saveMe");
        loop.textSaveMeAction = Text("Text_SaveMeAction", saveMe.transform, new Vector3(0, 0.06f, 0), "", true);
        // As with the energy bar, QuadMesh's left-edged mesh keeps the bar's left end at the
        // anchor's x -0.12.
        var barT = Obj("SaveTimeAnchor", saveMe.transform, new Vector3(-0.12f, -0.07f, 0), new Vector3(0.02f, 0.01f, 1)).transform;
        var saveBar = Quad("SaveTimeBar", barT, Vector3.zero, Vector3.one, "img_save_time_bar");
        loop.saveTimeBarMeshFilter = QuadMesh(saveBar.gameObject);
        saveMe.SetActive(false);
        over.gameObject.SetActive(false);
    }

    /// <summary>
    /// Announcements are listed in Texts and start inactive. Their SimpleTextHandler gets a
    /// holdTime of 1.5.
    /// </summary>
    TextMesh Announcement(string name, Transform parent, Vector3 pos, string text)
    {
        var mesh = Text(name, parent, pos, text, false);
        mesh.gameObject.AddComponent<SimpleTextHandler>().holdTime = 1.5f;
        return mesh;
    }

    /// <summary>
    /// An off mark is a 0.1-scale quad just in front of its button. Through Quad it takes the
    /// button's layer.
    /// </summary>
    MeshRenderer OffMark(string name, Transform button)
    {
        var mark = Quad(name, button, new Vector3(0, 0, -0.005f), Vector3.one * 0.1f, "button_disable_setting");
        Pictures.Add(mark);
        mark.gameObject.SetActive(false);
        return mark;
    }

    ScoreHandler BuildScore(Transform ui)
    {
        // The Score object is a scene root, not part of the UI, so the combo and popup texts at
        // (0, 11, 8.5) and (0, 10, 8.5) are world positions at the play depth. The coin count and
        // coin icon go on the play screen instead.
        var score = Obj("Score", null, Vector3.zero, Vector3.one).AddComponent<ScoreHandler>();
        var play = Loop.playScreenTransform;
        score.textCombo = Text("Text_Combo", score.transform, new Vector3(0, 11, 8.5f), "x0", false);
        score.textScore = Text("Text_ScorePopup", score.transform, new Vector3(0, 10, 8.5f), "+00000 pts", false);
        score.textCoins = Text("Text_Coins", play, new Vector3(-0.3f, 0.2f, 0), "0000 Coins", false);
        score.eCoinRenderer = Quad("CoinIcon", play, new Vector3(-0.38f, 0.2f, 0), new Vector3(0.02f, 0.02f, 1), "img_ingame_coin");
        // All four score displays start inactive.
        foreach (var go in new[] { score.textCombo.gameObject, score.textScore.gameObject, score.textCoins.gameObject, score.eCoinRenderer.gameObject })
            go.SetActive(false);
        return score;
    }

    // ---------------------------------------------------------------- prefabs

    Transform BuildPlayer()
    {
        // The player is built at x -2, standing at DEFAULT_Y, at the shared depth of 8.5, on the
        // PLAYER layer.
        var player = Obj("Player", prefabs, new Vector3(-2, PlatformHandler.DEFAULT_Y, 8.5f), Vector3.one, PLAYER);
        var handler = player.AddComponent<PlayerHandler>();
        handler.playerInput = player.AddComponent<PlayerInput>();
        handler.rcc = Controller(player, handler.playerInput);
        // The 0.8 by 2 by 0.8 trigger is centred one unit up, so its bottom sits at the pivot.
        handler.playerCollider = Box(player, true, new Vector3(0.8f, 2, 0.8f), new Vector3(0, 1, 0));
        handler.playerAnimator = player.AddComponent<Animator>();
        handler.playerAnimator.layerCount = 2;
        handler.footstepASource = Source(player, true, true, footstep);
        // One clip serves both footstep fields and the looping footstep source, which plays on
        // awake.
        handler.playerFootstep01AClip = handler.playerFootstep02AClip = footstep;
        handler.playerSkinnedGO = Obj("Skin", player.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), PLAYER);
        handler.playerSkinnedGO.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material("scarecrow");
        handler.playerHips = Obj("Hips", player.transform, new Vector3(0, 1, 0), Vector3.one, PLAYER);
        handler.defaultScytheRenderer = (MeshRenderer)Quad("DefaultScythe", player.transform, new Vector3(0.5f, 1.2f, 0), new Vector3(0.3f, 1.2f, 0.1f), "scythe_basic");
        handler.scytheBasicMat = new Material("scythe_basic");
        handler.scytheRedMat = new Material("scythe_red");
        handler.scytheBlueMat = new Material("scythe_blue");
        handler.scytheMagentaMat = new Material("scythe_magenta");

        // The hat starts at scale zero and inactive, with a one-second trail.
        var hat = Quad("hat", player.transform, new Vector3(0, 2.2f, 0), Vector3.zero, "hat");
        handler.hatGO = hat.gameObject;
        handler.trailRenderer = hat.gameObject.AddComponent<TrailRenderer>();
        handler.trailRenderer.time = 1f;
        hat.gameObject.SetActive(false);

        // magnetGO1 is an empty holder. Its child field is a 14 by 10 by 6 trigger on the MAGNET
        // layer, and deactivating the holder turns the field off as well.
        handler.magnetGO1 = Obj("Magnet", player.transform, new Vector3(0, 1, 0), Vector3.one, PLAYER);
        var field = Quad("MagnetField", handler.magnetGO1.transform, Vector3.zero, Vector3.one, "fx_magnet");
        field.gameObject.layer = MAGNET;
        Box(field.gameObject, true, new Vector3(14, 10, 6));
        handler.magnetGO2 = field.gameObject;
        handler.magnetGO1.SetActive(false);

        // The invincibility effect is left active.
        Quad("FxInvincibility", player.transform, new Vector3(0, 1, 0), new Vector3(2.5f, 2.5f, 2.5f), "fx_invincibility");

        // The crow starts at scale zero on the CROW layer. Its seeker child, at local (-8, -2),
        // carries a 16 by 10 by 4 trigger on the SEEKER layer, and the crow starts inactive.
        var crow = Quad("Crow", player.transform, new Vector3(1.79f, 3.55f, 0), Vector3.zero, "crow").gameObject;
        crow.layer = CROW;
        Box(crow, true, Vector3.one);
        var crowScript = crow.AddComponent<CrowHandler>();
        crowScript.crowAnimator = crow.AddComponent<Animator>();
        crowScript.playerTransform = player.transform;
        var seeker = Obj("CrowSeeker", crow.transform, new Vector3(-8, -2, 0), Vector3.one, StageHandler.SEEKER);
        Box(seeker, true, new Vector3(16, 10, 4));
        crowScript.seekerScript = seeker.AddComponent<ObstacleSeeker>();
        handler.crowGO = crow;
        handler.crowScript = crowScript;
        crow.SetActive(false);

        // Float icons start at scale zero and inactive, each set to its FloatObjectHandler type.
        handler.starObjScript = FloatIcon("StarIcon", player.transform, new Vector3(0, 3.4f, 0), FloatObjectHandler.TYPE_STAR, "icon_star");
        handler.magnetObjScript = FloatIcon("MagnetIcon", player.transform, new Vector3(0.9f, 3.4f, 0), FloatObjectHandler.TYPE_MAGNET, "icon_magnet");

        // One inactive shot prefab is built for each of the four PlayerShotHandler types.
        handler.scytheShootPrefab = Shot("ScytheShot", PlayerShotHandler.TYPE_BASE);
        handler.redScytheShootPrefab = Shot("RedScytheShot", PlayerShotHandler.TYPE_RED);
        handler.blueScytheShootPrefab = Shot("BlueScytheShot", PlayerShotHandler.TYPE_BLUE);
        handler.magentaScytheShootPrefab = Shot("MagentaScytheShot", PlayerShotHandler.TYPE_MAGENTA);
        return player.transform;
    }

    FloatObjectHandler FloatIcon(string name, Transform parent, Vector3 pos, int type, string material)
    {
        var icon = Quad(name, parent, pos, Vector3.zero, material).gameObject.AddComponent<FloatObjectHandler>();
        icon.type = type;
        icon.gameObject.SetActive(false);
        return icon;
    }

    Transform Shot(string name, int type)
    {
        // Shots sit on the SCYTHE layer with a unit trigger box. The blade child serves as both
        // the child transform and the flame renderer.
        var shot = Obj(name, prefabs, Vector3.zero, Vector3.one, SCYTHE);
        var handler = shot.AddComponent<PlayerShotHandler>();
        handler.type = type;
        Box(shot, true, Vector3.one);
        handler.trailRenderer = shot.AddComponent<TrailRenderer>();
        // The material name ends in the type number, so each type gets its own material name.
        var blade = Quad("Blade", shot.transform, Vector3.zero, Vector3.zero, "scythe_shot_" + type);
        handler.childTransform = blade.transform;
        handler.flameGORenderer = blade;
        // Only the red type gets a seeker child, with its own trigger and a SeekerHandler.
        if (type == PlayerShotHandler.TYPE_RED)
        {
            var seeker = Obj("Seeker", shot.transform, Vector3.zero, Vector3.zero, SEEKER);
            Box(seeker, true, Vector3.one);
            handler.seekerScript = seeker.AddComponent<SeekerHandler>();
        }
        shot.SetActive(false);
        return shot.transform;
    }

    Transform BuildStartScene()
    {
        var root = Obj("StartScene", prefabs, Vector3.zero, Vector3.one);
        var handler = root.AddComponent<StartSceneHandler>();
        handler.defaultBlockList = new Renderer[3];
        // Blocks at x 1, -9 and -19, each 10 wide, cover -24 to 6 without a gap: -4 to 6, -14 to
        // -4 and -24 to -14. Their solid colliders are on the PLATFORM layer.
        for (int i = 0; i < 3; i++)
        {
            var block = Quad("DefaultBlock" + (i + 1), root.transform, new Vector3(1 - 10 * i, 0, 8.5f), new Vector3(10, 10.2f, 3), "platform_block");
            block.gameObject.layer = PLATFORM;
            Box(block.gameObject, false, Vector3.one);
            handler.defaultBlockList[i] = block;
        }
        // The ragdoll starts 9 up, kinematic and without gravity, so its Rigidbody does not move
        // under physics as built.
        var ragdoll = Obj("Ragdoll", root.transform, new Vector3(-2, 9, 8.5f), Vector3.one, RAGDOLL);
        var rh = ragdoll.AddComponent<RagdollHandler>();
        var body = ragdoll.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        Box(ragdoll, true, new Vector3(0.8f, 2, 0.8f), new Vector3(0, 1, 0));
        var skin = Obj("RagdollBody", ragdoll.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), RAGDOLL);
        rh.smRenderer = skin.AddComponent<SkinnedMeshRenderer>();
        rh.smRenderer.sharedMaterial = new Material("scarecrow");
        // The skin's VisibilityHandler points back at the ragdoll's handler.
        skin.AddComponent<VisibilityHandler>().ragdollScript = rh;
        rh.fxSmokePrefab = Fx("FxRagdollSmoke");
        handler.rh = rh;
        handler.soulFxTransform = Quad("SoulFx", root.transform, new Vector3(-2, 20, 8.5f), Vector3.one, "fx_soul").transform;
        return root.transform;
    }

    Transform BuildRecordLine()
    {
        var root = Obj("RecordLine", prefabs, new Vector3(0, 8, 8.5f), Vector3.one);
        Quad("Line", root.transform, Vector3.zero, new Vector3(0.1f, 12, 0.1f), "record_line");
        Text("TextDist", root.transform, new Vector3(0, 3, -1), "0 m", true);
        return root.transform;
    }

    Transform BuildQCube()
    {
        // The cube is a unit trigger on the QCUBE layer, marked BONUS_QCUBE, with an
        // UnBreakableBrick added.
        var cube = Quad("QCube", prefabs, Vector3.zero, Vector3.one, "qcube");
        cube.gameObject.layer = QCUBE;
        Box(cube.gameObject, true, Vector3.one);
        var bonus = cube.gameObject.AddComponent<BonusHandler>();
        bonus.bonusType = BonusHandler.BONUS_QCUBE;
        bonus.ubb = cube.gameObject.AddComponent<UnBreakableBrick>();
        return cube.transform;
    }

    /// <summary>
    /// A platform piece: the box (its x scale is its width, its top at DEFAULT_Y), two scene
    /// layouts, two acts with coin slots, rocks and forks (and a floating platform on wide pieces),
    /// and two terrains.
    /// </summary>
    Transform BuildPiece(string name, float width, Transform qCube)
    {
        var root = Obj(name, prefabs, Vector3.zero, Vector3.one);
        var box = Quad("Platform", root.transform, new Vector3(0, 0, 8.5f), new Vector3(width, 2 * PlatformHandler.DEFAULT_Y, 3), "platform");
        box.gameObject.layer = PLATFORM;
        Box(box.gameObject, false, Vector3.one);
        // The handler sits on the box. Each of its three lists gets two entries, filled by index i
        // below.
        var handler = box.gameObject.AddComponent<PlatformHandler>();
        handler.qCubePrefab = qCube;
        handler.sceneList = new Transform[2];
        handler.actList = new Transform[2];
        handler.terrainList = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            var deco = Obj("Scene0" + (i + 1), root.transform, new Vector3(0, 0, 8.5f), Vector3.one).transform;
            Quad("Tree", deco, new Vector3(width * (i == 0 ? 0.25f : -0.25f), 2, 2.5f), new Vector3(1, 4, 0.1f), "tree");
            handler.sceneList[i] = deco;
            handler.terrainList[i] = Quad("Terrain0" + (i + 1), root.transform, new Vector3(0, PlatformHandler.DEFAULT_Y, 8.5f), new Vector3(width, 0.1f, 3), "terrain_0" + (i + 1)).transform;
            var act = Obj("Act0" + (i + 1), root.transform, new Vector3(0, 0, 8.5f), Vector3.one).transform;
            handler.actList[i] = act;
            // Coin slots every 2.5 units (one at the centre, for the question cube).
            int half = Mathf.Max(1, (int)(width / 5) - 1);
            for (int s = -half; s <= half; s++)
            {
                // In the second act, even slots rise from height 1 to 2, including negative ones,
                // since -2 % 2 is 0. Odd slots stay at 1.
                var coin = Quad("Coin", act, new Vector3(s * 2.5f, 1f + (i == 1 && s % 2 == 0 ? 1 : 0), 0), Vector3.one * 0.8f, "coin");
                coin.gameObject.layer = COIN;
                Box(coin.gameObject, true, Vector3.one);
                coin.gameObject.AddComponent<BonusHandler>().bonusType = BonusHandler.BONUS_COIN;
            }
            // Hazards away from the piece's ends.
            if (width >= 10)
            {
                // The first act puts Rock on the left and the second puts Fork on the right, each
                // at 0.2 times the width, so x is -2 or 2 on a 10-wide piece. From width 15, the
                // other kind is added mirrored at 0.3 times the width, so x is 4.5 on a 15-wide
                // piece. The int passed is i or 1 - i, so the two acts get opposite types.
                Element(act, i == 0 ? "Rock" : "Fork", new Vector3((i == 0 ? -1 : 1) * width * 0.2f, 0, 0), i);
                if (width >= 15)
                    Element(act, i == 0 ? "Fork" : "Rock", new Vector3((i == 0 ? 1 : -1) * width * 0.3f, 0, 0), 1 - i);
            }
            if (width >= 30)
            {
                // Only 30-wide pieces get the floating platform, 4.5 up and 4 left of centre,
                // tagged FLOATING_PLAT with a solid collider.
                var floating = Quad("FloatingPlatform", act, new Vector3(-4, 4.5f, 0), new Vector3(6, 0.5f, 3), "platform_float");
                floating.gameObject.layer = FLOAT;
                floating.gameObject.tag = StageHandler.FLOATING_PLAT;
                Box(floating.gameObject, false, Vector3.one);
            }
            // Only the layouts that Init picks are shown.
            deco.gameObject.SetActive(false);
            // All three layouts of each index start inactive.
            act.gameObject.SetActive(false);
            handler.terrainList[i].gameObject.SetActive(false);
        }
        return root.transform;
    }

    void Element(Transform act, string name, Vector3 pos, int type)
    {
        // The int type, compared with ElementHandler.ROCK, picks the size and the height,
        // overwriting the caller's y. The name only sets the object and material names. A rock is
        // 1.5 tall and centred at 0.75, so its base sits at the act's y 0.
        var size = type == ElementHandler.ROCK ? new Vector3(1, 1.5f, 1) : new Vector3(0.4f, 1.6f, 0.4f);
        pos.y = type == ElementHandler.ROCK ? 0.75f : 0.3f;
        var element = Quad(name, act, pos, size, name.ToLowerInvariant());
        element.gameObject.layer = OBSTACLE;
        Box(element.gameObject, true, Vector3.one);
        element.gameObject.AddComponent<ElementHandler>().elementType = type;
    }

    EnemyPoolManager BuildEnemyPool()
    {
        var pool = Obj("EnemyPool", null, Vector3.zero, Vector3.one).AddComponent<EnemyPoolManager>();
        // One kill, one slice and one smash effect prefab are shared by every enemy.
        var kill = Fx("FxKillZombie");
        var slice = Fx("FxSlice");
        var smash = Fx("FxPumpkinSmash");
        var pumpkins = new Transform[6];
        for (int i = 0; i < 6; i++)
        {
            // The six pumpkins are 1.2 in scale, on the PUMPKIN layer.
            var pumpkin = Quad("Pumpkin0" + (i + 1), prefabs, Vector3.zero, Vector3.one * 1.2f, "pumpkin");
            pumpkin.gameObject.layer = PUMPKIN;
            // It stands on its pivot, as the zombies do: PlatformHandler sets it on the ground.
            Box(pumpkin.gameObject, true, Vector3.one, new Vector3(0, 0.5f, 0));
            var handler = pumpkin.gameObject.AddComponent<PumpkinHandler>();
            handler.pumpkinSmashHitFXPrefab = smash;
            handler.sliceFXPrefab = slice;
            pumpkins[i] = pumpkin.transform;
        }
        var zombies = new Transform[12];
        for (int i = 0; i < 12; i++)
        {
            var zombie = Obj("Zombie" + (i + 1).ToString("00"), prefabs, Vector3.zero, Vector3.one, ZOMBIE);
            var handler = zombie.AddComponent<ZombieHandler>();
            // enemyType is the zombie's index, from 0 to 11. The "00" format names them Zombie01
            // to Zombie12, and their materials run from zombie_1 to zombie_12.
            handler.enemyType = i;
            handler.enemyInput = zombie.AddComponent<EnemyInput>();
            handler.rcc = Controller(zombie, handler.enemyInput);
            handler.bc = Box(zombie, true, new Vector3(0.8f, 2, 0.8f), new Vector3(0, 1, 0));
            handler.enemyAnimator = zombie.AddComponent<Animator>();
            handler.killZombieFXPrefab = kill;
            handler.sliceFXPrefab = slice;
            var body = Obj("Body", zombie.transform, new Vector3(0, 1, 0), new Vector3(1, 2, 1), ZOMBIE);
            body.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material("zombie_" + (i + 1));
            body.AddComponent<VisibilityHandler>().enemyScript = handler;
            zombies[i] = zombie.transform;
        }
        pool.pumpkin01Prefab = pumpkins[0]; pool.pumpkin02Prefab = pumpkins[1]; pool.pumpkin03Prefab = pumpkins[2];
        pool.pumpkin04Prefab = pumpkins[3]; pool.pumpkin05Prefab = pumpkins[4]; pool.pumpkin06Prefab = pumpkins[5];
        pool.zombie01Prefab = zombies[0]; pool.zombie02Prefab = zombies[1]; pool.zombie03Prefab = zombies[2];
        pool.zombie04Prefab = zombies[3]; pool.zombie05Prefab = zombies[4]; pool.zombie06Prefab = zombies[5];
        pool.zombie07Prefab = zombies[6]; pool.zombie08Prefab = zombies[7]; pool.zombie09Prefab = zombies[8];
        pool.zombie10Prefab = zombies[9]; pool.zombie11Prefab = zombies[10]; pool.zombie12Prefab = zombies[11];
        return pool;
    }

    Transform Fx(string name)
    {
        // Effects are zero-scale quads whose material is "fx_" plus the lowered name, so FxSmoke
        // gives fx_fxsmoke.
        var fx = Quad(name, prefabs, Vector3.zero, Vector3.zero, "fx_" + name.ToLowerInvariant());
        fx.gameObject.AddComponent<ExplosionFXHandler>();
        return fx.transform;
    }

    RaycastCharacterController Controller(GameObject go, RaycastCharacterInput input)
    {
        var rcc = go.AddComponent<RaycastCharacterController>();
        rcc.characterInput = input;
        // The ground mask sets the bits for the platform and floating-platform layers, while the
        // wall mask sets only the platform bit.
        rcc.groundLayers = (1 << PLATFORM) | (1 << FLOAT);
        rcc.wallLayers = 1 << PLATFORM;
        return rcc;
    }

    // ---------------------------------------------------------------- building blocks

    static GameObject Obj(string name, Transform parent, Vector3 localPos, Vector3 localScale, int layer = 0)
    {
        var go = new GameObject(name);
        go.layer = layer;
        // The parent is set before the local values, so position, rotation and scale are relative
        // to it. Without a parent they are world values.
        if (parent != null)
            go.transform.parent = parent;
        go.transform.localPosition = localPos;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = localScale;
        return go;
    }

    static MeshRenderer Quad(string name, Transform parent, Vector3 pos, Vector3 scale, string material)
    {
        // A quad takes its parent's layer, or 0 without a parent, and gets a fresh Material, so a
        // colour set on one renderer's sharedMaterial stays with that renderer.
        var renderer = Obj(name, parent, pos, scale, parent != null ? parent.gameObject.layer : 0).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(material);
        return renderer;
    }

    static MeshFilter QuadMesh(GameObject go)
    {
        var filter = go.AddComponent<MeshFilter>();
        var mesh = new Mesh();
        // The four corners run from x 0 to 1 and y -0.5 to 0.5. The left edge is on the pivot, so
        // the x scale sets the width from there.
        mesh.vertices = new[] { new Vector3(0, -0.5f, 0), new Vector3(1, -0.5f, 0), new Vector3(0, 0.5f, 0), new Vector3(1, 0.5f, 0) };
        filter.sharedMesh = mesh;
        return filter;
    }

    static BoxCollider Box(GameObject go, bool trigger, Vector3 size, Vector3 center = default(Vector3))
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = trigger;
        box.size = size;
        // The centre defaults to the object's origin.
        box.center = center;
        return box;
    }

    static AudioSource Source(GameObject go, bool loop, bool playOnAwake, AudioClip clip)
    {
        var source = go.AddComponent<AudioSource>();
        source.loop = loop;
        source.playOnAwake = playOnAwake;
        source.clip = clip;
        return source;
    }

    MeshRenderer Button(string name, Transform parent, Vector3 pos, string material)
    {
        // The default collider is 0.1 by 0.07 by 0.02.
        return Button(name, parent, pos, material, new Vector3(0.1f, 0.07f, 0.02f));
    }

    MeshRenderer Button(string name, Transform parent, Vector3 pos, string material, Vector3 colliderSize)
    {
        var button = Quad(name, parent, pos, Vector3.one, material);
        Box(button.gameObject, false, colliderSize);
        button.gameObject.AddComponent<ButtonStandardHandler>();
        // Every button, whichever overload built it, is registered in Buttons.
        Buttons.Add(button);
        return button;
    }

    TextMesh Text(string name, Transform parent, Vector3 pos, string text, bool active, bool printed = true)
    {
        var go = Obj(name, parent, pos, Vector3.one);
        // Every text gets its own Material named Text_font.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Text_font");
        var mesh = go.AddComponent<TextMesh>();
        mesh.text = text;
        // The text is listed whether or not it starts active, and SetActive comes last.
        if (printed)
            Texts.Add(mesh);
        go.SetActive(active);
        return mesh;
    }
}
