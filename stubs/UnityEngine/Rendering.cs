// Stand-in for the Unity engine: Material, Renderer, SkinnedMeshRenderer and ParticleSystem (state only, nothing drawn).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		internal Renderer mOwner;

		internal Material() { }
		public Material(Material source)
		{
			mName = source.mName;
			mColors = new Dictionary<string, Color>(source.mColors);
			mFloats = new Dictionary<string, float>(source.mFloats);
			mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
			mTextures = new Dictionary<string, Texture>(source.mTextures);
		}

		// A .mat file: {"_Color": [r,g,b,a], "_Gain": 1, "_MainTex": "Resources/path", "_MainTex_Offset": [x,y]}.
		internal static Material FromJson(JsonElement j, AssetReader.Ctx ctx)
		{
			var m = new Material();
			foreach (JsonProperty p in j.EnumerateObject())
				if (p.Value.ValueKind == JsonValueKind.Number) m.mFloats[p.Name] = p.Value.GetSingle();
				else if (p.Value.ValueKind == JsonValueKind.String) m.mTextures[p.Name] = AssetReader.Resolve(p.Value.GetString(), typeof(Texture), ctx) as Texture;
				else if (p.Name.EndsWith("_Offset")) m.mOffsets[p.Name.Substring(0, p.Name.Length - 7)] = (Vector2)AssetReader.Convert(p.Value, typeof(Vector2), ctx, 0);
				else m.mColors[p.Name] = (Color)AssetReader.Convert(p.Value, typeof(Color), ctx, 0);
			return m;
		}

		static T Get<T>(Dictionary<string, T> d, string key) { return d.TryGetValue(key, out T v) ? v : default(T); }
		public Color GetColor(string name) { return Get(mColors, name); }
		public void SetColor(string name, Color value) { mColors[name] = value; }
		public float GetFloat(string name) { return Get(mFloats, name); }
		public void SetFloat(string name, float value) { mFloats[name] = value; }
		public Texture GetTexture(string name) { return Get(mTextures, name); }
		public void SetTexture(string name, Texture value) { mTextures[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(mOffsets, name); }
		public void SetTextureOffset(string name, Vector2 value) { mOffsets[name] = value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { Material[] a = sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[1]; a[0] = value; sharedMaterials = a; }
		}
		// Reading material(s) gives this renderer its own copies, made once, as Unity does.
		public Material material { get { return sharedMaterials.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get { for (int i = 0; i < sharedMaterials.Length; i++) Own(i); return (Material[])sharedMaterials.Clone(); }
			set { sharedMaterials = (Material[])value.Clone(); }
		}

		Material Own(int i)
		{
			Material m = sharedMaterials[i];
			if (m == null || m.mOwner == this) return m;
			var copy = new Material(m) { mOwner = this };
			copy.mName = m.mName + " (Instance)";
			var a = (Material[])sharedMaterials.Clone();
			a[i] = copy;
			sharedMaterials = a;
			return copy;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		float[] mWeights = new float[0];
		public float GetBlendShapeWeight(int index) { return index < mWeights.Length ? mWeights[index] : 0f; }
		public void SetBlendShapeWeight(int index, float value)
		{
			var a = new float[Math.Max(mWeights.Length, index + 1)];
			mWeights.CopyTo(a, 0);
			a[index] = value;
			mWeights = a;
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		float mTime = -1f;

		public bool isPlaying { get { return mTime >= 0; } }
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.mTime = 0; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.mTime = -1; }

		internal override void OnEngineFrame()
		{
			if (mTime < 0) return;
			mTime += Time.deltaTime;
			if (!loop && mTime >= duration) mTime = -1;
		}
	}
}
