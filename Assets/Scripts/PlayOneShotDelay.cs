/*
 * Waits a per-instance delay, then plays one clip through the given source and destroys its own
 * GameObject, skipping playback if the shared static stop flag is raised.
 */
using UnityEngine;
using System.Collections;

public class PlayOneShotDelay : MonoBehaviour
{
    public static bool isStop = false;

    public AudioSource source;
    public AudioClip clip;
    public float volume;

    public float delay;


    public void Set(AudioSource source_, AudioClip clip_, float volume_, float delay_)
    {
        source = source_;
        clip = clip_;
        volume = volume_; 
        delay = delay_;

        // Resetting the static flag re-enables every instance.
        isStop = false;
    }

    IEnumerator PlayOneShot()
    {
        while (delay > 0 && isStop == false)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
		
		if (isStop == false)
	        source.PlayOneShot(clip, volume);

        Destroy(gameObject);
    }
}
