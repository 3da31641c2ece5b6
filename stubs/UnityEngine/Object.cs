// Stand-in for the Unity engine: UnityEngine.Object (name, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;
		// Player.Reset bumps the generation: every Object made before it then counts as destroyed.
		internal static int sGeneration;
		internal readonly int mGeneration = sGeneration;
		internal string mName = "";

		public string name
		{
			get { return this is Component c ? c.gameObject.mName : mName; }
			set { if (this is Component c) c.gameObject.mName = value ?? ""; else mName = value ?? ""; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.mDestroyed || o.mGeneration != sGeneration; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) Player.QueueDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root, so a child keeps its whole hierarchy; Unity acts only on a root
			// object and warns otherwise.
			if (go != null) go.transform.root.gameObject.mKeep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Player.Objects)
				if (go.activeInHierarchy && go.GetComponent(type) is Component c) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}
}
