// Stands in for the Unity engine's sound: nothing is heard; each play prints a line naming the clip
// and is recorded in AudioSource.plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioSpeakerMode { Stereo = 2 }

    public static class AudioSettings
    {
        public static AudioSpeakerMode speakerMode { get { return AudioSpeakerMode.Stereo; } }
    }

    public sealed class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public struct Played
        {
            public AudioSource source;
            public AudioClip clip;
            public float volumeScale;
            public bool oneShot;
        }

        // Every Play and PlayOneShot, in order, for tests to read.
        public static readonly List<Played> plays = new List<Played>();

        [System.NonSerialized] bool m_Playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        // Clips hold no sound (length 0), so only a looping source goes on playing.
        public bool isPlaying { get { return m_Playing && loop; } }
        public void Play()
        {
            m_Playing = true;
            Debug.Log("Sound: " + (clip ? clip.name : "none"));
            plays.Add(new Played { source = this, clip = clip, volumeScale = 1f });
        }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Debug.Log("Sound: " + (clip ? clip.name : "none"));
            plays.Add(new Played { source = this, clip = clip, volumeScale = volumeScale, oneShot = true });
        }
    }
}
