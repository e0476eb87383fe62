// The example program's session: it plays the engine's part for the game. It builds the scene
// (Scene.Build), runs 60 frames per game second in simulated time, turns typed commands into
// input, and prints what a player would see. It never sets the game's flags or calls its
// handlers: it only feeds input and reads what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Session
{
    public const float FrameTime = 1f / 60f;

    static readonly Dictionary<int, string> ScreenNames = new Dictionary<int, string>
    {
        { 0, "SPLASH" }, { 1, "MENU" }, { 2, "SETTINGS" }, { 6, "PLAY" }, { 7, "PAUSE" }, { 8, "GAME OVER" },
    };

    static readonly string[] Themes = { "red", "orange", "green", "yellow", "cyan", "blue", "magenta", "white" };
    static readonly string[] Tilts = { "", ", camera tilts left", ", camera levels", ", camera tilts right", "" };

    readonly TextWriter output;
    public readonly bool Android;
    public Scene Scene { get; private set; }
    public bool Ended { get; private set; }

    // What was last printed, so only changes are printed.
    int lastScreen = -2;
    string lastButtons = "";
    int lastStage = -1;
    float hudTimer;
    string seenButtons = "";
    readonly Dictionary<TextMesh, string> seenTexts = new Dictionary<TextMesh, string>();
    readonly Dictionary<TextMesh, string> printedTexts = new Dictionary<TextMesh, string>();
    readonly HashSet<Renderer> shownPictures = new HashSet<Renderer>();

    public Session(string platform, int seed, string prefsPath, TextWriter output)
    {
        this.output = output;
        Android = platform == "android";
        ResetStatics();
        EngineHost.Reset();
        EngineHost.Platform = Android ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer;
        EngineHost.Seed(seed);
        EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.PrefsPath = prefsPath;
        EngineHost.Log = line => output.WriteLine(line);
        EngineHost.SoundStarted = OnSound;
        EngineHost.LoadScene(() => Scene = Scene.Build());
    }

    static List<KeyValuePair<FieldInfo, object>> initialStatics;

    /// <summary>
    /// The game keeps its state in statics. A session starts them as a fresh process would: the
    /// first session records every static field of the game's and the plug-ins' types as their
    /// initializers left it, and each session puts those values back (arrays as new copies).
    /// </summary>
    static void ResetStatics()
    {
        if (initialStatics == null)
        {
            initialStatics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var assembly in new[] { typeof(LoopHandler).Assembly, typeof(RaycastCharacterController).Assembly })
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
                        continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsLiteral && !field.IsInitOnly)
                            initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                    }
                }
            }
        }
        foreach (var entry in initialStatics)
            entry.Key.SetValue(null, entry.Value is Array array ? array.Clone() : entry.Value);
    }

    /// <summary>
    /// Runs one typed command; answers false for a command it does not know.
    /// </summary>
    public bool Run(string line)
    {
        var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;
        switch (words[0])
        {
            case "wait":
                Wait(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
                return true;
            case "tap":
                return words.Length > 1 && Tap(words[1]);
            case "key":
                if (words.Length < 2 || (words[1] != "escape" && words[1] != "r"))
                    return false;
                EngineHost.KeyDown(words[1] == "r" ? KeyCode.R : KeyCode.Escape);
                Step();
                return true;
            case "rclick":
                EngineHost.MouseClick(1, new Vector2(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f));
                Step();
                return true;
            case "background":
                output.WriteLine("(the game is sent to the background and back)");
                EngineHost.ApplicationPause(true);
                Step();
                EngineHost.ApplicationPause(false);
                Step();
                return true;
            case "quit":
                Quit();
                return true;
        }
        return false;
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Mathf.Round(seconds / FrameTime) && !Ended; i++)
            Step();
    }

    /// <summary>
    /// A click (desktop) or a touch (Android) aimed through the camera at the named object; the
    /// game's own ray test decides what was hit.
    /// </summary>
    public bool Tap(string name)
    {
        var target = EngineHost.Find(name, false);
        if (target == null)
        {
            output.WriteLine("(nothing called '" + name + "' is on screen)");
            Step();
            return true;
        }
        var aim = target.collider != null ? target.collider.bounds.center : target.transform.position;
        var point = Camera.main.WorldToScreenPoint(aim);
        if (Android)
            EngineHost.Touch(new Vector2(point.x, point.y));
        else
            EngineHost.MouseClick(0, new Vector2(point.x, point.y));
        Step();
        return true;
    }

    public void Quit()
    {
        if (Ended)
            return;
        EngineHost.ApplicationQuit();
        Ended = true;
        output.WriteLine("(the game has ended)");
    }

    public void Step()
    {
        if (Ended)
            return;
        EngineHost.Frame(FrameTime);
        Observe();
        if (EngineHost.QuitRequested)
            Quit();
    }

    // A sound is heard if its source is not muted once the frame is over: the engine lets a
    // script unmute a source right after Play (PlayerHandler and ZombieHandler resume so).
    readonly List<(AudioSource source, AudioClip clip)> started = new List<(AudioSource, AudioClip)>();

    void OnSound(AudioSource source, AudioClip clip, bool oneShot) => started.Add((source, clip));

    /// <summary>
    /// Prints what changed on screen since the last frame.
    /// </summary>
    void Observe()
    {
        foreach (var (source, clip) in started)
            if (!source.mute)
                output.WriteLine((source == Scene.Music ? "music: " : "sound: ") + clip.name);
        started.Clear();
        if (LoopHandler.loopMainState != lastScreen)
        {
            lastScreen = LoopHandler.loopMainState;
            output.WriteLine("== " + (ScreenNames.TryGetValue(lastScreen, out var s) ? s : "SCREEN " + lastScreen) + " ==");
        }
        // What stays on screen for two frames is printed (a screen swap can flash the old one for a frame).
        var buttons = string.Join(", ", Scene.Buttons.Where(Tappable).Select(b => b.name).Distinct());
        if (buttons == seenButtons && buttons != lastButtons)
        {
            lastButtons = buttons;
            if (buttons.Length > 0)
                output.WriteLine("buttons: " + buttons);
        }
        seenButtons = buttons;
        // Copies made in play: the record line's distance text and the player's hat show too.
        if (EngineHost.Find("TextDist", false)?.GetComponent<TextMesh>() is TextMesh record && !Scene.Texts.Contains(record))
            Scene.Texts.Add(record);
        if (EngineHost.Find("hat", false)?.renderer is Renderer hat && !Scene.Pictures.Contains(hat))
            Scene.Pictures.Add(hat);
        foreach (var text in Scene.Texts)
        {
            bool shown = text != null && text.gameObject.activeInHierarchy && text.renderer.enabled && text.renderer.material.color.a > 0.05f
                && text.transform.lossyScale.x > 0.05f && text.renderer.isVisible;
            // A text that pops up again elsewhere (a score at each kill) is seen again.
            var now = shown ? text.text + "@" + text.transform.localPosition : null;
            seenTexts.TryGetValue(text, out var before);
            printedTexts.TryGetValue(text, out var printed);
            if (now != null && now == before && now != printed)
                output.WriteLine("text: " + text.text.Replace("\n", " "));
            printedTexts[text] = now == null ? null : now == before ? now : printed;
            seenTexts[text] = now;
        }
        foreach (var picture in Scene.Pictures)
        {
            bool shown = picture != null && picture.gameObject.activeInHierarchy && picture.enabled && picture.sharedMaterial.color.a > 0.05f;
            if (shown != shownPictures.Contains(picture))
            {
                output.WriteLine((shown ? "shown: " : "hidden: ") + picture.name);
                if (shown)
                    shownPictures.Add(picture);
                else
                    shownPictures.Remove(picture);
            }
        }
        if (StageHandler.currentStage != lastStage)
        {
            lastStage = StageHandler.currentStage;
            if (lastStage > 0)
                output.WriteLine("stage " + lastStage + ": theme " + Themes[StageHandler.envType] + Tilts[StageHandler.camAnimState]);
        }
        if (LoopHandler.loopMainState == LoopHandler.PLAY_STATE && StageHandler.stageState == StageHandler.UPDATING && !LoopHandler.gameInPause)
        {
            hudTimer += FrameTime;
            if (hudTimer >= 1f)
            {
                hudTimer = 0;
                output.WriteLine("hud: " + Scene.Loop.textPlayScore.text + " | " + Scene.Loop.textPlayDist.text + " | "
                    + ScoreHandler.coinsCollectedCount + " coins | " + Scene.Loop.textPlayerLevel.text);
            }
        }
    }

    /// <summary>
    /// A button can be tapped when it is on screen at a size a finger can hit.
    /// </summary>
    static bool Tappable(Renderer button)
    {
        if (!button.gameObject.activeInHierarchy || button.collider.bounds.size.x < 0.01f)
            return false;
        for (var t = button.transform; t != null; t = t.parent)
        {
            var transition = t.GetComponent<ScreenTransition>();
            if (transition != null && transition.state != ScreenTransition.NONE)
                return false;
        }
        return true;
    }
}
