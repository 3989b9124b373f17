using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// A sound with its mixer group and volume, played at a point through a temporary AudioSource.
/// </summary>
[Serializable]
public class SoundClip
{
    public AudioClip sound;

    public AudioMixerGroup mixer;

    [Range(0, 1)] public float volume = 1;

    /// <summary>
    /// As AudioSource.PlayClipAtPoint, but routed to the mixer: a new object at the point holds the
    /// source and is destroyed when the clip ends.
    /// </summary>
    public void PlayAtPoint(Vector3 position)
    {
        if (!sound)
            return;

        var go = new GameObject("One shot audio");
        go.transform.position = position;
        var source = go.AddComponent<AudioSource>();
        source.clip = sound;
        source.outputAudioMixerGroup = mixer;
        source.volume = volume;
        source.spatialBlend = 1;
        source.Play();
        CoroutinesMananger.Start(DestroyWhenDone(go, sound.length));
    }

    static IEnumerator DestroyWhenDone(GameObject go, float seconds)
    {
        // Audio plays in real time, whatever the time scale.
        yield return new WaitForSecondsRealtime(seconds);
        if (go)
            UnityEngine.Object.Destroy(go);
    }
}
