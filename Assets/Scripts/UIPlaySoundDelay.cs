using UnityEngine;

/// <summary>
/// Plays audioClip delay seconds after Play, on this object's AudioSource, through a
/// PlayOneShotDelay that PlayOneShotDelay.isStop can cancel.
/// </summary>
public class UIPlaySoundDelay : MonoBehaviour {
	public AudioClip audioClip;
	[Range(0f, 1f)]
	public float volume = 1f;
	public float delay = 0f;

	public AudioSource Play () {
		AudioSource source = GetComponent<AudioSource> ();
		if (source == null) source = gameObject.AddComponent<AudioSource> ();
		PlayOneShotDelay player = new GameObject ("PlayOneShotDelay").AddComponent<PlayOneShotDelay> ();
		player.Set (source, audioClip, volume * NGUITools.soundVolume, delay);
		player.StartCoroutine ("PlayOneShot");
		return source;
	}
}
