// Resource tables, sound, screenshot files, dancer face, tail, pose helpers, IK, debug helpers, SingletonLoader, CurrentAssembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ComponentTests : Host
{
	/// <summary>
	/// One frame at 30 frames a second; the fade test subtracts volume per Player.Step in these
	/// units.
	/// </summary>
	const float Dt = 1f / 30f;
	/// <summary>
	/// Animator controller as JSON with single quotes. Base Layer starts at Idle and has looping
	/// Dance and C.Dance1, both tagged Dance, plus C.Enter, which goes back to Idle. Layer 1, Face,
	/// starts at None and has the looping Idle used by the fade-in test.
	/// </summary>
	const string Ctrl = "{'layers':[{'name':'Base Layer','default':'Idle','states':[{'name':'Idle','loop':true},{'name':'Dance','tag':'Dance','loop':true},"
		+ "{'name':'C.Enter','next':'Idle'},{'name':'C.Dance1','tag':'Dance','loop':true}]},{'name':'Face','default':'None','states':[{'name':'None'},{'name':'Idle','loop':true}]}]}";

	// An asset bundle made of the given files; a WAV of n bytes lasts n/10 s.
	static AssetBundle Bundle(params (string, byte[])[] files)
	{
		// The archive must be disposed before ToArray so its central directory is written;
		// leaveOpen keeps the memory stream readable for that.
		var ms = new MemoryStream();
		using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
			foreach (var (n, d) in files) using (Stream s = z.CreateEntry(n).Open()) s.Write(d);
		return AssetBundle.LoadFromMemory(ms.ToArray());
	}
	/// <summary>
	/// Lets the JSON in these tests use single quotes, which are turned into double quotes before
	/// encoding.
	/// </summary>
	static byte[] Utf(string s) { return Encoding.UTF8.GetBytes(s.Replace('\'', '"')); }
	static byte[] Wav(int n)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		// A 44-byte header for mono 8-bit PCM at 10 samples a second with a byte rate of 10, so
		// the n data bytes are n samples: Wav(10) lasts 1 s and Wav(3) 0.3 s. The RIFF size 36 + n
		// counts everything after its own field.
		w.Write(Utf("RIFF")); w.Write(36 + n); w.Write(Utf("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
		w.Write(10); w.Write(10); w.Write((short)1); w.Write((short)8); w.Write(Utf("data")); w.Write(n); w.Write(new byte[n]);
		return ms.ToArray();
	}
	static Animator Dancer(GameObject go)
	{
		var a = go.AddComponent<Animator>();
		a.runtimeAnimatorController = Bundle(("a.controller", Utf(Ctrl))).LoadAsset<RuntimeAnimatorController>("a");
		return a;
	}
	// Builds a scene as Unity loads one: fields are set before Awake.
	static void Scene(Action build) { Player.RegisterScene("Test", build); Player.LoadScene("Test"); }
	static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject g = Scenes.Obj(name, parent);
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}
	/// <summary>
	/// Floats must match within 1e-3 by default, vectors within a distance of 1e-3 and rotations
	/// within 0.05 degrees.
	/// </summary>
	static void Near(float e, float a, float tol = 1e-3f) { Assert.InRange(a, e - tol, e + tol); }
	static void Near(Vector3 e, Vector3 a) { Assert.True((e - a).magnitude < 1e-3f, "expected " + e + ", got " + a); }
	static void Near(Quaternion e, Quaternion a) { Assert.True(Quaternion.Angle(e, a) < 0.05f, "expected " + e.eulerAngles + ", got " + a.eulerAngles); }
	static void Steps(int n) { for (int i = 0; i < n; i++) Player.Step(); }

	[Fact]
	public void ResourceTables()
	{
		var pikachu = (IDictionary<string, object>)Resource00.sharedInstance.characterResources()["Pikachu0000"];
		Assert.Equal("start_nuts", Resource00Utility.GetPokemonOpenType(pikachu));
		Assert.Equal(1L, Resource00.sharedInstance.getResourceDictionary("Stage Resource", "forest0000")["ID"]);
		// The character name table holds eleven entries, the last being adpikachu at index 10.
		Assert.Equal(11, ResourceData.GetCharacterResourceData("Name").Length);
		Assert.Equal("adpikachu", ResourceData.GetCharacterResourceData("Name")[10]);
		Assert.Equal(new[] { "forest" }, ResourceData.GetStageResourceData("Name"));
		Assert.True(ResourceData.IsStageOrientation("forest0000"));
		Assert.False(ResourceData.IsStageOrientation("none"));
		// DebugSettings: the debug tables and save data
		Assert.Equal("Frog0000", ResourceData.GetCharacterKeys()[1]);
		Assert.Equal("d002_breakin01", ResourceData.GetCharacterDanceNames()[2]);
		Assert.Equal("Frog", ResourceData.GetCharacterName("Frog0000"));
		Assert.Equal("d003_contemporary01", ResourceData.GetCharacterDanceName("Alpaca0000"));
		Assert.Equal("AR", ResourceData.GetStageSceneName("AR0000"));
		Assert.Null(ResourceData.GetCharacterName("none"));
		Assert.Equal("EqualizerW0000", SaveData.GetStageKey());
		Assert.Equal("Imakuni0000", SaveData.GetCharacterMainKey());
		// The introduction flag shows up in the debug settings' save data. A tip set under
		// kDiscriptionShake is kept, while kDiscriptionAny reads back false after being set.
		SaveData.isIntroduction = true;
		SaveData.isTips[DiscriptionTips.Kind.kDiscriptionShake] = true;
		SaveData.isTips[DiscriptionTips.Kind.kDiscriptionAny] = true;
		Assert.True(DebugSettings.sharedInstance.saveData.introduction);
		Assert.True(SaveData.isTips[DiscriptionTips.Kind.kDiscriptionShake]);
		Assert.False(SaveData.isTips[DiscriptionTips.Kind.kDiscriptionAny]);
	}

	[Fact]
	public void DebugSettings_DropsDeletedCharactersBeforeTheLookUpsAndCanTakeTheMainKeyFromPrefs()
	{
		string res = Path.Combine(data, "Res");
		Directory.CreateDirectory(Path.Combine(res, "_Settings"));
		// Two entries share the key A0000 and the first is marked isDelete. The lookups return one
		// key and the name New, so deleted entries are removed before keys are listed or names
		// found.
		File.WriteAllBytes(Path.Combine(res, "_Settings", "DebugSettings.asset"), Utf("{'saveData':{'usePlayerPrefs':true,'characterMainKey':'B0000'},"
			+ "'resourceData':{'characters':[{'key':'A0000','name':'Old','dance':'d1','isDelete':true},{'key':'A0000','name':'New','dance':'d2'}],'stages':[]}}"));
		// Points resource loading at the folder just written.
		Player.ResourcesPath = res;
		Assert.Equal(new[] { "A0000" }, ResourceData.GetCharacterKeys());
		Assert.Equal("New", ResourceData.GetCharacterName("A0000"));
		// With usePlayerPrefs on, the asset's characterMainKey is written to prefs; after that,
		// GetCharacterMainKey reads the prefs value, C0000 here.
		Assert.Equal("B0000", PlayerPrefs.GetString("Character Main Name"));
		PlayerPrefs.SetString("Character Main Name", "C0000");
		Assert.Equal("C0000", SaveData.GetCharacterMainKey());
	}

	/// <summary>
	/// long and other last 1 s each, and short lasts 0.3 s.
	/// </summary>
	static AssetBundle Sounds() { return Bundle(("SEPlayer.prefab", Utf("{'name':'SEPlayer'}")), ("long.wav", Wav(10)), ("other.wav", Wav(10)), ("short.wav", Wav(3))); }
	static void SeScene(AssetBundle b, float fadeout = 0.07f)
	{
		Scene(() =>
		{
			var m = Obj("SEManager", null).AddComponent<SEManager>();
			m.prefabSEPlayer = b.LoadAsset<GameObject>("SEPlayer");
			m.fadeout = fadeout;
		});
	}

	[Fact]
	public void Sound()
	{
		AssetBundle b = Sounds();
		AudioClip clip = b.LoadAsset<AudioClip>("long");
		SeScene(b);
		// Plays at volume 0.5 and pitch 1.2 under the manager's object.
		AudioSource s = SEManager.PlaySound(clip, 0.5f, 1.2f);
		Assert.True(s.isPlaying);
		Assert.Same(clip, s.clip);
		Near(0.5f, s.volume);
		Near(1.2f, s.pitch);
		Assert.Same(SEManager.sharedInstance.transform, s.transform.parent);
		// After 1.1 s the 1-s clip has ended and its source is destroyed, which Unity's equality
		// reports as null.
		Player.Run(1.1f);
		Assert.True(s == null);
		// UIPlaySoundDelay hands the clip to a PlayOneShotDelay
		var ui = Obj("Button", null).AddComponent<UIPlaySoundDelay>();
		ui.audioClip = b.LoadAsset<AudioClip>("short");
		ui.delay = 0.2f;
		// A 0.2-s delay is 6 frames at 1/30 s: after 3 frames nothing plays, after 7 it does and
		// the helper is gone, and 10 frames later the 0.3-s clip has finished.
		AudioSource src = ui.Play();
		Steps(3);
		Assert.False(src.isPlaying);
		Steps(4);
		Assert.True(src.isPlaying);
		Assert.Null(GameObject.Find("PlayOneShotDelay"));
		Steps(10);
		Assert.False(src.isPlaying);
		ui.Play();
		// Raising the static isStop keeps the pending play silent for 10 frames and removes its
		// helper; the flag is cleared again so later plays are not blocked.
		PlayOneShotDelay.isStop = true;
		for (int i = 0; i < 10; i++) { Player.Step(); Assert.False(src.isPlaying); }
		PlayOneShotDelay.isStop = false;
		Assert.Null(GameObject.Find("PlayOneShotDelay"));
		// CommonSoundManager: looping BGM that outlives the scene; each SE on a free source or on its channel
		CommonSoundManager.PlayBgm("bgm_01");
		CommonSoundManager.PlaySe("sys_decide_01");
		CommonSoundManager.PlaySe("sys_cancel_01");
		CommonSoundManager.PlaySe("pikachu", 2);
		AudioSource[] all = GameObject.Find("CommonSoundManager").GetComponents<AudioSource>();
		// There is one BGM source at index 0 and ten SE sources. The expected order follows source
		// index, so it checks which source each SE took, with pikachu on channel 2.
		Assert.Equal(11, all.Length);
		Assert.Equal(new[] { "pikachu", "sys_cancel_01", "sys_decide_01" }, all.Skip(1).Where(a => a.isPlaying).Select(a => a.clip.name));
		// Loading an empty scene leaves the BGM looping on the same source, so the manager's
		// object outlives the load; pause and resume then stop and restart it.
		Scene(() => { });
		Player.Step();
		Assert.True(all[0].isPlaying && all[0].loop);
		Assert.Equal("bgm_01", all[0].clip.name);
		CommonSoundManager.PauseBgm();
		Assert.False(all[0].isPlaying);
		CommonSoundManager.ResumeBgm();
		Assert.True(all[0].isPlaying);
	}

	[Theory]
	[InlineData(true, 0, false)]
	[InlineData(true, 2, false)]
	[InlineData(true, 4, true)]
	[InlineData(false, 0, true)]
	public void SEPlayer_SameClipWithinTheIntervalIsDropped(bool same, int frames, bool plays)
	{
		// Replaying the same clip 0 or 2 frames after it started is dropped and returns null,
		// while at 4 frames it plays; a different clip plays at once.
		AssetBundle b = Sounds();
		SeScene(b);
		Assert.NotNull(SEManager.PlaySound(b.LoadAsset<AudioClip>("long"), 1, 1));
		Steps(frames);
		AudioSource s = SEManager.PlaySound(b.LoadAsset<AudioClip>(same ? "long" : "other"), 1, 1);
		Assert.Equal(plays, s != null);
	}

	[Theory]
	[InlineData(0.07f)]
	[InlineData(0.02f)]
	public void SEPlayer_ANewPlayFadesOutTheEarlierPlayOfThatClip(float fadeout)
	{
		AssetBundle b = Sounds();
		AudioClip clip = b.LoadAsset<AudioClip>("long");
		SeScene(b, fadeout);
		// The other clip is started alongside to show that the fade touches only earlier plays of
		// the same clip.
		AudioSource first = SEManager.PlaySound(clip, 0.5f, 1), other = SEManager.PlaySound(b.LoadAsset<AudioClip>("other"), 0.5f, 1);
		Player.Run(0.2f);
		AudioSource second = SEManager.PlaySound(clip, 0.5f, 1);
		Player.Step();
		// 0.033 is about one frame. With fadeout 0.07 the earlier play is still audible after one
		// step, at 0.5 - 0.5 / 0.07 × 1/30 ≈ 0.262, and is gone after two more; 0.02 ends within
		// the first step.
		if (fadeout > 0.033f)
		{
			Assert.True(first.isPlaying);
			Near(0.5f - 0.5f / fadeout * Dt, first.volume);
			Steps(2);
		}
		Assert.True(first == null);
		Assert.Equal(0f, first.volume);
		// The new play and the other clip keep their full 0.5.
		Assert.True(second.isPlaying && other.isPlaying);
		Assert.Equal(0.5f, second.volume);
		Assert.Equal(0.5f, other.volume);
	}

	[Fact]
	public void ScreenshotFiles()
	{
		// The first name in a fresh store is CF00000001.png under the data folder, and
		// CheckAndInitialize deletes that file.
		string name = CapturedInfo.newFileName;
		Application.CaptureScreenshot(name);
		Assert.Equal("CF00000001.png", name);
		Assert.Equal(Path.Combine(data, name), CapturedInfo.currentAbsolutePath);
		Assert.True(File.Exists(CapturedInfo.currentAbsolutePath));
		CapturedInfo.CheckAndInitialize();
		Assert.False(File.Exists(CapturedInfo.currentAbsolutePath));
	}

	[Fact]
	public void CapturedInfo_NamesCountOnInHexAcrossSessions()
	{
		// The counter is stored under CapturedTicks. From 254 the next name is 255 as eight
		// lowercase hex digits, ff, and after a relaunch the count goes on to 0x100, so the
		// advanced value was kept.
		PlayerPrefsX.SetLong("CapturedTicks", 254);
		Assert.Equal("CF000000ff.png", CapturedInfo.newFileName);
		PlayerPrefs.Save(); // as the player does when the app quits
		Relaunch();
		Assert.Equal("CF00000100.png", CapturedInfo.newFileName);
		Assert.Equal(Path.Combine(data, "CF00000100.png"), CapturedInfo.currentAbsolutePath);
	}

	[Fact]
	public void CapturedInfo_CleanUpDeletesOnlyTopLevelCFPngs()
	{
		Directory.CreateDirectory(Path.Combine(data, "sub"));
		string[] files = { "CF00000001.png", "CF_old.png", "cf00000002.png", "XCF1.png", "Capture.png", "CF1.jpg", Path.Combine("sub", "CF2.png") };
		foreach (string f in files) File.WriteAllBytes(Path.Combine(data, f), new byte[1]);
		// Only CF00000001.png and CF_old.png are deleted. The match needs a case-sensitive CF
		// prefix and a .png extension in the top folder, so cf…, XCF…, .jpg files and files in sub
		// stay.
		CapturedInfo.CheckAndInitialize();
		Assert.Equal(files.Skip(2), files.Where(f => File.Exists(Path.Combine(data, f))));
	}

	// A dancer as its prefab holds the face: rigs, targets with two materials each, ColorGainController after ConvertRig.
	static ConvertRig Face(float eyeY, int eyeIndex = 0)
	{
		// The rigs are plain transforms whose local y drives the face. The eye height picks an
		// atlas cell, the gain rig's y 0.3 becomes _Gain 0.3, and visibility y 0.004 hides the
		// target while 0.006 shows it.
		ConvertRig rig = null;
		Scene(() =>
		{
			var d = Obj("Dancer", null);
			rig = d.AddComponent<ConvertRig>();
			rig.animator = Dancer(d);
			rig.rigEye = Obj("RigEye", d, 0, eyeY).transform;
			rig.rigMouth = Obj("RigMouth", d).transform;
			rig.rigColorGain = Obj("RigGain", d, 0, 0.3f).transform;
			rig.rigVisibility = Obj("RigVisibility", d, 0, 0.004f).transform;
			rig.targetEye = Target(d, eyeIndex);
			rig.targetMouth = Target(d, 0);
			rig.targetColorGain = Target(d, 0);
			rig.targetVisibility = Target(d, 0);
			rig.animateEye = new AnimateFace();
			rig.animateMouth = new AnimateFace();
			d.AddComponent<ColorGainController>();
		});
		// One step runs the first update, so the rig values are already applied when the test
		// reads them.
		Player.Step();
		return rig;
	}
	static ConvertRigTarget Target(GameObject d, int index)
	{
		var r = Obj("Mesh", d).AddComponent<Renderer>();
		// Two materials per target let the tests check that only the one at index is changed.
		r.sharedMaterials = new[] { Scenes.Mat("Mesh0"), Scenes.Mat("Mesh1") };
		return new ConvertRigTarget { renderer = r, index = index };
	}
	/// <summary>
	/// Reads the instance materials, so it sees the offsets the rig wrote.
	/// </summary>
	static Vector2 Offset(ConvertRigTarget t, int index = -1) { return t.renderer.materials[index < 0 ? t.index : index].GetTextureOffset("_MainTex"); }
	static float Gain(ConvertRig rig) { return rig.targetColorGain.renderer.materials[0].GetFloat("_Gain"); }

	[Fact]
	public void DancerFace()
	{
		// An eye rig at 0.5 selects cell (0.5, 0.75) of the eye atlas, while the mouth stays at
		// (0, 0).
		ConvertRig rig = Face(0.5f);
		Assert.Equal(new Vector2(0.5f, 0.75f), Offset(rig.targetEye));
		Assert.Equal(new Vector2(0, 0), Offset(rig.targetMouth));
		Near(0.3f, Gain(rig));
		Assert.False(rig.targetVisibility.renderer.enabled);
		rig.rigVisibility.localPosition = new Vector3(0, 0.006f, 0);
		Player.Step();
		Assert.True(rig.targetVisibility.renderer.enabled);
		// Dancing: the eye plays its event frames (cell 0, then 3, then 0) and the gain eases to 1
		rig.animator.Play("Dance");
		// While dancing, the gain closes a quarter of its gap to 1 each frame: from 0.3 the gap of
		// 0.7 becomes 0.525 (gain 0.475), then 0.394 (gain 0.606).
		rig.SendMessage("OnEvent");
		rig.rigEye.localPosition = new Vector3(0, 0.1f, 0);
		Player.Step();
		Assert.Equal(new Vector2(0, 0), Offset(rig.targetEye));
		Near(1 - 0.7f * 0.75f, Gain(rig));
		Player.Step();
		Near(1 - 0.7f * 0.75f * 0.75f, Gain(rig));
		Steps(5);
		// Seven frames in, the event frames show (0, 0.25); 0.4 s later they are back at (0, 0).
		Assert.Equal(new Vector2(0, 0.25f), Offset(rig.targetEye));
		Player.Run(0.4f);
		Assert.Equal(new Vector2(0, 0), Offset(rig.targetEye));
		// Back in Idle the eye follows the rig again: y 0.1 gives (0, 0.75), and the gain returns
		// to the rig's 0.3.
		rig.animator.Play("Idle");
		Steps(2);
		Assert.Equal(new Vector2(0, 0.75f), Offset(rig.targetEye));
		Near(0.3f, Gain(rig));
	}

	[Theory]
	[InlineData(0.1f, 0f, 0.75f)]
	[InlineData(0.34f, 0f, 0.25f)]
	[InlineData(0.36f, 0.5f, 0f)]
	[InlineData(0.7f, 0.5f, 0.25f)]
	[InlineData(0.8f, 0f, 0f)]
	public void ConvertRig_RigHeightPicksTheCellOfTheTwoByFourAtlas(float y, float ox, float oy)
	{
		// Eye index 1 writes the cell to the second material and leaves the first at (0, 0). For
		// example, y 0.34 gives (0, 0.25) but 0.36 gives (0.5, 0), so a cell boundary lies between
		// them.
		ConvertRig rig = Face(y, 1);
		Assert.Equal(new Vector2(ox, oy), Offset(rig.targetEye));
		Assert.Equal(new Vector2(0, 0), Offset(rig.targetEye, 0));
	}

	[Fact]
	public void Tail()
	{
		TailBone bone = null;
		Transform tip = null;
		SkinnedMeshRenderer mesh = null;
		Scene(() =>
		{
			// The root sits at y 0.3 with the tip 0.5 to its left, and the blend shape uses the
			// same 0.3 as its ground.
			var root = Obj("Tail", null, 0, 0.3f);
			tip = Obj("Tip", root, -0.5f).transform;
			bone = root.AddComponent<TailBone>();
			bone.child = tip;
			bone.colliders = new TailCollider1[0];
			bone.spring = new Vector3(0, -0.005f, 0);
			var bs = Obj("Body", null).AddComponent<TailBlendShape>();
			bs.target = tip;
			bs.index = 1;
			bs.ground = 0.3f;
			bs.ratio = 100;
			bs.meshRenderer = mesh = bs.gameObject.AddComponent<SkinnedMeshRenderer>();
		});
		float w = 0;
		for (int i = 0; i < 90; i++)
		{
			float y = tip.position.y;
			Player.Step();
			// The expected weight moves halfway each frame toward (0.3 - tip y) × 100, clamped to
			// 0..100, using the tip height from before the step; a tip at 0.2 gives a target of
			// 10, so from 0 the weight becomes 5.
			w = Mathf.Lerp(w, Mathf.Clamp((0.3f - y) * 100, 0, 100), 0.5f);
			Near(w, mesh.GetBlendShapeWeight(1));
			// the animator's rest pose each frame, then the tail on top while dancing for a second
			bone.transform.localRotation = Quaternion.identity;
			bone.UpdateTail(i < 30);
			if (i == 29)
			{
				// After 30 dancing frames the spring has pulled the tip down to between 0.05 and
				// 0.2, while it stays 0.5 from the root.
				Assert.InRange(tip.position.y, 0.05f, 0.2f);
				Near(0.5f, (tip.position - bone.transform.position).magnitude);
			}
		}
		// After 60 frames without dancing, the tip is back at rest and the weight is near 0.
		Near(new Vector3(-0.5f, 0.3f, 0), tip.position);
		Near(0, mesh.GetBlendShapeWeight(1), 0.01f);
	}

	// The tip starts at (-0.5, rootY, 0) with no forces; ex, ey is where a collision puts it before it is held at the bone's length.
	[Theory]
	[InlineData(1, -0.5f, 0.95f, 0.1f, 1f, -0.5f, 1.1f)]
	[InlineData(1, -0.5f, 0.7f, 0.1f, 1f, -0.5f, 1f)]
	[InlineData(2, -0.3f, 0.9f, 0.2f, 1f, -0.434164f, 0.967082f)]
	[InlineData(2, -0.4f, 1f, 0.2f, 1f, -0.5f, 1f)]
	[InlineData(3, -0.5f, 0.9f, 0.1f, 1f, -0.5f, 1.1f)]
	[InlineData(0, 0f, 0f, 0f, 0.03f, -0.5f, 0.1f)]
	public void TailBone_CollidersAndGroundMoveTheTip(int kind, float cx, float cy, float r, float rootY, float ex, float ey)
	{
		TailBone bone = null;
		Scene(() =>
		{
			var root = Obj("Tail", null, 0, rootY);
			bone = root.AddComponent<TailBone>();
			bone.child = Obj("Tip", root, -0.5f).transform;
			// Stiffness, drag, spring and gravity are zeroed so that only the collider or the
			// ground moves the tip in the single update.
			bone.stiffness = bone.drag = 0;
			bone.spring = bone.gravity = Vector3.zero;
			bone.blendMax = 1;
			bone.blendSpeed = 100;
			var c = Obj("Collider", null, cx, cy);
			// Each collider is turned 90 degrees about Z, and kind 3 also gets an offset of 0.05
			// along its local X.
			c.transform.localRotation = Quaternion.Euler(0, 0, 90);
			Type t = kind == 1 ? typeof(TailCollider1) : kind == 2 ? typeof(TailCollider2) : typeof(TailCollider3);
			// Kind 0 means no collider and tests only the ground: with the root at 0.03, the tip
			// is raised to y 0.1.
			bone.colliders = kind == 0 ? new TailCollider1[0] : new[] { (TailCollider1)c.AddComponent(t) };
			if (kind > 0) bone.colliders[0].radius = r;
			if (kind == 3) ((TailCollider3)bone.colliders[0]).offset = new Vector3(0.05f, 0, 0);
		});
		Player.Step();
		bone.UpdateTail(true);
		Vector3 root = new Vector3(0, rootY, 0);
		// The expected tip is the row's point pulled back onto the 0.5 bone length from the root.
		// For (-0.5, 1.1) with the root at (0, 1), the direction (-0.5, 0.1) normalized and scaled
		// by 0.5 gives about (-0.490, 1.098).
		Near(root + (new Vector3(ex, ey, 0) - root).normalized * 0.5f, bone.child.position);
	}

	[Fact]
	public void PoseHelpers()
	{
		Animator anim = null;
		Transform jaw = null, src = null, copy = null, dst = null, fl = null, rev = null, rev1 = null, bone = null;
		Quaternion q = Quaternion.Euler(10, 20, 30);
		Scene(() =>
		{
			var d = Obj("Dancer", null, 1);
			anim = Dancer(d);
			// Root motion is 0.1 in Z a frame, so the 31 frames before the position check give z
			// 3.1 from the start at x 1.
			anim.deltaPosition = new Vector3(0, 0, 0.1f);
			d.AddComponent<ResetPosition>();
			d.AddComponent<OptionAnimationController>();
			jaw = Obj("Jaw", d).transform;
			var cj = d.AddComponent<CloseJaw>();
			cj.target = jaw;
			cj.animator = anim;
			src = Obj("Src", null, 1, 2, 3).transform;
			src.localRotation = Quaternion.Euler(0, 45, 0);
			src.localScale = Vector3.one * 2;
			copy = Obj("Copy", null).transform;
			copy.gameObject.AddComponent<CopyTransform>().source = src;
			dst = Obj("Dst", null).transform;
			d.AddComponent<ExtraAnimation>().extraAnimationData = new[] { new ExtraAnimationData { source = src, destination = dst } };
			var fo = d.AddComponent<FloatObject>();
			fo.target = fl = Obj("Float", d).transform;
			fo.animator = anim;
			fo.amp = 0.5f;
			fo.limitY = 1.2f;
			fo.height = 1;
			rev = Obj("Rev", null).transform;
			rev.localRotation = q;
			rev.gameObject.AddComponent<ReverseRotation>();
			rev1 = Obj("Rev1", null).transform;
			rev1.localRotation = q;
			var r1 = rev1.gameObject.AddComponent<ReverseRotation>();
			r1.reverseAxisX = true;
			r1.reverseAxisY = r1.reverseAxisZ = false;
			bone = Obj("Bone", null).transform;
			Obj("Bone2", bone.gameObject);
			var re = Obj("Ref", null).transform;
			re.localRotation = Quaternion.Euler(0, 90, 0);
			Obj("Ref2", re.gameObject).transform.localRotation = Quaternion.Euler(0, 90, 0);
			var sr = bone.gameObject.AddComponent<SlerpRotation>();
			sr.reference = re;
			sr.level = 2;
		});
		Player.Step();
		// By default ReverseRotation negates the quaternion's Y and Z components; with only X
		// reversed, the X Euler angle flips from 10 to -10.
		Near(new Quaternion(q.x, -q.y, -q.z, q.w), rev.localRotation);
		Near(Quaternion.Euler(-10, 20, 30), rev1.localRotation);
		// With the reference and its child each turned 90 degrees about Y and level 2, the bone
		// and its child both end at 9 degrees.
		Near(Quaternion.Euler(0, 9, 0), bone.localRotation);
		Near(Quaternion.Euler(0, 9, 0), bone.GetChild(0).localRotation);
		// CopyTransform matches world position and rotation and copies local scale, and
		// ExtraAnimation moves its destination to the source's position.
		Near(src.position, copy.position);
		Near(src.rotation, copy.rotation);
		Assert.Equal(src.localScale, copy.localScale);
		Near(src.position, dst.position);
		// The float object stays put until the Dance state plays.
		Assert.Equal(Vector3.zero, fl.localPosition);
		// Dancing: the jaw closes up to maxWeight, the float object bobs (10% a frame toward the capped sine)
		anim.Play("Dance");
		float t = Dt;
		for (int i = 0; i < 30; i++)
		{
			float y = fl.localPosition.y;
			// The jaw is reset to the animator's 30 degrees each frame, and after 30 frames the
			// closing leaves 3 degrees.
			jaw.localRotation = Quaternion.Euler(30, 0, 0);
			Player.Step();
			// The target is 0.5 sin(2πt) + 1 capped at 1.2, with t counted from one frame. On the
			// first frame sin(2π/30) ≈ 0.208 gives 1.104, so y goes from 0 to about 0.110.
			Near(Mathf.Lerp(y, Mathf.Min(0.5f * Mathf.Sin(t * Mathf.PI * 2) + 1, 1.2f), 0.1f), fl.localPosition.y);
			t += Dt;
		}
		Near(Quaternion.Euler(3, 0, 0), jaw.localRotation);
		// Root motion, then OnReset snaps back to the start
		Near(new Vector3(1, 0, 3.1f), anim.transform.position);
		// OnReset returns the dancer to its start at (1, 0, 0).
		anim.SendMessage("OnReset");
		Player.Step();
		Near(new Vector3(1, 0, 0), anim.transform.position);
		// OptionAnimationController fades the Idle layer in over the given time, or at once
		anim.SendMessage("EnableIdle", 1f);
		Steps(15);
		Near(0.5f, anim.GetLayerWeight(1), 0.05f);
		Steps(16);
		Assert.Equal(1f, anim.GetLayerWeight(1));
		Assert.True(anim.GetCurrentAnimatorStateInfo(1).IsName("Idle"));
		anim.SendMessage("DisableIdle", (object)0f);
		Assert.Equal(0f, anim.GetLayerWeight(1));
	}

	[Fact]
	public void IKAndFootprints()
	{
		Animator anim = null;
		Transform lf = null, rf = null;
		GameObject print = Bundle(("Footprint.prefab", Utf("{'name':'Footprint','tag':'Footprint'}"))).LoadAsset<GameObject>("Footprint");
		Scene(() =>
		{
			var d = Obj("Dancer", null);
			anim = Dancer(d);
			var hips = Obj("Hips", d, 0, 0.5f);
			lf = Obj("LeftFoot", hips, 0.2f, -0.45f, 0.1f).transform;
			lf.localRotation = Quaternion.Euler(0, 30, 0);
			rf = Obj("RightFoot", hips, -0.2f, -0.3f).transform;
			Obj("LeftHand", hips, 0.4f, -0.45f);
			Obj("RightHand", hips, -0.4f, 0.2f);
			var f = d.AddComponent<FootIKController>();
			f.leftFoot = lf;
			f.rightFoot = rf;
			d.AddComponent<HandIKController>().thickness = 0.1f;
			d.AddComponent<CreateFootprint>().footprint = print;
		});
		Player.Step();
		// The feet are put on the ground: the left foot's world (0.2, 0.05, 0.1) becomes IK (0.2,
		// 0, 0.1), and the right's (-0.2, 0.2, 0) becomes (-0.2, 0, 0) at full weight.
		Assert.Equal(new Vector3(0.2f, 0, 0.1f), anim.GetIKPosition(AvatarIKGoal.LeftFoot));
		Assert.Equal(new Vector3(-0.2f, 0, 0), anim.GetIKPosition(AvatarIKGoal.RightFoot));
		Assert.Equal(1f, anim.GetIKPositionWeight(AvatarIKGoal.RightFoot));
		// The left hand at y 0.05 is raised to the 0.1 thickness with weight 1, while the right
		// hand at y 0.7 gets weight 0.
		Near(new Vector3(0.4f, 0.1f, 0), anim.GetIKPosition(AvatarIKGoal.LeftHand));
		Assert.Equal(1f, anim.GetIKPositionWeight(AvatarIKGoal.LeftHand));
		Assert.Equal(0f, anim.GetIKPositionWeight(AvatarIKGoal.RightHand));
		// A print under each foot on the first frame, then only for a grounded foot that moved far enough
		GameObject[] prints = GameObject.FindGameObjectsWithTag("Footprint");
		Assert.Equal(2, prints.Length);
		// Prints lie flat 0.01 above the ground, turned 90 degrees about X plus the foot's
		// 30-degree yaw.
		Near(new Vector3(0.2f, 0.01f, 0.1f), prints[0].transform.position);
		Near(Quaternion.Euler(90, 30, 0), prints[0].transform.rotation);
		// Moving the left foot 0.1 is too short, and the right foot at y 0.2 is off the ground
		// however far it moves, so no print is added.
		lf.position += new Vector3(0.1f, 0, 0);
		rf.position += new Vector3(0.5f, 0, 0);
		Player.Step();
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("Footprint").Length);
		// The left foot is now 0.3 from its last print, so a third print appears under it at (0.5,
		// 0.01, 0.1).
		lf.position += new Vector3(0.2f, 0, 0);
		Player.Step();
		prints = GameObject.FindGameObjectsWithTag("Footprint");
		Assert.Equal(3, prints.Length);
		Near(new Vector3(0.5f, 0.01f, 0.1f), prints[2].transform.position);
	}

	[Fact]
	public void DebugAndUiHelpers()
	{
		Animator anim = null;
		Transform mover = null;
		UIWidget near = null, far = null;
		GameObject button = null;
		int clicks = 0;
		Player.RegisterScene("Next", () => Obj("NextMarker", null));
		Scene(() =>
		{
			var d = Obj("Dancer", null);
			d.tag = "Dancer";
			anim = Dancer(d);
			d.AddComponent<ResetPosition>();
			Obj("Tester", null).AddComponent<AnimatorTester>();
			mover = Obj("Mover", null).transform;
			mover.gameObject.AddComponent<DebugDancer>();
			Obj("Touch", null).AddComponent<DebugTouch>();
			near = Obj("Near", null, 0.25f, 0.3f).AddComponent<UIWidget>();
			near.gameObject.AddComponent<CharScaleTween>();
			far = Obj("Far", null, 0.8f, 0.3f).AddComponent<UIWidget>();
			far.gameObject.AddComponent<CharScaleTween>();
			button = Obj("Repeat", null);
			button.AddComponent<RepeatButton>();
			EventDelegate.Add(button.AddComponent<UIButton>().onClick, () => clicks++);
			Obj("DebugGUI", null).AddComponent<DebugGUI>().SceneList = new[] { "Title", "Next" };
		});
		// The debug helpers write to the console, so it is captured into log and restored even if
		// a step throws.
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Player.Touch(new Vector2(0, 0));
			Player.Step();
			DebugUtl.Log(1, "a");
		}
		finally { Console.SetOut(console); }
		Assert.Contains("DebugTouch Update: touch phase began", log.ToString());
		// DebugUtl.Log(1, "a") must print 1, a as a line of its own.
		Assert.Contains("1, a" + Environment.NewLine, log.ToString());
		// CharScaleTween: the item near the centre grows and comes to the front
		Assert.Equal(new Vector3(0.75f, 0.75f, 1), near.transform.localScale);
		Assert.Equal(0f, near.transform.localPosition.y);
		Assert.Equal(10, near.depth);
		Assert.Equal(new Vector3(0.6f, 0.6f, 0.6f), far.transform.localScale);
		Assert.Equal(2, far.depth);
		// After its click handler and a reset to the centre, the near item keeps scale 0.75 on the
		// next step.
		near.GetComponent<CharScaleTween>().onClicked();
		near.transform.localPosition = Vector3.zero;
		// AnimatorTester found the tagged dancer and plays its Enter; a number key plays that state
		Player.Step();
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("C.Enter"));
		Assert.Equal(new Vector3(0.75f, 0.75f, 1), near.transform.localScale);
		// Alpha3 leads to C.Dance1, and the arrow keys move the DebugDancer object 0.1 in Z (up)
		// and X (right) over the next frames.
		Player.PressKey(KeyCode.Alpha3);
		Player.PressKey(KeyCode.UpArrow);
		Player.PressKey(KeyCode.RightArrow);
		Player.Step();
		Steps(2);
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("C.Dance1"));
		Near(new Vector3(0.1f, 0, 0.1f), mover.position);
		// RepeatButton: one click every 26 frames while held
		button.SendMessage("OnPress", true);
		// While held there is no click in the first 25 frames and there are two by frame 52; after
		// release, 30 more frames add none.
		Steps(25);
		Assert.Equal(0, clicks);
		Steps(27);
		Assert.Equal(2, clicks);
		button.SendMessage("OnPress", false);
		Steps(30);
		Assert.Equal(2, clicks);
		// DebugGUI loads the scene whose button is clicked
		Player.ClickGui("Next");
		Player.Step();
		Assert.Equal("Next", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("NextMarker"));
	}

	[Fact]
	public void SingletonLoaderLoadsTheManagers()
	{
		SingletonLoader loader = SingletonLoader.sharedInstance;
		string[] names = { "AppSystemManager", "AppServerStatusManager", "UserServerManager", "UIDialogManager", "WebViewManager", "FadeManager", "AssetBundleLoadManager" };
		// The loader lists seven manager prefabs in this order, and Initialize registers one
		// object per name in Managers.
		Assert.Equal(names, loader.singletonLoaderObjects.Select(o => o.singleton.name));
		Initializer.Initialize();
		Assert.Equal(names.OrderBy(n => n), SingletonLoader.Managers.Keys.Cast<string>().OrderBy(n => n));
		var fade = (GameObject)SingletonLoader.Managers["FadeManager"];
		// The FadeManager object stays active after a scene load.
		Scene(() => { });
		Assert.True(fade != null && fade.activeInHierarchy);
		// the list as the Inspector edits it: insert before the selected, move it down, delete
		loader.singletonLoaderObjects[1].selected = true;
		loader.Insert();
		Assert.Null(loader.singletonLoaderObjects[1].singleton);
		loader.Unselect();
		loader.singletonLoaderObjects[2].task = SingletonLoaderObjectBase.Task.Down;
		loader.singletonLoaderObjects[2].isWorking = true;
		loader.DoTask();
		loader.SelectInverse();
		loader.singletonLoaderObjects[1].selected = loader.singletonLoaderObjects[3].selected = false;
		loader.Delete();
		Assert.Equal(new[] { null, "AppServerStatusManager" }, loader.singletonLoaderObjects.Select(o => o.singleton == null ? null : o.singleton.name));
	}

	// Entries as "name" + "*" (selected) + task (^ up, v down, x delete) + "?" (task not working); "_" has no value.
	[Theory]
	[InlineData("Insert", "A*,B,C*", "_,A*,B,_,C*")]
	[InlineData("Delete", "A*,B,C*", "B")]
	[InlineData("Delete", "A*,B*", "")]
	[InlineData("Unselect", "A*,B,C*", "A,B,C")]
	[InlineData("SelectInverse", "A*,B", "A,B*")]
	[InlineData("DoTask", "A,B^,C", "B,A,C")]
	[InlineData("DoTask", "A^,Bv", "A,B")]
	[InlineData("DoTask", "Av,Bv,C", "A,B,C")]
	[InlineData("DoTask", "A,B^?,Cx", "A,B^?,_")]
	public void SingletonLoaderBase_ListEdits(string edit, string before, string after)
	{
		// A fresh loader whose entries are built from the row's notation, each with a new
		// GameObject named by its first letter.
		var loader = ScriptableObject.CreateInstance<SingletonLoader>();
		loader.singletonLoaderObjects = before.Split(',').Select(e => new SingletonLoaderObject
		{
			singleton = new GameObject(e.Substring(0, 1)),
			selected = e.Contains('*'),
			task = e.Contains('^') ? SingletonLoaderObjectBase.Task.Up : e.Contains('v') ? SingletonLoaderObjectBase.Task.Down : e.Contains('x') ? SingletonLoaderObjectBase.Task.Delete : SingletonLoaderObjectBase.Task.None,
			isWorking = !e.Contains('?')
		}).ToArray();
		// Calls the public parameterless method named by the row on the base type.
		typeof(SingletonLoaderBase).GetMethod(edit).Invoke(loader, null);
		// Task letters are taken from "?x^v" by the enum's numeric value, so this relies on
		// Delete, Up and Down being 1, 2 and 3. A Delete task leaves an empty slot, shown as "_",
		// instead of shortening the list.
		Assert.Equal(after, string.Join(",", loader.singletonLoaderObjects.Select(o => (o.singleton == null ? "_" : o.singleton.name) + (o.selected ? "*" : "")
			+ (o.task == SingletonLoaderObjectBase.Task.None ? "" : "?x^v"[(int)o.task]) + (o.task != SingletonLoaderObjectBase.Task.None && !o.isWorking ? "?" : ""))));
	}

	[Fact]
	public void CurrentAssemblyListsTheScriptAssemblies()
	{
		// The script assemblies must be exactly the one holding AppDefine and the one holding
		// UILabel, compared by name regardless of order.
		var expected = new[] { typeof(AppDefine).Assembly, typeof(UILabel).Assembly };
		Assert.Equal(expected.Select(a => a.GetName().Name).OrderBy(n => n), CurrentAssembly.assemblies.Select(a => a.GetName().Name).OrderBy(n => n));
	}
}
