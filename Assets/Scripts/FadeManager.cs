/*
 * A persistent full-screen cover whose UIPanel alpha one coroutine at a time drives toward 0 or 1.
 * The LoadLevel variants fade out, change scene, and fade back in only when asked.
 */
using UnityEngine;
using System.Collections;

// 全画面カバーのアルファでフェードする（シーンをまたいで常駐）
public class FadeManager : MonoBehaviour
{
	private static FadeManager mInstance;

	public UIPanel cover;

	public static FadeManager sharedInstance
	{
		get
		{
			if (mInstance == null) mInstance = (FadeManager)FindObjectOfType(typeof(FadeManager));
			return mInstance;
		}
	}

	public void Awake()
	{
		if (this != sharedInstance)
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	public void StartFadeIn(float time)
	{
		// Stopping first keeps a single fade running, and it also cancels any pending FadeLoad
		// together with its scene change.
		StopAllCoroutines();
		StartCoroutine(Fade(0, time));
	}

	public void StartFadeOut(float time)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(1, time));
	}

	// フェードアウト後に遷移（フェードインは遷移先のシーンが行う）
	public void LoadLevelFadeOut(string scene, float time)
	{
		StopAllCoroutines();
		StartCoroutine(FadeLoad(scene, time, false));
	}

	public void LoadLevel(string scene, float time)
	{
		StopAllCoroutines();
		StartCoroutine(FadeLoad(scene, time, true));
	}

	IEnumerator FadeLoad(string scene, float time, bool fadeIn)
	{
		yield return Fade(1, time);
		Application.LoadLevel(scene);
		// The manager survives the load, so this coroutine goes on one frame later and can fade
		// the new scene in.
		yield return null;
		if (fadeIn) yield return Fade(0, time);
	}

	IEnumerator Fade(float alpha, float time)
	{
		while (cover.alpha != alpha)
		{
			// Each frame moves alpha by deltaTime/time, so a full fade lasts time seconds: time
			// 0.5 at 60 fps steps by 1/30 over 30 frames.
			cover.alpha = Mathf.MoveTowards(cover.alpha, alpha, Time.deltaTime / time);
			yield return null;
		}
	}
}
