// Stand-in for the Unity engine: Component and Behaviour (enabled, look-ups forwarded to the GameObject).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			mGameObject.SendMessage(methodName, value, options);
		}
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }

		internal virtual void OnEngineFrame() { }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		internal bool mRunning;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				mEnabled = value;
				if (this is MonoBehaviour mb && mGameObject.Live) LifeCycle.Wake(mb);
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && mGameObject.Live; } }
	}
}
