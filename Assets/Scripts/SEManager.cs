/*
 * Plays one-shot sounds. PlaySound drops a repeat of the same clip within the interval and scales
 * the volume by NGUI's sound volume. It then instantiates a player under the manager, with its own
 * AudioSource and SEPlayer, and sends it Play with the fade time. Play fades out any live player
 * using a clip of the same name, waits out the delay, and lets the clip run its length. After
 * that, or sooner if asked to fade, it fades out, stops, and destroys its object. Live players are
 * tracked in a static list that is cleared when the manager is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SEPlayerParam {
	public AudioClip clip;
	public float volume;
	public float pitch;
	public float delay;
	public float fadeout;

	public SEPlayerParam (AudioClip clip_, float volume_, float pitch_, float delay_, float fadeout_) {
		clip = clip_;
		volume = volume_;
		pitch = pitch_;
		delay = delay_;
		fadeout = fadeout_;
	}
}

[RequireComponent(typeof(AudioSource))]
public class SEPlayer : MonoBehaviour {
	AudioSource audioSource;
	bool isFadeout;

	/// <summary>
	/// Players currently inside Play, shared across all players; each one removes itself when it
	/// finishes.
	/// </summary>
	static List<SEPlayer> list = new List<SEPlayer>();

	public void SetAudioSource(AudioSource source) {
		audioSource = source;
	}

	public void FadeOut() {
		isFadeout = true;
	}

	public static void Clear() {
		list.Clear();
	}

	IEnumerator Play (SEPlayerParam param) {
		if ( audioSource == null )
			yield break;

		if ( list == null ) {
			list = new List<SEPlayer>();
		}
		isFadeout = false;
		// A newer play of a clip with the same name makes every older player of it fade out, so
		// overlapping repeats cut each other off.
		foreach ( SEPlayer player in list ) {
			if ( player.audioSource.clip.name == param.clip.name ) {
				player.FadeOut();
			}
		}
		list.Add ( this );

		audioSource.volume = param.volume;
		audioSource.pitch = param.pitch;
		audioSource.clip = param.clip;
		audioSource.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;

		float delay = param.delay;
		// The wait lasts the clip length plus 0.01 s, so playback can finish before Stop.
		float duration = param.clip.length + 0.01f;
		float release = param.fadeout;

		while ( delay > 0.0f && isFadeout == false ) {
			delay -= Time.deltaTime;
			yield return null;
		}
		if ( isFadeout == false ) {
			audioSource.Play();
		}

		while ( duration > 0.0f && isFadeout == false ) {
			duration -= Time.deltaTime;
			yield return null;
		}

		if ( isFadeout ) {
			if ( release > 0.033f ) {
				// The step is chosen so the volume falls to zero over about the release time.
				// Example: volume 0.5 and release 0.07 give a step of about 7.1 per second. A
				// release of 0.033 or less skips the ramp and mutes at once.
				float step = audioSource.volume / release;
				while ( release > 0.033f ) {
					float volume = audioSource.volume;
					volume = Mathf.Max ( volume - ( step * Time.deltaTime ), 0.0f );
					audioSource.volume = volume;
					release -= Time.deltaTime;
					yield return null;
				}
			}
			audioSource.volume = 0.0f;
		}

		audioSource.Stop();
		list.Remove( this );
		Destroy( this.gameObject );
	}
}

public class SEManager : MonoBehaviour {
	public GameObject prefabSEPlayer;
	public float fadeout = 0.07f;
	public float interval = 0.1f;
	
	private static float mLastTimestamp = 0f;
	private static AudioClip mLastClip;
	private static SEManager mInstance;
	public static SEManager sharedInstance {
		get {
			if ( mInstance == null )
			{
				mInstance = FindObjectOfType<SEManager>();
			}
			return mInstance;
		}
	}
	
	public static AudioSource PlaySound ( AudioClip clip, float volume, float pitch ) {
		float time = Time.time;

		// Example: with an interval of 0.1, the same clip at 1.00 s and again at 1.05 s returns
		// null the second time. A different clip always passes.
		if ( mLastClip == clip && mLastTimestamp + sharedInstance.interval > time ) {
			return null;
		}
		mLastClip = clip;
		mLastTimestamp = time;

		volume *= NGUITools.soundVolume;
		AudioSource retVal = null;
		
		// A null clip, or a volume of 0.01 or less after scaling, spawns nothing and returns null.
		// It still counts as the last play for the throttle above.
		if ( clip != null && volume > 0.01f ) {
            // prefab の生成
			GameObject go = GameObject.Instantiate( sharedInstance.prefabSEPlayer ) as GameObject;
			go.transform.parent = sharedInstance.transform;
			
			// コンポーネントは生成したものに付けてあげる
			retVal = go.AddComponent<AudioSource>();
			SEPlayer player = go.AddComponent<SEPlayer>();
			player.SetAudioSource ( retVal );
            
			SEPlayerParam param = new SEPlayerParam ( clip, volume, pitch, 0f, sharedInstance.fadeout );
			player.SendMessage("Play", param);
		}
		
		return retVal;
	}

	private void OnDisable() {
		// Empties the shared player list whenever the manager is disabled.
		SEPlayer.Clear();
	}
}
