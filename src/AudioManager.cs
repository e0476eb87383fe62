/*
 * Plays the game's background music and one-shot sound effects through two AudioSources held in
 * static fields, so any code can call the static methods once an instance has run Awake. Clips are
 * loaded from Resources in two groups, menu and in-game, by the Load methods and dropped by the
 * matching Unload methods; the button clips stay loaded once set. A music change is requested by
 * setting fadeState, and Update carries it out frame by frame: it fades out, swaps in the clip
 * named by currentMusic, then pauses, stops or fades back in. Sound effects are picked by integer
 * id and played at once.
 */
using UnityEngine;

[System.Serializable]
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Music ids, sound-effect ids and fade states are separate sets whose values overlap
	/// (INGAME_MUSIC, UI_BUTTON_SP_PRESSED and MUSIC_FADE_OUT_THEN_PLAY are all 1), so a value must
	/// only be compared against constants of its own set.
	/// </summary>
	[System.NonSerialized]
	public static int MENU_MUSIC = 0;
	[System.NonSerialized]
	public static int INGAME_MUSIC = 1;
	
	[System.NonSerialized]
	public static int UI_BUTTON_PRESSED = 0;
	[System.NonSerialized]
	public static int UI_BUTTON_SP_PRESSED = 1;
	[System.NonSerialized]
	public static int UI_PAUSE = 2;
	[System.NonSerialized]
	public static int UI_SHOW_TITLE = 3;
	[System.NonSerialized]
	public static int UI_TOUCH_TO_START = 4;
	[System.NonSerialized]
	public static int UI_CLEAR_DATA = 5;
	[System.NonSerialized]
	public static int UI_MISSION_COMPLETE = 6;
	[System.NonSerialized]
	public static int SCYTHE_BASIC_ATK = 7;
	[System.NonSerialized]
	public static int SCYTHE_SPECIAL_ATK = 8;
	[System.NonSerialized]
	public static int KILL_PUMPKIN = 9;
	[System.NonSerialized]
	public static int KILL_ZOMBIE = 10;
	[System.NonSerialized]
	public static int BONUS_MAGNET = 11;
	[System.NonSerialized]
	public static int BONUS_STAR = 12;
	[System.NonSerialized]
	public static int BONUS_CROW = 13;
	[System.NonSerialized]
	public static int BONUS_COIN = 14;
	[System.NonSerialized]
	public static int QCUBE_HIT = 15;
	[System.NonSerialized]
	public static int PLAYER_JUMP = 16;
	[System.NonSerialized]
	public static int PLAYER_DEATH = 17;
	[System.NonSerialized]
	public static int ROCK_RISE = 18;
	[System.NonSerialized]
	public static int FORK_RISE = 19;
	[System.NonSerialized]
	public static int DESCENDING_SOUL = 20;
	/// <summary>
	/// Shared marker for no music and no fade; it is distinct from MUSIC_FADE_IN, which is 0.
	/// </summary>
	[System.NonSerialized]
	public static int NONE = -1;
	[System.NonSerialized]
	public static int MUSIC_FADE_OUT_THEN_PLAY = 1;
	[System.NonSerialized]
	public static int MUSIC_FADE_OUT_THEN_PAUSE = 2;
	[System.NonSerialized]
	public static int MUSIC_FADE_OUT_THEN_STOP = 3;
	[System.NonSerialized]
	public static int MUSIC_FADE_IN = 0;
	
	/// <summary>
	/// Cap, in seconds, that buttonTimer counts up to in Update.
	/// </summary>
	[System.NonSerialized]
	public static float BUTTON_SFX_TTL = 0.25f;
	
	public AudioSource ASMusic;
	public AudioSource ASSounds;
	
	/// <summary>
	/// Current step of the music state machine that Update drives; NONE means idle.
	/// </summary>
	[System.NonSerialized]
	public static int fadeState = AudioManager.NONE;
	/// <summary>
	/// Clip to put on the music source when the next fade-out, or an immediate pause or stop, ends;
	/// NONE keeps the clip already there.
	/// </summary>
	[System.NonSerialized]
	private static int currentMusic = AudioManager.NONE;

	[System.NonSerialized]
	private static AudioSource aSourceMusic;
	[System.NonSerialized]
	private static AudioSource aSourceSounds;
	
	[System.NonSerialized]
	private static AudioClip menuMusicClip;
	[System.NonSerialized]
	private static AudioClip inGameMusicClip;
	
	//FXs
	[System.NonSerialized]
	private static AudioClip uiButtonPressedSFX;
	[System.NonSerialized]
	private static AudioClip uiButtonSpPressedSFX;
	[System.NonSerialized]
	private static AudioClip uiPauseSFX;
	[System.NonSerialized]
	private static AudioClip uiShowTitleSFX;
	[System.NonSerialized]
	private static AudioClip uiTouchToStartSFX;
	[System.NonSerialized]
	private static AudioClip uiClearDataSFX;
	[System.NonSerialized]
	private static AudioClip uiMissionCompleteSFX;
	[System.NonSerialized]
	private static AudioClip scytheBasicAtkSFX;
	[System.NonSerialized]
	private static AudioClip scytheSpecialAtkSFX;
	[System.NonSerialized]
	private static AudioClip killPumpkinSFX;
	[System.NonSerialized]
	private static AudioClip killZombieSFX;
	[System.NonSerialized]
	private static AudioClip bonusMagnetSFX;
	[System.NonSerialized]
	private static AudioClip bonusStarSFX;
	[System.NonSerialized]
	private static AudioClip bonusCrowSFX;
	[System.NonSerialized]
	private static AudioClip bonusCoinSFX;
	[System.NonSerialized]
	private static AudioClip qcubeSFX;
	[System.NonSerialized]
	private static AudioClip playerJumpSFX;
	[System.NonSerialized]
	private static AudioClip playerDeathSFX;
	[System.NonSerialized]
	private static AudioClip rockRiseSFX;
	[System.NonSerialized]
	private static AudioClip forkRiseSFX;
	[System.NonSerialized]
	private static AudioClip descendingSoulSFX;
	
	/// <summary>
	/// Fade-in target, taken from the music source's volume in Awake.
	/// </summary>
	[System.NonSerialized]
	private static float defaultMusicVolume = 1.0f;
	/// <summary>
	/// -1 marks the timer idle; any other value counts up in Update until it reaches
	/// BUTTON_SFX_TTL.
	/// </summary>
	[System.NonSerialized]
	private static float buttonTimer = -1;
	
	public new void Awake()
	{
		// Static fields outlive the scene, so each new instance clears the music state left by the
		// last one before taking over the sources.
		fadeState = AudioManager.NONE;
		currentMusic = AudioManager.NONE;
		
		aSourceMusic = ASMusic;
		aSourceSounds = ASSounds;
		
		defaultMusicVolume = aSourceMusic.volume;
	}
	
	public static void LoadMenuAssets()
	{
		// The button clips are only loaded when missing, and neither Unload method clears them, so
		// they stay shared between menu and game.
		if(uiButtonPressedSFX == null)
			uiButtonPressedSFX = (AudioClip)Resources.Load("Audio/SFX/ui_button_pressed");
		if(uiButtonSpPressedSFX == null)
			uiButtonSpPressedSFX = (AudioClip)Resources.Load("Audio/SFX/ui_button_special_pressed");
		menuMusicClip = (AudioClip)Resources.Load("Audio/menu_theme_loop");
		uiShowTitleSFX = (AudioClip)Resources.Load("Audio/SFX/ui_show_title");
		// Touch-to-start and clear-data play the same clip as the title.
		uiTouchToStartSFX = uiShowTitleSFX;
		uiClearDataSFX = uiShowTitleSFX;
	}
	
	public static void LoadInGameAssets()
	{
		int chance = UnityEngine.Random.Range(1, 101);
 
		if(chance <= 100)     inGameMusicClip = (AudioClip)Resources.Load("Audio/boogie_de_paris_60_loop");
		
		if(uiButtonPressedSFX == null)
			uiButtonPressedSFX = (AudioClip)Resources.Load("Audio/SFX/ui_button_pressed");
		if(uiButtonSpPressedSFX == null)
			uiButtonSpPressedSFX = (AudioClip)Resources.Load("Audio/SFX/ui_button_special_pressed");
		
		uiPauseSFX = (AudioClip)Resources.Load("Audio/SFX/ui_show_title");
		// Reuses the button clip, which the checks above have just made sure is loaded.
		uiMissionCompleteSFX = uiButtonPressedSFX;
		scytheBasicAtkSFX = (AudioClip)Resources.Load("Audio/SFX/scythe_basic");
		scytheSpecialAtkSFX = (AudioClip)Resources.Load("Audio/SFX/scythe_special");
		killPumpkinSFX = (AudioClip)Resources.Load("Audio/SFX/kill_pumpkin");
		killZombieSFX = (AudioClip)Resources.Load("Audio/SFX/kill_pumpkin");
		bonusMagnetSFX = (AudioClip)Resources.Load("Audio/SFX/bonus_magnet");
		bonusStarSFX = (AudioClip)Resources.Load("Audio/SFX/bonus_star");
		bonusCrowSFX = (AudioClip)Resources.Load("Audio/SFX/bonus_crow");
		bonusCoinSFX = (AudioClip)Resources.Load("Audio/SFX/bonus_coin");
		qcubeSFX = (AudioClip)Resources.Load("Audio/SFX/qcube_hit");
		playerJumpSFX = (AudioClip)Resources.Load("Audio/SFX/player_jump");
		playerDeathSFX = (AudioClip)Resources.Load("Audio/SFX/player_death");
		rockRiseSFX = (AudioClip)Resources.Load("Audio/SFX/rock_rise");
		forkRiseSFX = (AudioClip)Resources.Load("Audio/SFX/fork_rise");
		descendingSoulSFX = (AudioClip)Resources.Load("Audio/SFX/descending_soul");
    }
	
	public static void UnloadMenuAssets()
	{
		// Only drops the references to the menu clips; the button clips are kept, and a music
		// source already holding the menu clip keeps it.
		menuMusicClip = null;
		
		uiShowTitleSFX = null;
		uiTouchToStartSFX = null;
		uiClearDataSFX = null;
		
		buttonTimer = -1;
	}
	
	public static void UnloadInGameAssets()
	{
		inGameMusicClip = null;
		
		uiPauseSFX = null;
		uiMissionCompleteSFX = null;
		scytheBasicAtkSFX = null;
		scytheSpecialAtkSFX = null;
		killPumpkinSFX = null;
		killZombieSFX = null;
		bonusMagnetSFX = null;
		bonusStarSFX = null;
		bonusCrowSFX = null;
		bonusCoinSFX = null;
		qcubeSFX = null;
		playerJumpSFX = null;
		playerDeathSFX = null;
		rockRiseSFX = null;
		forkRiseSFX = null;
		descendingSoulSFX = null;	
		
		buttonTimer = -1;
	}
	
	public void Update()
	{
		// While paused, the whole update is skipped unless a fade is running, so a fade started by
		// PauseMusic still finishes; a pending jump sound waits until play resumes.
		if(LoopHandler.gameInPause && fadeState == AudioManager.NONE)
			return;		
		
		float deltaTime = Time.deltaTime;
		
		// Caps the step at 1/16 s so one long frame cannot drop or raise the volume in a single
		// jump.
		if(deltaTime > 0.0625f)
			deltaTime = 0.0625f;
		
		//Music fading
		if(fadeState == AudioManager.MUSIC_FADE_OUT_THEN_PLAY)
		{
			// Falls at 2 per second: from volume 1 it reaches 0 after 0.5 s, or after 8 frames at
			// the capped step.
			aSourceMusic.volume -= (deltaTime * 2);
			
			if(aSourceMusic.volume <= 0)
			{
				aSourceMusic.volume = 0;
				fadeState = AudioManager.MUSIC_FADE_IN;
				
				// Swaps in the requested clip only at silence; with currentMusic NONE the old clip
				// stays and is simply faded back in.
				if(currentMusic != AudioManager.NONE)
				{
					if(currentMusic == AudioManager.MENU_MUSIC)
						aSourceMusic.clip = menuMusicClip;
					else
					if(currentMusic == AudioManager.INGAME_MUSIC)
						aSourceMusic.clip = inGameMusicClip;
				}
				
				// The state has already moved to MUSIC_FADE_IN, so the volume still rises when
				// music is disabled; only the call to Play waits on enableMusic.
				if(LoopHandler.enableMusic == 1 && !aSourceMusic.isPlaying)
					aSourceMusic.Play();
			}
		}
		else
		if(fadeState == AudioManager.MUSIC_FADE_OUT_THEN_PAUSE)
		{
			// Pause and stop fade twice as fast as a change of track, at 4 per second: about 0.25
			// s from volume 1.
			aSourceMusic.volume -= (deltaTime * 4);
			
			if(aSourceMusic.volume <= 0)
			{
				aSourceMusic.volume = 0;
				// Ends idle rather than fading in, with the volume left at 0; a later PlayMusic
				// rises from there.
				fadeState = AudioManager.NONE;
				
				if(currentMusic != AudioManager.NONE)
				{
					if(currentMusic == AudioManager.MENU_MUSIC)
						aSourceMusic.clip = menuMusicClip;
					else
					if(currentMusic == AudioManager.INGAME_MUSIC)
						aSourceMusic.clip = inGameMusicClip;
				}
				
				if(aSourceMusic.isPlaying)
					aSourceMusic.Pause();
			}
		}
		else
		if(fadeState == AudioManager.MUSIC_FADE_OUT_THEN_STOP)
		{			
			aSourceMusic.volume -= (deltaTime * 4);
			
			if(aSourceMusic.volume <= 0)
			{
				aSourceMusic.volume = 0;
				fadeState = AudioManager.NONE;
				
				if(currentMusic != AudioManager.NONE)
				{
					if(currentMusic == AudioManager.MENU_MUSIC)
						aSourceMusic.clip = menuMusicClip;
					else
					if(currentMusic == AudioManager.INGAME_MUSIC)
						aSourceMusic.clip = inGameMusicClip;
				}
				
				if(aSourceMusic.isPlaying)
					aSourceMusic.Stop();
			}
		}
		else
		if(fadeState == AudioManager.MUSIC_FADE_IN)
		{
			// Rises at 2 per second up to defaultMusicVolume; for example, a target of 0.8 is
			// reached after 0.4 s from silence.
			aSourceMusic.volume += (deltaTime * 2);
			
			if(aSourceMusic.volume >= defaultMusicVolume)
			{
				aSourceMusic.volume = defaultMusicVolume;
				fadeState = AudioManager.NONE;
				
				// Checked again here so that music enabled during the fade-in still starts.
				if(LoopHandler.enableMusic == 1 && !aSourceMusic.isPlaying)
					aSourceMusic.Play();
			}
		}	
		
		//Menu Button atraso de sons em update
		if(buttonTimer != -1)
		if(buttonTimer < BUTTON_SFX_TTL)
			buttonTimer += deltaTime;
		
		// The flag is set outside this class; clearing it right after playing gives one jump sound
		// per request.
		if(PlayerInput.needJumpSfx)
		{
			PlaySoundFX(AudioManager.PLAYER_JUMP);
			PlayerInput.needJumpSfx = false;
		}
	}
	
	//Music
	public static void PlayMusic(int music)
	{
		// A different clip is queued through currentMusic; the same clip sets currentMusic to NONE
		// so the source fades out and back in on its current clip. If the menu clip was never
		// loaded and the source has no clip, both are null and compare equal, so the fade runs
		// with nothing to swap in.
		if(music == AudioManager.MENU_MUSIC)
		{
			if(aSourceMusic.clip != menuMusicClip)
			{
				fadeState = AudioManager.MUSIC_FADE_OUT_THEN_PLAY;
				currentMusic = music;
			}
			else
			{
				fadeState = AudioManager.MUSIC_FADE_OUT_THEN_PLAY;
				currentMusic = AudioManager.NONE;
			}
		}
		else
		if(music == AudioManager.INGAME_MUSIC)
		{
			if(aSourceMusic.clip != inGameMusicClip)
			{
				fadeState = AudioManager.MUSIC_FADE_OUT_THEN_PLAY;
				currentMusic = music;
			}
			else
			if(!LoopHandler.gameInPause)
			{
				fadeState = AudioManager.MUSIC_FADE_OUT_THEN_PLAY;
				currentMusic = AudioManager.NONE;
			}
		}
	}
	
	public static void PauseMusic()
	{
		// Only requests the fade; Update does the work, so the source keeps playing until the
		// volume reaches 0.
		fadeState = AudioManager.MUSIC_FADE_OUT_THEN_PAUSE;
	}
	
	public static void StopMusic()
	{
		fadeState = AudioManager.MUSIC_FADE_OUT_THEN_STOP;
	}
	
	public static void PauseMusicNow()
	{
		// Immediate form of the pause fade, with the same clip swap and the volume left at 0. A
		// later PlayMusic finds the volume already at 0, swaps on its first Update and goes
		// straight to fading in.
		aSourceMusic.volume = 0;
		fadeState = AudioManager.NONE;
		
		if(currentMusic != AudioManager.NONE)
		{
			if(currentMusic == AudioManager.MENU_MUSIC)
				aSourceMusic.clip = menuMusicClip;
			else
			if(currentMusic == AudioManager.INGAME_MUSIC)
				aSourceMusic.clip = inGameMusicClip;
		}
		
		if(aSourceMusic.isPlaying)
			aSourceMusic.Pause();
	}
	
	public static void StopMusicNow()
	{
		// Like PauseMusicNow but stops, so the next Play starts the clip from its beginning.
		aSourceMusic.volume = 0;
		fadeState = AudioManager.NONE;
		
		if(currentMusic != AudioManager.NONE)
		{
			if(currentMusic == AudioManager.MENU_MUSIC)
				aSourceMusic.clip = menuMusicClip;
			else
			if(currentMusic == AudioManager.INGAME_MUSIC)
				aSourceMusic.clip = inGameMusicClip;
		}
		
		if(aSourceMusic.isPlaying)
			aSourceMusic.Stop();
	}
	
	//FXs
	public static void PlaySoundFX(int sfx)
	{
		// A value of 0 mutes every effect; ids outside the list fall through and play nothing.
		if(LoopHandler.enableSound == 0)
			return;
		
		// Each clip is set only by its group's Load call, so menu ids need LoadMenuAssets and
		// in-game ids need LoadInGameAssets first.
		if(sfx == AudioManager.UI_BUTTON_PRESSED)
		{
			aSourceSounds.PlayOneShot(uiButtonPressedSFX);
		}
		else
		if(sfx == AudioManager.UI_BUTTON_SP_PRESSED)
		{
			aSourceSounds.PlayOneShot(uiButtonSpPressedSFX);
		}
		else
		if(sfx == AudioManager.UI_PAUSE)
			aSourceSounds.PlayOneShot(uiPauseSFX);
		else
		if(sfx == AudioManager.UI_SHOW_TITLE)
			aSourceSounds.PlayOneShot(uiShowTitleSFX);
		else
		if(sfx == AudioManager.UI_TOUCH_TO_START)
			aSourceSounds.PlayOneShot(uiTouchToStartSFX);
		else
		if(sfx == AudioManager.UI_CLEAR_DATA)
			aSourceSounds.PlayOneShot(uiClearDataSFX);
		else
		if(sfx == AudioManager.UI_MISSION_COMPLETE)
			aSourceSounds.PlayOneShot(uiMissionCompleteSFX);
		else
		if(sfx == AudioManager.SCYTHE_BASIC_ATK)
			aSourceSounds.PlayOneShot(scytheBasicAtkSFX);
		else
		if(sfx == AudioManager.SCYTHE_SPECIAL_ATK)
			aSourceSounds.PlayOneShot(scytheSpecialAtkSFX);
		else
		if(sfx == AudioManager.KILL_PUMPKIN)
			aSourceSounds.PlayOneShot(killPumpkinSFX);
		else
		if(sfx == AudioManager.KILL_ZOMBIE)
			aSourceSounds.PlayOneShot(killZombieSFX);
		else
		if(sfx == AudioManager.BONUS_MAGNET)
			aSourceSounds.PlayOneShot(bonusMagnetSFX);
		else
		if(sfx == AudioManager.BONUS_STAR)
			aSourceSounds.PlayOneShot(bonusStarSFX);
		else
		if(sfx == AudioManager.BONUS_CROW)
			aSourceSounds.PlayOneShot(bonusCrowSFX);
		else
		if(sfx == AudioManager.BONUS_COIN)
			aSourceSounds.PlayOneShot(bonusCoinSFX);
		else
		if(sfx == AudioManager.QCUBE_HIT)
			aSourceSounds.PlayOneShot(qcubeSFX);
		else
		if(sfx == AudioManager.PLAYER_JUMP)
			aSourceSounds.PlayOneShot(playerJumpSFX);
		else
		if(sfx == AudioManager.PLAYER_DEATH)
			aSourceSounds.PlayOneShot(playerDeathSFX);
		else
		if(sfx == AudioManager.ROCK_RISE)
			aSourceSounds.PlayOneShot(rockRiseSFX);
		else
		if(sfx == AudioManager.FORK_RISE)
			aSourceSounds.PlayOneShot(forkRiseSFX);
		else
		if(sfx == AudioManager.DESCENDING_SOUL)
			aSourceSounds.PlayOneShot(descendingSoulSFX);
	}
}
