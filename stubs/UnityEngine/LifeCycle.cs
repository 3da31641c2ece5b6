// Stand-in for the Unity engine: calls the scripts' messages (Awake, OnEnable, Update, SendMessage...) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class LifeCycle
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), List<MethodInfo>> sMethods = new Dictionary<(Type, string), List<MethodInfo>>();

		// Methods of that name on a script class and its bases, most derived first.
		static List<MethodInfo> Methods(Type type, string name)
		{
			if (sMethods.TryGetValue((type, name), out var list)) return list;
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return sMethods[(type, name)] = list;
		}

		// The method a message with this value calls: one taking the value, else one without parameters.
		internal static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { none = none ?? m; continue; }
				Type p = ps[0].ParameterType;
				if (value == null ? hasValue && !p.IsValueType : p.IsInstanceOfType(value)) return m;
			}
			return none;
		}

		internal static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
		{
			try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return null; }
		}

		// Calls a message on one script; an IEnumerator result runs as a coroutine.
		internal static bool Call(MonoBehaviour mb, string name, object value = null, bool hasValue = false)
		{
			MethodInfo m = Pick(mb.GetType(), name, value, hasValue);
			if (m == null) return false;
			if (Invoke(mb, m, value) is IEnumerator e) mb.StartCoroutine(e);
			return true;
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool found = false;
			if (go.Live)
				foreach (Component c in go.mComponents.ToArray())
					if (c is MonoBehaviour mb && !mb.mDestroyed) found |= Call(mb, name, value, value != null);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// Awake once, then OnEnable/OnDisable to follow the enabled flag, for a script on a live object.
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.mAwoken) { mb.mAwoken = true; Call(mb, "Awake"); }
			if (mb.mDestroyed || !mb.mGameObject.Live) return;
			if (mb.enabled && !mb.mRunning) { mb.mRunning = true; Call(mb, "OnEnable"); }
			else if (!mb.enabled) Disable(mb);
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (mb.mRunning) { mb.mRunning = false; Call(mb, "OnDisable"); }
		}

		// Wakes or puts to sleep an object whose liveness may have changed from `was`.
		internal static void Sync(GameObject go, bool was)
		{
			if (!was && go.Live) Activate(go);
			else if (was && !go.Live) Deactivate(go);
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed && go.Live) Wake(mb);
			foreach (Transform t in go.transform.Children())
				if (t.gameObject.Live) Activate(t.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					Coroutine.StopAll(mb);
				}
			foreach (Transform t in go.transform.Children())
				if (t.gameObject.mActive) Deactivate(t.gameObject);
		}

		// Every enabled script on a live object, in creation order.
		internal static List<MonoBehaviour> Running()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in Player.Objects)
				if (go.Live)
					foreach (Component c in go.mComponents)
						if (c is MonoBehaviour mb && mb.mRunning) list.Add(mb);
			return list;
		}
	}
}
