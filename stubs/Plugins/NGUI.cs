// Stand-in for the NGUI UI kit: root, widgets, panel, atlas, progress bar, button, event delegates, click sound and NGUITools.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// A plain field here that changes nothing on screen, unlike NGUI, where setting a widget's or
	/// panel's alpha tints what it draws.
	/// </summary>
	public float alpha = 1f;
}

public class UIPanel : UIRect
{
}

public class UIWidget : UIRect
{
	public int depth;
	public int width = 100;
	public int height = 100;

	GameObject mAnchor;
	int mLeft, mBottom, mRight, mTop;

	// Edges follow the target's rect: left/bottom from its left/bottom edge, right/top from its right/top edge.
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		mAnchor = go;
		mLeft = left; mBottom = bottom; mRight = right; mTop = top;
	}

	public void UpdateAnchors()
	{
		if (mAnchor == null) return;
		UIWidget target = mAnchor.GetComponent<UIWidget>();
		float tw = target != null ? target.width : 0f, th = target != null ? target.height : 0f;
		float l = -tw / 2 + mLeft, r = tw / 2 + mRight, b = -th / 2 + mBottom, t = th / 2 + mTop;
		width = Mathf.Max(0, Mathf.RoundToInt(r - l));
		height = Mathf.Max(0, Mathf.RoundToInt(t - b));
		Vector3 s = transform.parent != null ? transform.parent.lossyScale : Vector3.one;
		transform.position = mAnchor.transform.position + new Vector3((l + r) / 2 * s.x, (b + t) / 2 * s.y, 0f);
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	float mAlpha = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

	// Fades every widget that makes up the bar.
	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value;
		}
	}
}

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++) if (list[i] != null) list[i].Execute();
	}

	// A callback already in the list (same target and method) is not added again.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.mCallback == callback) return d;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
	public float volume = 1f;
	public float pitch = 1f;

	void OnClick()
	{
		if (enabled) NGUITools.PlaySound(audioClip, volume, pitch);
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	static AudioSource mSource;

	public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		// Plays through a source on an object of its own, not through the scene's AudioListener
		// object as NGUI does.
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.pitch = pitch;
		mSource.PlayOneShot(clip, volume);
		return mSource;
	}

	// Instantiates the prefab as a child of parent, at the parent's origin.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			// The copy keeps its own layer here, while NGUI's AddChild also gives it the parent's
			// layer.
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		return go;
	}
}
