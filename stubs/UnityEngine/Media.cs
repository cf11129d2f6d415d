// Stand-in for the Unity engine's audio and animator components (UnityEngine), for running the game's scripts without Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    // Plays nothing; every clip started is added to playedClips, in order.
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;
        public bool mute;
        [System.NonSerialized] public List<AudioClip> playedClips = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!CanPlay())
                return;
            isPlaying = clip != null;
            if (clip != null)
                playedClips.Add(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip)
        {
            if (CanPlay() && clip != null)
                playedClips.Add(clip);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled)
                return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }
    }

    // Runs no animation; keeps the parameters set, and the triggers in the order they were set.
    public class Animator : Behaviour
    {
        [System.NonSerialized] public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [System.NonSerialized] public List<string> triggers = new List<string>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetTrigger(string name) { triggers.Add(name); }
    }
}
