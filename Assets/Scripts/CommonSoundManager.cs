/*
 * A static audio helper that the first call of any method sets up: one persistent GameObject
 * holding a looping BGM AudioSource and ten SE sources. Each play loads its clip from Resources by
 * name at that moment.
 */
using UnityEngine;

// BGM と SE の再生（Resources の Sound/BGM, Sound/SE から名前で読み込む）
public static class CommonSoundManager
{
	public enum ODEMASHI_SE_CH
	{
		HOOPA_ODEMASHI,
		ODEMASHI_JINGLE_01,
		ODEMASHI_GAYA_01,
		ODEMASHI_POKEMON_VOICE,
		LOTTERY_EFFECT,
		ODEMASHI_LAND_01,
	}

	const int SE_SOURCE_NUM = 10;

	static AudioSource mBgm;
	static AudioSource[] mSe;

	static void Prepare()
	{
		// mBgm doubles as the created flag, which is why every public method can call Prepare
		// first.
		if (mBgm != null) return;
		GameObject go = new GameObject("CommonSoundManager");
		Object.DontDestroyOnLoad(go);
		mBgm = go.AddComponent<AudioSource>();
		mBgm.loop = true;
		mSe = new AudioSource[SE_SOURCE_NUM];
		for (int i = 0; i < SE_SOURCE_NUM; i++) mSe[i] = go.AddComponent<AudioSource>();
	}

	public static void PlayBgm(string name)
	{
		Prepare();
		mBgm.clip = Resources.Load<AudioClip>("Sound/BGM/" + name);
		mBgm.Play();
	}

	public static void StopBgm()
	{
		Prepare();
		mBgm.Stop();
	}

	public static void PauseBgm()
	{
		Prepare();
		mBgm.Pause();
	}

	public static void ResumeBgm()
	{
		Prepare();
		mBgm.UnPause();
	}

	// channel -1 は空いているソース
	public static void PlaySe(string name, int channel = -1)
	{
		Prepare();
		AudioClip clip = Resources.Load<AudioClip>("Sound/SE/" + name);
		if (clip == null)
		{
			Debug.LogWarning("SE not found " + name);
			return;
		}
		AudioSource source = (channel >= 0) ? mSe[channel] : null;
		// With channel -1 the search runs from the last source down to the first idle one, so with
		// sources 9 and 8 busy it picks 7. If all ten are playing, source 0 is reused.
		for (int i = SE_SOURCE_NUM - 1; source == null; i--)
		{
			if (i == 0 || !mSe[i].isPlaying) source = mSe[i];
		}
		source.clip = clip;
		source.Play();
	}

	public static void StopSe(int channel)
	{
		Prepare();
		mSe[channel].Stop();
	}
}
