// Plain stand-in of Unity's audio (AudioClip, AudioSource, AudioMixerGroup) and video (VideoPlayer, VideoClip): plays are recorded, nothing is heard or decoded.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Video;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public class VideoClip : Object
    {
        [SerializeField] uint m_Width;
        [SerializeField] uint m_Height;

        public uint width { get => m_Width; set => m_Width = value; }
        public uint height { get => m_Height; set => m_Height = value; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static readonly List<VideoPlayer> s_Players = new List<VideoPlayer>();

        [SerializeField] VideoClip m_Clip;
        [SerializeField] RenderTexture m_TargetTexture;
        [SerializeField] VideoRenderMode m_RenderMode;
        [SerializeField] bool m_PlayOnAwake = true;
        double m_Time;
        bool m_Prepared, m_Playing, m_AutoStarted;
        int m_PrepareFrame = -1;

        static VideoPlayer() => GraphicsHost.Hook();
        public VideoPlayer() { s_Players.Add(this); }

        public event EventHandler prepareCompleted;

        public VideoClip clip { get => m_Clip; set => m_Clip = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }
        public VideoRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool canSetTime => true;
        public bool isPrepared => m_Prepared;
        public bool isPlaying => m_Playing && m_Prepared;
        public double time { get => m_Time; set => m_Time = value; }

        // Preparation takes one frame: prepareCompleted is raised on the next one.
        public void Prepare()
        {
            if (!m_Prepared && m_PrepareFrame < 0) m_PrepareFrame = Time.frameCount;
        }

        public void Play() { m_Playing = true; Prepare(); }
        public void Stop() { m_Playing = m_Prepared = false; m_PrepareFrame = -1; m_Time = 0; }

        // Each frame: play on awake, finish preparations, advance the time of playing players.
        internal static void Tick()
        {
            s_Players.RemoveAll(p => !p);
            foreach (VideoPlayer p in s_Players.ToArray())
            {
                if (!p.isActiveAndEnabled) continue;
                if (p.m_PlayOnAwake && !p.m_AutoStarted && p.m_Clip) p.Play();
                p.m_AutoStarted = true;
                if (p.m_PrepareFrame >= 0 && Time.frameCount > p.m_PrepareFrame)
                {
                    p.m_PrepareFrame = -1;
                    p.m_Prepared = true;
                    try { p.prepareCompleted?.Invoke(p); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                else if (p.isPlaying)
                    p.m_Time += Time.unscaledDeltaTime;
            }
        }

        internal static void ResetStatics() => s_Players.Clear();
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        // Seconds; settable so hosts and tests can make clips of any length.
        public float length { get => m_Length; set => m_Length = value; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
    }

    // One recorded play: what, where, through which mixer group, how loud, and whether in 3D.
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
        // Every AudioSource.Play / PlayOneShot / PlayClipAtPoint, in order.
        public static List<PlayedSound> PlayedSounds { get; } = new List<PlayedSound>();
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] bool m_Loop;
        bool m_Playing;
        float m_End, m_OneShotEnd;

        static AudioSource() => GraphicsHost.Hook();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        // True for the clip's length in real time after a play (until Stop when looping).
        public bool isPlaying => isActiveAndEnabled && (m_Playing && (m_Loop || Time.unscaledTime < m_End) || Time.unscaledTime < m_OneShotEnd);

        public void Play()
        {
            if (!m_Clip) return;
            Record(m_Clip, m_Volume);
            m_Playing = true;
            m_End = Time.unscaledTime + m_Clip.length;
        }

        public void Stop() { m_Playing = false; m_OneShotEnd = 0; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!clip) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            Record(clip, m_Volume * volumeScale);
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.unscaledTime + clip.length);
        }

        void Record(AudioClip c, float v) =>
            UnityHost.PlayedSounds.Add(new PlayedSound { clip = c, position = transform.position, mixer = m_OutputAudioMixerGroup, volume = v, spatial = m_SpatialBlend > 0 });

        // As Unity: a "One shot audio" object at the point plays the clip in 3D and is destroyed when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1;
            source.volume = volume;
            source.Play();
            GraphicsHost.DestroyAfter(go, clip ? clip.length : 0);
        }
    }

    // The per-frame and reset hooks of this part of the stand-in, installed on first use of a type that needs them.
    internal static class GraphicsHost
    {
        static bool s_Hooked;
        static readonly List<(GameObject go, float end)> s_Doomed = new List<(GameObject, float)>();

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            UnityHost.OnRender += Frame;
            UnityHost.OnReset += Reset;
        }

        internal static void DestroyAfter(GameObject go, float seconds) => s_Doomed.Add((go, Time.unscaledTime + seconds));

        static void Frame()
        {
            VideoPlayer.Tick();
            Camera.RenderAll();
            foreach (var d in s_Doomed.ToArray())
                if (Time.unscaledTime >= d.end || !d.go)
                {
                    s_Doomed.Remove(d);
                    if (d.go) Object.Destroy(d.go);
                }
        }

        static void Reset()
        {
            s_Doomed.Clear();
            UnityHost.PlayedSounds.Clear();
            Gizmos.Drawn.Clear();
            Gizmos.color = Color.white;
            QualitySettings.shadowDistance = 150;
            RenderTexture.ResetStatics();
            VideoPlayer.ResetStatics();
        }
    }
}
