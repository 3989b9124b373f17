/*
 * Extension methods that play one randomly chosen clip from an array, either at the main camera's
 * position or at a given point, with an optional mixer group. An empty array plays nothing.
 */
using UnityEngine;
using UnityEngine.Audio;

public static class AudioExtensions
{
	#region Play Random Clip

	public static void PickOneAndPlay(this AudioClip[] array)
	{
		PickOneAndPlay(array, Camera.main.transform.position);
	}
	
	public static void PickOneAndPlay(this AudioClip[] array, AudioMixerGroup mixer)
	{
		PickOneAndPlay(array, Camera.main.transform.position, mixer);
	}

	public static void PickOneAndPlay(this AudioClip[] array, Vector3 point)
	{
		if (array.Length == 0) return;
		// Random.Range with int arguments excludes the upper bound, so for a 3-clip array the
		// index is 0, 1 or 2.
		AudioSource.PlayClipAtPoint(array[Random.Range(0, array.Length)], point);
	}

	public static void PickOneAndPlay(this AudioClip[] array, Vector3 point, AudioMixerGroup mixer)
	{
		if (array.Length == 0) return;
		SoundClip sc = new SoundClip();
		sc.sound = array.RandomElement();
		sc.mixer = mixer;
		sc.volume = 1;
		sc.PlayAtPoint(point);
	}

	#endregion
}
