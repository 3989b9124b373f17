// Plain stand-in of Unity's Animator (parameters kept), audio and video: plays are recorded, nothing is heard or decoded.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Audio;
using UnityEngine.Video;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Video
{
    /// <summary>
    /// Only RenderTexture is defined in this stub, while Unity's enum also has camera-plane,
    /// material-override and API-only modes.
    /// </summary>
    public enum VideoRenderMode { RenderTexture = 2 }

    public class VideoClip : Object { public uint width, height; }

    // Plays on awake when it has a clip: prepared on the next frame (prepareCompleted), then its time runs.
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public RenderTexture targetTexture;
        public VideoRenderMode renderMode;
        public double time;
        int m_Prepare = -1; // -1: not seen yet; -2: prepared; else the frame preparing began (int.MaxValue: never)

        static VideoPlayer() => GraphicsHost.Hook();

        public event EventHandler prepareCompleted;
        /// <summary>
        /// Always true in this stub, unlike Unity, where whether time can be set depends on the
        /// video source and platform.
        /// </summary>
        public bool canSetTime => true;

        internal static void Tick()
        {
            foreach (VideoPlayer p in FindObjectsOfType<VideoPlayer>())
            {
                if (!p.enabled) continue;
                if (p.m_Prepare == -2)
                    p.time += Time.unscaledDeltaTime;
                else if (p.m_Prepare == -1)
                    p.m_Prepare = p.clip ? Time.frameCount : int.MaxValue;
                else if (Time.frameCount > p.m_Prepare)
                {
                    p.m_Prepare = -2;
                    try { p.prepareCompleted?.Invoke(p); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();

        public List<string> firedTriggers { get; } = new List<string>();

        // CRC-32 of the UTF-8 name, as Unity's parameter and state ids.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            s_Names[(int)~crc] = name;
            return (int)~crc;
        }

        /// <summary>
        /// Any name is stored here, while Unity logs a warning and keeps nothing when the
        /// controller has no parameter of that name.
        /// </summary>
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(StringToHash(name), out bool v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        // A trigger stays set (GetBool gives true); nothing consumes it.
        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
            firedTriggers.Add(s_Names.TryGetValue(id, out string name) ? name : id.ToString());
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int m_FullPathHash, m_ShortNameHash;

        // For hosts and tests: a state named "Layer.State" or "State" (then in "Base Layer").
        public AnimatorStateInfo(string name, float normalizedTime)
        {
            string full = name.Contains(".") ? name : "Base Layer." + name;
            m_FullPathHash = Animator.StringToHash(full);
            m_ShortNameHash = Animator.StringToHash(full.Substring(full.LastIndexOf('.') + 1));
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }
        public bool IsName(string name) => Animator.StringToHash(name) is int h && (h == m_FullPathHash || h == m_ShortNameHash);
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public struct PlayedSound
    {
        public AudioClip clip;
        public Vector3 position;
        public AudioMixerGroup mixer;
        public float volume;
        public bool spatial;
    }

    public static partial class UnityHost
    {
        public static List<PlayedSound> PlayedSounds { get; } = new List<PlayedSound>();
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public AudioMixerGroup outputAudioMixerGroup;
        public float spatialBlend;
        [SerializeField] float m_Volume = 1;

        static AudioSource() => GraphicsHost.Hook();

        /// <summary>
        /// This stub's volume can only be written, unlike Unity's, which can also be read.
        /// </summary>
        public float volume { set => m_Volume = Mathf.Clamp01(value); }

        public void Play() { if (clip) Record(clip, m_Volume); }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (!clip) Debug.LogError("PlayOneShot was called with a null AudioClip.");
            else Record(clip, m_Volume * volumeScale);
        }

        void Record(AudioClip clip, float volume) =>
            UnityHost.PlayedSounds.Add(new PlayedSound { clip = clip, position = transform.position, mixer = outputAudioMixerGroup, volume = volume, spatial = spatialBlend > 0 });

        // As Unity: a "One shot audio" object at the point plays the clip in 3D and is destroyed when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1;
            source.Play();
            GraphicsHost.s_Doomed.Add((go, Time.unscaledTime + (clip ? clip.length : 0)));
        }
    }

    // Per-frame and reset hooks, installed on first use of a type that needs them.
    internal static class GraphicsHost
    {
        internal static readonly List<(GameObject go, float end)> s_Doomed = new List<(GameObject, float)>();

        static GraphicsHost()
        {
            UnityHost.OnRender += Frame;
            UnityHost.OnReset += Reset;
        }

        internal static void Hook() { }

        static void Frame()
        {
            VideoPlayer.Tick();
            foreach (Camera c in Object.FindObjectsOfType<Camera>())
                if (c && c.enabled) c.Render();
            foreach (var d in s_Doomed.FindAll(d => Time.unscaledTime >= d.end))
            {
                s_Doomed.Remove(d);
                Object.Destroy(d.go);
            }
        }

        static void Reset()
        {
            s_Doomed.Clear();
            UnityHost.PlayedSounds.Clear();
            Gizmos.Drawn.Clear();
            Gizmos.color = Color.white;
            QualitySettings.shadowDistance = 150;
            RenderTexture.active = null;
        }
    }
}
