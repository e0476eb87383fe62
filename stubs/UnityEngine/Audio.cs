// Part of a plain stand-in for the Unity engine: audio clips and sources. Nothing is heard: what plays is
// reported to the host (EngineHost.SoundStarted), and a source keeps its playing state in game time.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }
        internal AudioClip(string name, float length) { this.name = name; this.length = length; }
        /// <summary>A silent clip of the given length, for the host's scene.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(name, (float)lengthSamples / frequency);
    }

    public class AudioSource : Behaviour
    {
        AudioClip source;
        float vol = 1f;
        public bool mute, loop, playOnAwake = true;
        [NonSerialized] bool playing, paused;
        [NonSerialized] double startedAt, playedBefore;

        /// <summary>A new clip stops the source.</summary>
        public AudioClip clip
        {
            get => source;
            set { if (value != source) { Stop(); source = value; } }
        }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        double Elapsed => playedBefore + (playing ? Time.now - startedAt : 0);
        /// <summary>Playing until its clip's length has passed (for ever when looping).</summary>
        public bool isPlaying => playing && (loop || source is null || Elapsed < source.length);
        /// <summary>The engine plays nothing on a disabled source or an inactive object.</summary>
        bool CanPlay => !dead && enabled && go.activeInHierarchy;

        /// <summary>Plays the clip from the start, or resumes it after Pause.</summary>
        public void Play()
        {
            if (!CanPlay || source is null) return;
            if (!paused) playedBefore = 0;
            paused = false;
            playing = true;
            startedAt = Time.now;
            EngineHost.SoundStarted?.Invoke(this, source, false);
        }
        public void Pause()
        {
            if (!isPlaying) return;
            playedBefore = Elapsed;
            playing = false;
            paused = true;
        }
        public void Stop()
        {
            playing = paused = false;
            playedBefore = 0;
        }
        public void PlayOneShot(AudioClip clip)
        {
            if (CanPlay && !(clip is null)) EngineHost.SoundStarted?.Invoke(this, clip, true);
        }

        /// <summary>Play on awake: each time the source becomes enabled on an active object, as the engine does.</summary>
        internal override void Activated() { if (playOnAwake) Play(); }
        internal override void Deactivated() => Stop();
    }
}
