// Stand-in for the Unity engine: Object.Instantiate's deep copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// This is a shallow copy, so lists and other reference fields stay shared with the
				// original, whereas Unity's Instantiate copies an asset's serialized data.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", Flags).Invoke(original, null);
				copy.mName = original.mName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			GameObject root = Copy(src, map, made);
			root.mName = src.mName + "(Clone)";
			foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
				if (p.Key is Component c && !(c is Transform)) CopyFields(c, (Component)p.Value, map);
			if (position.HasValue) root.transform.position = position.Value;
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			if (Player.Loading) Player.Pending.AddRange(made);
			else Player.Enter(made);
			return (Object)map[original];
		}

		static GameObject Copy(GameObject src, Dictionary<object, object> map, List<GameObject> made)
		{
			GameObject go = GameObject.CreateAsset(src.mName);
			made.Add(go);
			go.mActive = src.mActive;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.mComponents)
				if (!(c is Transform) && !c.mDestroyed)
				{
					var copy = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(copy);
					map[c] = copy;
				}
			for (int i = 0; i < src.transform.childCount; i++)
				Copy(src.transform.GetChild(i).gameObject, map, made).transform.SetParent(go.transform, false);
			return go;
		}

		// Objects in the hierarchy are remapped, other Objects shared; values, strings, arrays, lists and
		// [Serializable] classes are copied; any other reference keeps the clone's own initial value.
		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			// Private fields are copied too, serialized or not, while Unity's Instantiate carries
			// over only serialized fields and leaves the others at their initial values.
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					object v = f.GetValue(from);
					if (v == null || Copyable(v.GetType())) f.SetValue(to, Value(v, map, depth));
				}
		}

		static bool Copyable(Type t)
		{
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
				|| AssetReader.IsList(t)
				|| t.IsSerializable && t.Assembly != typeof(object).Assembly;
		}

		static object Value(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (!Copyable(v.GetType()) || depth > 8) return v;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList list)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(Value(e, map, depth + 1));
				return copy;
			}
			object obj = AssetReader.New(v.GetType());
			CopyFields(v, obj, map, depth + 1);
			return obj;
		}
	}
}
