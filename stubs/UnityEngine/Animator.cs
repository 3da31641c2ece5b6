// Stand-in for the Unity engine: Animator driven by a small controller asset (states, tags, lengths, next, loops).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum HumanBodyBones
	{
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand, LeftToes, RightToes, LeftEye, RightEye, Jaw
	}

	// A .controller file: {"layers": [{"name", "default", "weight", "ikPass", "states": [{"name", "tag", "length", "loop", "next"}]}]}.
	public class RuntimeAnimatorController : Object
	{
		internal class State { public string name, tag = "", next; public float length = 1f; public bool loop; }
		internal class Layer { public string name, def; public float weight; public bool ik; public List<State> states = new List<State>(); }
		internal readonly List<Layer> layers = new List<Layer>();

		internal RuntimeAnimatorController(JsonElement j)
		{
			foreach (JsonElement lj in j.GetProperty("layers").EnumerateArray())
			{
				var l = new Layer { name = Str(lj, "name") ?? "Base Layer", def = Str(lj, "default") };
				l.weight = lj.TryGetProperty("weight", out JsonElement v) ? v.GetSingle() : layers.Count == 0 ? 1f : 0f;
				l.ik = lj.TryGetProperty("ikPass", out v) ? v.GetBoolean() : layers.Count == 0;
				if (lj.TryGetProperty("states", out v))
					foreach (JsonElement sj in v.EnumerateArray())
						l.states.Add(new State
						{
							name = Str(sj, "name"), tag = Str(sj, "tag") ?? "", next = Str(sj, "next"),
							length = sj.TryGetProperty("length", out JsonElement x) ? x.GetSingle() : 1f,
							loop = sj.TryGetProperty("loop", out x) && x.GetBoolean()
						});
				layers.Add(l);
			}
		}
		static string Str(JsonElement j, string key) { return j.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null; }
		internal static State Find(Layer l, string name)
		{
			if (name == null) return null;
			if (name.StartsWith(l.name + ".")) name = name.Substring(l.name.Length + 1);
			return l.states.Find(s => s.name == name);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string mLayer, mName, mTag;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) { return mName != null && (name == mName || name == mLayer + "." + mName); }
		public bool IsTag(string tag) { return mName != null && tag == mTag; }
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		// Root motion of the last update; nothing is animated here, so zero unless a host sets it.
		public Vector3 deltaPosition { get; set; }
		/// <summary>
		/// Both root-motion properties have public setters here, while Unity's Animator exposes
		/// them read-only.
		/// </summary>
		public Quaternion deltaRotation { get; set; } = Quaternion.identity;

		class LayerRun
		{
			public RuntimeAnimatorController.Layer def;
			public RuntimeAnimatorController.State cur, next, pending;
			public float t, nt, fade, fadeLen, weight, pendingTime, pendingFade = -1f;
		}
		// Play state for one controller: a new controller starts afresh, and so does a clone, as Instantiate
		// copies no reference to a class that is not [Serializable] (mRun starts null).
		class Run
		{
			public RuntimeAnimatorController ctrl;
			public LayerRun[] layers;
			public readonly Dictionary<AvatarIKGoal, (Vector3 pos, float pw)> ik = new Dictionary<AvatarIKGoal, (Vector3, float)>();
		}
		Run mRun;
		Run R
		{
			get
			{
				if (mRun != null && mRun.ctrl == runtimeAnimatorController) return mRun;
				mRun = new Run { ctrl = runtimeAnimatorController };
				var ls = runtimeAnimatorController != null ? runtimeAnimatorController.layers : new List<RuntimeAnimatorController.Layer>();
				mRun.layers = ls.ConvertAll(l => new LayerRun { def = l, weight = l.weight, cur = RuntimeAnimatorController.Find(l, l.def) ?? (l.states.Count > 0 ? l.states[0] : null) }).ToArray();
				return mRun;
			}
		}
		LayerRun L(int layer) { var r = R; return layer >= 0 && layer < r.layers.Length ? r.layers[layer] : null; }

		// Play and CrossFade take effect at the animator's next update, as in Unity.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Go(stateName, layer, normalizedTime, -1f); }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Go(stateName, layer, normalizedTime, transitionDuration);
		}
		void Go(string stateName, int layer, float time, float fade)
		{
			LayerRun[] ls = R.layers;
			for (int i = 0; i < ls.Length; i++)
				if ((layer < 0 || layer == i) && RuntimeAnimatorController.Find(ls[i].def, stateName) is RuntimeAnimatorController.State s)
				{
					ls[i].pending = s; ls[i].pendingTime = time; ls[i].pendingFade = fade;
					return;
				}
			Debug.LogWarning(runtimeAnimatorController == null ? "Animator is not playing an AnimatorController" : "Animator.GotoState: State could not be found: " + stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { LayerRun l = L(layerIndex); return l == null ? default : Info(l, l.cur, l.t); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { LayerRun l = L(layerIndex); return l == null ? default : Info(l, l.next, l.nt); }
		public bool IsInTransition(int layerIndex) { return L(layerIndex)?.next != null; }
		static AnimatorStateInfo Info(LayerRun l, RuntimeAnimatorController.State s, float t)
		{
			if (s == null) return default;
			return new AnimatorStateInfo { mLayer = l.def.name, mName = s.name, mTag = s.tag, normalizedTime = t, length = s.length };
		}

		public float GetLayerWeight(int layerIndex) { return L(layerIndex)?.weight ?? 0f; }
		public void SetLayerWeight(int layerIndex, float weight) { LayerRun l = L(layerIndex); if (l != null && layerIndex > 0) l.weight = weight; }

		// IK goals are taken only inside OnAnimatorIK, as in Unity; elsewhere they are dropped with a warning.
		bool mInIK;
		(Vector3 pos, float pw) IK(AvatarIKGoal g) { return R.ik.TryGetValue(g, out var v) ? v : (Vector3.zero, 0f); }
		bool InIK() { if (!mInIK) Debug.LogWarning("Setting IK goals should only be done in OnAnimatorIK"); return mInIK; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { if (!InIK()) return; var v = IK(goal); v.pos = goalPosition; R.ik[goal] = v; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { if (!InIK()) return; var v = IK(goal); v.pw = value; R.ik[goal] = v; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return IK(goal).pos; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return IK(goal).pw; }

		// The descendant transform named after the bone ("Hips", "LeftHand", ...).
		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return FindBone(transform, humanBoneId.ToString()); }
		/// <summary>
		/// Searches the children depth-first by object name and never checks the animator's own
		/// transform; Unity instead resolves bones through the humanoid Avatar's mapping, not by
		/// object names.
		/// </summary>
		static Transform FindBone(Transform t, string name)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				Transform c = t.GetChild(i);
				if (c.name == name) return c;
				if (FindBone(c, name) is Transform f) return f;
			}
			return null;
		}

		internal override void OnEngineFrame()
		{
			if (runtimeAnimatorController == null) return;
			LayerRun[] ls = R.layers;
			float dt = Time.deltaTime * speed;
			foreach (LayerRun l in ls) Advance(l, dt);
			Send("OnAnimatorMove", -1);
			mInIK = true;
			for (int i = 0; i < ls.Length; i++) if (ls[i].def.ik) Send("OnAnimatorIK", i);
			mInIK = false;
		}
		void Send(string message, int layer)
		{
			foreach (Component c in gameObject.mComponents.ToArray())
				if (c is MonoBehaviour mb && mb.enabled && !mb.mDestroyed) LifeCycle.Call(mb, message, layer >= 0 ? (object)layer : null, layer >= 0);
		}

		static float Len(RuntimeAnimatorController.State s) { return Math.Max(s.length, 1e-4f); }

		static void Advance(LayerRun l, float dt)
		{
			if (l.pending != null)
			{
				RuntimeAnimatorController.State s = l.pending;
				float t = float.IsNegativeInfinity(l.pendingTime) ? 0f : l.pendingTime;
				l.pending = null;
				if (l.pendingFade <= 0f) { if (s != l.cur || !float.IsNegativeInfinity(l.pendingTime)) { l.cur = s; l.t = t; } l.next = null; }
				else if (s != l.cur || l.next != null) { l.next = s; l.nt = t; l.fade = 0f; l.fadeLen = l.pendingFade * (l.cur != null ? Len(l.cur) : 0f); }
			}
			if (l.cur == null) return;
			l.t += dt / Len(l.cur);
			if (l.next != null)
			{
				l.nt += dt / Len(l.next);
				if ((l.fade += dt) < l.fadeLen) return;
				l.cur = l.next; l.t = l.nt; l.next = null;
			}
			// When the current state passes its end, its next state takes over at once with no
			// blend, unlike a Unity transition, which can have a duration. The overshoot is
			// rescaled to the new length: t 1.5 in a 2 s state gives (1.5 - 1) * 2 / 4 = 0.25 in a
			// 4 s state.
			for (int guard = 0; guard < 64 && l.t >= 1f && l.cur.next != null; guard++)
			{
				RuntimeAnimatorController.State n = RuntimeAnimatorController.Find(l.def, l.cur.next);
				if (n == null) break;
				l.t = (l.t - 1f) * Len(l.cur) / Len(n);
				l.cur = n;
			}
		}
	}
}
