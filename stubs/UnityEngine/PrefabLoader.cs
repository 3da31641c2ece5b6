// Stand-in for the Unity engine: the asset serializer (JSON fields by reflection, prefab trees, file kinds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	internal static class AssetReader
	{
		internal class Ctx { public AssetBundle bundle; public GameObject root; }

		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static readonly Dictionary<Type, Dictionary<string, FieldInfo>> sFields = new Dictionary<Type, Dictionary<string, FieldInfo>>();
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static string Ext(string file) { return Path.GetExtension(file).ToLowerInvariant(); }
		static bool IsText(string ext) { return ext == ".json" || ext == ".txt" || ext == ".bytes"; }
		static bool IsSO(Type t) { return typeof(ScriptableObject).IsAssignableFrom(t); }

		// The type a file of this extension gives when `type` is asked for.
		static Type Kind(string ext, Type type)
		{
			switch (ext)
			{
				case ".json": case ".txt": case ".bytes": return IsSO(type) ? type : typeof(TextAsset);
				case ".asset": return IsSO(type) ? type : typeof(ScriptableObject);
				case ".mat": return typeof(Material);
				case ".prefab": return typeof(Component).IsAssignableFrom(type) ? type : typeof(GameObject);
				case ".png": return typeof(Texture2D);
				case ".wav": return typeof(AudioClip);
				case ".controller": return typeof(RuntimeAnimatorController);
			}
			return null;
		}
		internal static bool Fits(string file, Type type) { Type k = Kind(Ext(file), type); return k != null && type.IsAssignableFrom(k); }

		// Loads (or takes from the cache) the asset of `file` and returns it as `type`.
		internal static Object Get(Dictionary<string, Object> cache, string file, Func<byte[]> read, Type type, AssetBundle bundle)
		{
			string ext = Ext(file), key = file + (IsText(ext) && IsSO(type) ? "|" + type.FullName : "");
			if (!cache.TryGetValue(key, out Object o) || o == null)
				cache[key] = o = Make(file, read(), type, bundle);
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Object Make(string file, byte[] data, Type type, AssetBundle bundle)
		{
			string ext = Ext(file), name = Path.GetFileNameWithoutExtension(file);
			Object o;
			switch (ext)
			{
				case ".png": o = new Texture2D(0, 0); ((Texture2D)o).LoadImage(data); break;
				// Only the length is set on the clip and no sample data is kept, unlike a Unity
				// AudioClip.
				case ".wav": o = new AudioClip { length = AudioClip.WavLength(data) }; break;
				case ".controller": o = new RuntimeAnimatorController(Json(data)); break;
				case ".mat": o = Material.FromJson(Json(data), new Ctx { bundle = bundle }); break;
				case ".prefab": return MakePrefab(Json(data), name, bundle);
				default:
					if (IsText(ext) && !IsSO(type)) { o = new TextAsset { mBytes = data }; break; }
					o = MakeScriptable(Json(data), type, bundle); break;
			}
			if (o != null) o.name = name;
			return o;
		}

		static JsonElement Json(byte[] data)
		{
			var opt = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return JsonDocument.Parse(data.AsMemory(bom), opt).RootElement;
		}

		static ScriptableObject MakeScriptable(JsonElement j, Type type, AssetBundle bundle)
		{
			Type t = type;
			if (j.TryGetProperty("$type", out JsonElement tn) && FindType(tn.GetString()) is Type named && type.IsAssignableFrom(named)) t = named;
			if (!IsSO(t) || t.IsAbstract) { Debug.LogError("No ScriptableObject class for asset (type " + t.Name + ")"); return null; }
			var so = (ScriptableObject)Activator.CreateInstance(t, true);
			Populate(so, j, new Ctx { bundle = bundle }, 0, "$type");
			ScriptableObject.Call(so, "OnEnable");
			return so;
		}

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (sTypes.TryGetValue(name, out Type t)) return t;
			for (int pass = 0; pass < 2; pass++)
			{
				foreach (string n in new[] { name, "UnityEngine." + name })
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
						if ((t = a.GetType(n)) != null) return sTypes[name] = t;
				// Not found: load the assemblies the loaded ones reference (e.g. the plug-ins) and look again.
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					foreach (AssemblyName r in a.GetReferencedAssemblies())
						if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft") && r.Name != "netstandard")
							try { Assembly.Load(r); } catch (Exception) { }
			}
			// Remembered, so a later miss does not load the references again.
			return sTypes[name] = null;
		}

		static GameObject MakePrefab(JsonElement j, string fileName, AssetBundle bundle)
		{
			var ctx = new Ctx { bundle = bundle };
			var comps = new List<(object, JsonElement)>();
			var inactive = new List<GameObject>();
			ctx.root = Node(j, null, fileName, comps, inactive);
			foreach (var (c, cj) in comps) Populate(c, cj, ctx, 0, "type");
			foreach (GameObject go in inactive) go.SetActive(false);
			return ctx.root;
		}

		static GameObject Node(JsonElement j, Transform parent, string fallback, List<(object, JsonElement)> comps, List<GameObject> inactive)
		{
			GameObject go = GameObject.CreateAsset(j.TryGetProperty("name", out JsonElement n) ? n.GetString() : fallback);
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			if (j.TryGetProperty("position", out JsonElement v)) t.localPosition = (Vector3)Convert(v, typeof(Vector3), null, 0);
			if (j.TryGetProperty("rotation", out v)) t.localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null, 0));
			if (j.TryGetProperty("scale", out v)) t.localScale = (Vector3)Convert(v, typeof(Vector3), null, 0);
			if (j.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (j.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False) inactive.Add(go);
			if (j.TryGetProperty("components", out v))
				foreach (JsonElement cj in v.EnumerateArray())
				{
					string tn = cj.TryGetProperty("type", out JsonElement tv) ? tv.GetString() : null;
					Type ct = FindType(tn);
					if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogWarning("The referenced script (" + tn + ") on '" + go.name + "' is missing!"); continue; }
					// A component that RequireComponent already added (and no earlier entry took) is reused.
					Component c = go.mComponents.Find(x => x.GetType() == ct && !comps.Exists(e => e.Item1 == x)) ?? go.AddComponent(ct);
					comps.Add((c, cj));
				}
			if (j.TryGetProperty("children", out v))
				foreach (JsonElement cj in v.EnumerateArray()) Node(cj, t, "GameObject", comps, inactive);
			return go;
		}

		// Serialized fields as Unity's serializer sees them: public or [SerializeField], not static,
		// readonly or [NonSerialized], inherited ones included; the engine base classes hold none.
		internal static Dictionary<string, FieldInfo> Fields(Type type)
		{
			if (sFields.TryGetValue(type, out var d)) return d;
			d = new Dictionary<string, FieldInfo>();
			for (Type c = type; c != null && c != typeof(object) && c != typeof(Object) && c != typeof(Component) && c != typeof(Behaviour)
				&& c != typeof(MonoBehaviour) && c != typeof(ScriptableObject); c = c.BaseType)
				foreach (FieldInfo f in c.GetFields(Inst | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !d.ContainsKey(f.Name))
						d[f.Name] = f;
			return sFields[type] = d;
		}

		internal static void Populate(object o, JsonElement j, Ctx ctx, int depth, string skip = null)
		{
			var fs = Fields(o.GetType());
			if (j.ValueKind == JsonValueKind.Object)
				foreach (JsonProperty p in j.EnumerateObject())
				{
					if (p.Name == skip) continue;
					try
					{
						// Unity's serializer sets only fields, but this stub also sets a writable
						// public property of the JSON name; an unknown name or failed conversion
						// logs a warning and the remaining properties still load.
						if (fs.TryGetValue(p.Name, out FieldInfo f)) f.SetValue(o, Convert(p.Value, f.FieldType, ctx, depth + 1));
						else if (o.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public) is PropertyInfo pi && pi.CanWrite)
							pi.SetValue(o, Convert(p.Value, pi.PropertyType, ctx, depth + 1));
						else Debug.LogWarning("No serialized field '" + p.Name + "' in " + o.GetType().Name);
					}
					catch (Exception e) { Debug.LogWarning("Cannot set " + o.GetType().Name + "." + p.Name + ": " + e.Message); }
				}
			FillFields(o, depth);
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsSerializable(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && !t.IsGenericType
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		// Unity's serializer needs no parameterless constructor.
		internal static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Unity's serializer never leaves strings, arrays, lists or [Serializable] class fields null.
		static object Fill(object v, Type t, int depth)
		{
			if (depth > 7) return v;
			if (v == null)
			{
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (IsList(t)) return Activator.CreateInstance(t);
				if (!IsSerializable(t)) return null;
				v = New(t);
			}
			if (IsSerializable(t)) FillFields(v, depth);
			return v;
		}
		internal static void FillFields(object o, int depth)
		{
			foreach (FieldInfo f in Fields(o.GetType()).Values)
			{
				Type ft = f.FieldType;
				if (ft.IsPrimitive || ft.IsEnum || typeof(Object).IsAssignableFrom(ft)) continue;
				object cur = f.GetValue(o), nv = Fill(cur, ft, depth + 1);
				if (!ReferenceEquals(cur, nv) || (nv != null && ft.IsValueType)) f.SetValue(o, nv);
			}
		}

		internal static object Convert(JsonElement v, Type t, Ctx ctx, int depth)
		{
			JsonValueKind k = v.ValueKind;
			if (k == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : typeof(Object).IsAssignableFrom(t) ? null : Fill(null, t, depth);
			if (t == typeof(string)) return k == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return k == JsonValueKind.True || (k == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsEnum) return k == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive)
			{
				if (k == JsonValueKind.String) return System.Convert.ChangeType(v.GetString(), t, System.Globalization.CultureInfo.InvariantCulture);
				return t == typeof(float) || t == typeof(double) ? System.Convert.ChangeType(v.GetDouble(), t) : System.Convert.ChangeType(v.GetDecimal(), t);
			}
			if (typeof(Object).IsAssignableFrom(t)) return k == JsonValueKind.String ? Resolve(v.GetString(), t, ctx) : null;
			if (t.IsArray || IsList(t))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				if (k == JsonValueKind.Array) foreach (JsonElement e in v.EnumerateArray()) list.Add(Convert(e, et, ctx, depth));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			if (t == typeof(Quaternion) && k == JsonValueKind.Array && v.GetArrayLength() == 3)
				return Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), ctx, depth));
			if (t.IsInterface || t.IsAbstract || (t.IsClass && !IsSerializable(t))) return null;
			object o = t == typeof(Color) ? new Color(0, 0, 0, 1) : New(t);
			if (k == JsonValueKind.Array)
			{
				int i = 0;
				var fs = new List<FieldInfo>(Fields(t).Values);
				foreach (JsonElement e in v.EnumerateArray()) if (i < fs.Count) { fs[i].SetValue(o, Convert(e, fs[i].FieldType, ctx, depth + 1)); i++; }
				return o;
			}
			Populate(o, v, ctx, depth);
			return o;
		}

		// A reference: "/A/B" inside the prefab being built, else an asset of the same bundle, else Resources.
		internal static Object Resolve(string path, Type t, Ctx ctx)
		{
			if (ctx?.root != null && path.StartsWith("/"))
			{
				Transform tr = ctx.root.transform;
				foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					Transform found = null;
					for (int i = 0; i < tr.childCount && found == null; i++) if (tr.GetChild(i).name == part) found = tr.GetChild(i);
					if ((tr = found) == null) { Debug.LogWarning("No '" + path + "' in prefab " + ctx.root.name); return null; }
				}
				return t.IsInstanceOfType(tr.gameObject) ? tr.gameObject : tr.gameObject.GetComponent(t);
			}
			Object o = (ctx?.bundle != null ? ctx.bundle.LoadAsset(path, t) : null) ?? Resources.Load(path.TrimStart('/'), t);
			// A missing material reference gives a new empty Material named after the path, where
			// Unity would leave the reference null; any other missing asset stays null with a
			// warning.
			if (o == null && t == typeof(Material)) o = new Material { name = Path.GetFileName(path) };
			else if (o == null) Debug.LogWarning("Asset '" + path + "' (" + t.Name + ") not found");
			return o;
		}
	}
}
