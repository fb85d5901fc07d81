// Stand-in for UnityEngine's audio (AudioSource, AudioClip, Audio.AudioMixer): nothing sounds; plays are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        [System.NonSerialized] List<(AudioClip clip, float volumeScale)> playedList;

        /// <summary>Not Unity API: every clip this source started (Play, PlayOneShot, re-enable with playOnAwake), oldest first.</summary>
        public List<(AudioClip clip, float volumeScale)> played { get { return playedList ?? (playedList = new List<(AudioClip, float)>()); } }

        // As in Unity, enabling a playOnAwake source starts its clip again.
        public new bool enabled
        {
            get { return base.enabled; }
            set
            {
                bool was = base.enabled;
                base.enabled = value;
                if (value && !was && playOnAwake) Play();
            }
        }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            played.Add((clip, 1f));
        }

        public void Stop() { }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            played.Add((clip, volumeScale));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}
