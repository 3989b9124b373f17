using UnityEngine;

namespace Shell
{
    /// <summary>
    /// Fire-and-forget sounds.
    /// </summary>
    public static class Sonorize2D
    {
        private static AudioSource _source;

        /// <summary>
        /// Plays the clip as a 2D sound (an AudioSource's default spatial blend) at that volume.
        /// </summary>
        public static void Play(AudioClip clip, float volume)
        {
            if (!clip)
            {
                return;
            }

            // One source kept across scenes; made again when it was destroyed.
            if (!_source)
            {
                var go = new GameObject("Sonorize2D");
                Object.DontDestroyOnLoad(go);
                _source = go.AddComponent<AudioSource>();
            }
            _source.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// Plays the clip as a 3D sound at that world position.
        /// </summary>
        public static void Play3D(AudioClip clip, Vector3 position)
        {
            if (clip)
            {
                AudioSource.PlayClipAtPoint(clip, position);
            }
        }
    }
}
