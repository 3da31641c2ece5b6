// Stand-in for the Unity engine: the host side (frames, scenes, input, reset), the part a Unity player runs itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<GameObject> Pending = new List<GameObject>();
		internal static bool Loading;
		static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		static string sSceneToLoad;
		static bool sInFrame;
		static float sFixedTime;
		internal static string sGuiClick;

		public static List<string> OpenedUrls { get; } = new List<string>();
		public static string ResourcesPath { get; set; } = DefaultResourcesPath;
		public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.sPersistentDataPath = value; PlayerPrefs.ResetState(); } }
		public static Vector3 Acceleration { get { return Input.sAcceleration; } set { Input.sAcceleration = value; } }

		static string DefaultResourcesPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static void Reset()
		{
			foreach (GameObject go in Objects.ToArray()) if (!go.mDestroyed) MarkDestroyed(go);
			Object.sGeneration++;
			Objects.Clear();
			Pending.Clear();
			Loading = false;
			sScenes.Clear();
			sDestroyQueue.Clear();
			Coroutine.All.Clear();
			sSceneToLoad = null;
			sInFrame = false;
			sFixedTime = 0f;
			sGuiClick = null;
			OpenedUrls.Clear();
			ResourcesPath = DefaultResourcesPath;
			Application.sPersistentDataPath = Application.DefaultPersistentDataPath;
			Application.loadedLevelName = "";
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Screen.width = 720;
			Screen.height = 1280;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.ResetState();
			Resources.ResetState();
			AssetBundle.ResetState();
		}

		public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

		public static void LoadScene(string name)
		{
			// Inside Step the load waits until the frame ends; outside a frame the scene builds at
			// once, while Unity's LoadScene completes only in a later frame.
			if (sInFrame) { sSceneToLoad = name; return; }
			if (!sScenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Objects.ToArray())
				if (go.transform.parent == null && !go.mKeep) DestroyNow(go);
			Application.loadedLevelName = name;
			Loading = true;
			try { build(); }
			finally { Loading = false; }
			GameObject[] made = Pending.ToArray();
			Pending.Clear();
			Enter(made);
			if (!sInFrame) FlushDestroyed();
		}

		// Puts objects made while loading (or cloned) into the scene, then wakes them as Unity does.
		internal static void Enter(IList<GameObject> made)
		{
			foreach (GameObject go in made) { go.mAsset = false; Objects.Add(go); }
			foreach (GameObject go in made)
			{
				Transform p = go.transform.parent;
				if (go.Live && (p == null || !made.Contains(p.gameObject))) LifeCycle.Activate(go);
			}
		}

		public static void Step(float dt = 1f / 30f)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			sInFrame = true;
			try
			{
				foreach (MonoBehaviour mb in LifeCycle.Running())
					if (!mb.mStarted && mb.mRunning && !mb.mDestroyed) { mb.mStarted = true; LifeCycle.Call(mb, "Start"); }
				sFixedTime += Time.deltaTime;
				float frameDelta = Time.deltaTime;
				// Unity caps catch-up with Time.maximumDeltaTime; this loop runs every fixed step
				// the accumulated time holds, and the 1e-6 slack lets float drift still count as a
				// full step.
				for (; sFixedTime >= Time.FixedStep - 1e-6f; sFixedTime -= Time.FixedStep)
				{
					Time.deltaTime = Time.FixedStep;
					Started("FixedUpdate");
				}
				Time.deltaTime = frameDelta;
				Started("Update");
				Coroutine.ResumeAll();
				foreach (GameObject go in Objects.ToArray())
					if (go.Live)
						foreach (Component c in go.mComponents.ToArray())
							if (!c.mDestroyed && go.Live && (!(c is Behaviour b) || b.enabled)) c.OnEngineFrame();
				Started("LateUpdate");
				// OnGUI runs once per Step here, while Unity calls it for each GUI event, several
				// times a frame; the click from ClickGui is cleared right after, so it reaches
				// only this pass.
				Started("OnGUI");
				sGuiClick = null;
				FlushDestroyed();
			}
			finally { sInFrame = false; }
			if (sSceneToLoad != null) { string name = sSceneToLoad; sSceneToLoad = null; LoadScene(name); }
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += dt) Step(dt);
		}

		public static void Touch(Vector2 position, TouchPhase phase = TouchPhase.Began) { Input.sNextTouches.Add(new Touch(position, phase)); }
		public static void PressKey(KeyCode key) { Input.sNextKeys.Add(key); }
		public static void ClickGui(string text) { sGuiClick = text; }

		public static void SetPause(bool paused)
		{
			foreach (MonoBehaviour mb in LifeCycle.Running()) LifeCycle.Call(mb, "OnApplicationPause", paused, true);
		}

		static void Started(string message)
		{
			foreach (MonoBehaviour mb in LifeCycle.Running())
				if (mb.mStarted && mb.mRunning && !mb.mDestroyed && mb.mGameObject.Live) LifeCycle.Call(mb, message);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj);
		}

		static void FlushDestroyed()
		{
			while (sDestroyQueue.Count > 0)
			{
				Object obj = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				if (obj.mDestroyed) continue;
				// Destroying a Transform does nothing here and logs none of the error Unity
				// reports for it.
				if (obj is GameObject go) DestroyNow(go);
				else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
				else if (!(obj is Component)) obj.mDestroyed = true;
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.Live) LifeCycle.Deactivate(go);
			CallOnDestroy(go);
			MarkDestroyed(go);
			go.transform.parent = null;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb && mb.mAwoken && !mb.mDestroyed) LifeCycle.Call(mb, "OnDestroy");
			foreach (Transform t in go.transform.Children()) CallOnDestroy(t.gameObject);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.mDestroyed = true;
			Objects.Remove(go);
			foreach (Component c in go.mComponents)
			{
				c.mDestroyed = true;
				if (c is MonoBehaviour mb) Coroutine.StopAll(mb);
			}
			foreach (Transform t in go.transform.Children()) MarkDestroyed(t.gameObject);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				LifeCycle.Disable(mb);
				if (mb.mAwoken) LifeCycle.Call(mb, "OnDestroy");
				Coroutine.StopAll(mb);
			}
			c.mDestroyed = true;
			c.gameObject.mComponents.Remove(c);
		}
	}
}
