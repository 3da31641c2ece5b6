// Stand-in for the Unity engine: GameObject (components, activation, tags, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mAsset, mKeep;
		readonly Transform mTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		GameObject(string name, bool asset)
		{
			mName = name ?? "";
			mAsset = asset || Player.Loading;
			mTransform = new Transform();
			Attach(mTransform);
			if (!asset) (Player.Loading ? Player.Pending : Player.Objects).Add(this);
		}

		internal static GameObject CreateAsset(string name) { return new GameObject(name, true); }

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted, whereas Unity throws when the tag is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return mActive; } }
		public bool activeInHierarchy
		{
			get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}
		internal bool Live { get { return !mAsset && !mDestroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (mActive == value) return;
			bool was = Live;
			mActive = value;
			LifeCycle.Sync(this, was);
		}

		internal void Attach(Component c) { c.mGameObject = this; mComponents.Add(c); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Live && c is MonoBehaviour mb) LifeCycle.Wake(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in mComponents) if (c is T t && !c.mDestroyed) list.Add(t);
			for (int i = 0; i < mTransform.childCount; i++) mTransform.GetChild(i).gameObject.Collect(list, includeInactive);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public void SendMessage(string methodName) { LifeCycle.Send(this, methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			LifeCycle.Send(this, methodName, value, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { LifeCycle.Send(this, methodName, null, options); }

		public static GameObject Find(string name)
		{
			// Matches the whole name exactly, so a path such as "Parent/Child" finds nothing here,
			// while Unity's Find follows such paths.
			foreach (GameObject go in Player.Objects) if (go.mName == name && go.Live) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, unlike Unity, which throws.
			return Player.Objects.FindAll(go => go.tag == tag && go.Live).ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
