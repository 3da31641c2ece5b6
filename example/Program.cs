// The start: the engine host's part. Starts the server stand-in, loads a scene and runs frames from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStub;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Kept in a static field so that the grant command can credit items on the running server and
	/// Main can stop it.
	/// </summary>
	static StubServer server;

	public static void Main(string[] args)
	{
		// The first argument that does not start with -- names the scene, and Main is used without
		// one: for example, Game --fresh starts Game on an emptied data folder.
		string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "Main";
		string data = Path.Combine(Directory.GetCurrentDirectory(), "example-data");
		// --fresh deletes the whole example-data folder before it is created again, so nothing
		// saved there by an earlier run remains.
		if (args.Contains("--fresh") && Directory.Exists(data)) Directory.Delete(data, true);
		Directory.CreateDirectory(data);
		server = StubServer.Start();
		try
		{
			// Both are set before any scene is loaded, so everything created afterwards sees the
			// local server URL and this data folder.
			AppDefine.urlAppDataJson = server.BaseUrl + "/documents";
			Player.PersistentDataPath = data;
			Scenes.RegisterAll();
			// The boot (Main) downloads the bundles, but now stops at the service-closed dialog: a start
			// past it runs the boot's own download once when this data folder has none yet.
			if (scene != "Main" && !Directory.Exists(Path.Combine(data, "AssetBundles")))
			{
				Console.WriteLine("(no downloaded bundles yet: running the boot's download)");
				Download();
			}
			Player.LoadScene(scene);
			string line;
			// Reads commands until the input ends or quit arrives, since Command returns false
			// only for quit.
			while ((line = Console.ReadLine()) != null && Command(line.Trim())) { }
			PlayerPrefs.Save(); // as the player writes them when the app quits
		}
		finally { server.Stop(); }
	}

	/// <summary>
	/// Repeats the boot's download without the boot scene. It creates the managers and steps frames
	/// until the server status manager reports active, for at most 300 frames, returning quietly if
	/// it never does. It then runs StartDownload until DownloadProgress reaches 1 or 900 frames
	/// pass.
	/// </summary>
	public static void Download()
	{
		Initializer.Initialize();
		for (int i = 0; i < 300 && !AppServerStatusManager.sharedInstance.isActive(); i++) Player.Step();
		if (!AppServerStatusManager.sharedInstance.isActive()) return;
		AssetBundleLoadManager abm = AssetBundleLoadManager.sharedInstance;
		abm.StartCoroutine(abm.StartDownload());
		for (int i = 0; i < 900 && abm.DownloadProgress < 1f; i++) Player.Step();
	}

	/// <summary>
	/// Invariant culture, so 0.5 parses the same whatever the machine's locale.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Command(string line)
	{
		// Blank lines and lines starting with # are skipped without an echo.
		if (line.Length == 0 || line.StartsWith("#")) return true;
		Console.WriteLine("> " + line);
		// Splits the line into the command word and the rest: drag poke_Scroll View -300 gives
		// drag and poke_Scroll View -300.
		string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		// Any exception from a command is printed, and the loop goes on, so a bad line never ends
		// the session.
		try
		{
			switch (w[0])
			{
				case "wait": Player.Run(F(arg)); break;
				case "frames": for (int i = int.Parse(arg); i > 0; i--) Player.Step(); break;
				// The press goes to the screen centre, and one frame is stepped so that the game
				// handles it.
				case "touch": Player.Touch(new Vector2(Screen.width / 2f, Screen.height / 2f)); Player.Step(); break;
				case "click": Find(arg)?.SendMessage("OnClick"); Player.Step(); break;
				case "drag":
					// The last space separates the object name, which may itself contain spaces,
					// from the horizontal delta, so poke_Scroll View -300 drags that object by
					// -300 in x.
					int k = arg.LastIndexOf(' ');
					Find(arg.Substring(0, k))?.SendMessage("OnDrag", new Vector2(F(arg.Substring(k + 1)), 0f)); Player.Step(); break;
				// Key names match without regard to case, so key escape finds KeyCode.Escape.
				case "key": Player.PressKey(Enum.Parse<KeyCode>(arg, true)); Player.Step(); break;
				case "accel":
					float[] a = arg.Split(' ').Select(F).ToArray();
					// accel needs three numbers; with fewer, the indexing throws and the catch
					// below reports it.
					Player.Acceleration = new Vector3(a[0], a[1], a[2]); break;
				case "pause": Player.SetPause(true); break;
				case "resume": Player.SetPause(false); Player.Step(); break;
				case "dialog": Console.WriteLine(DialogManager.Instance.Answer(arg == "yes") ? "(answered)" : "(no dialog open)"); Player.Step(); break;
				case "webview":
					if (UniWebView.current == null) { Console.WriteLine("(no web view open)"); break; }
					if (arg == "close") UniWebView.current.RequestClose();
					else UniWebView.current.ReceiveMessage(arg.Substring(arg.IndexOf(' ') + 1));
					Player.Step(); break;
				case "gui": Player.ClickGui(arg); Player.Step(); break;
				// Credits the server-side account whose id is the app's OdopokeID, parsed as a
				// long.
				case "grant": server.GrantItem(long.Parse(AppDataManager.sharedInstance.OdopokeID), int.Parse(arg)); break;
				case "load": Player.LoadScene(arg); break;
				case "dump": Dump(); break;
				case "quit": return false;
				default: Console.WriteLine("(unknown command: " + w[0] + ")"); break;
			}
		}
		catch (Exception e) { Console.WriteLine("(" + w[0] + " failed: " + e.Message + ")"); }
		return true;
	}

	static GameObject Find(string name)
	{
		// GameObject.Find sees only active objects; on a miss the callers' ?. skips the message,
		// but they still step a frame.
		GameObject go = GameObject.Find(name);
		if (go == null) Console.WriteLine("(no active object named " + name + ")");
		return go;
	}

	// The engine keeps its scene list internal; the dump reads it as an editor's hierarchy view would.
	static void Dump()
	{
		// Only objects without a parent start the tree, and Lines recurses from them.
		var all = (List<GameObject>)typeof(Player).GetField("Objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Console.Write(Lines(all.Where(go => go.transform.parent == null).Select(go => go.transform), ""));
	}

	// Active objects with their label text, sprite name and a zero alpha; runs of equal siblings once, counted.
	static string Lines(IEnumerable<Transform> list, string indent)
	{
		// Inactive objects are left out together with their whole subtrees.
		var blocks = list.Where(t => t.gameObject.activeSelf).Select(t => Line(t, indent)).ToList();
		string all = "";
		for (int i = 0, n; i < blocks.Count; i += n)
		{
			// n counts the following sibling blocks that are textually identical, subtrees
			// included: three equal Light blocks print once, with (x3) inserted before the first
			// newline.
			for (n = 1; i + n < blocks.Count && blocks[i + n] == blocks[i]; n++) { }
			all += n > 1 ? blocks[i].Insert(blocks[i].IndexOf('\n'), " (x" + n + ")") : blocks[i];
		}
		return all;
	}

	static string Line(Transform t, string indent)
	{
		UILabel label = t.GetComponent<UILabel>();
		UISprite sprite = t.GetComponent<UISprite>();
		UIRect rect = t.GetComponent<UIRect>();
		// A UIRect at alpha 0 or below marks the object hidden; its line gives its child count
		// instead of listing the children.
		bool hidden = rect != null && rect.alpha <= 0f;
		// A line reads like Score_Label "0" or Page1_Sprite [tutorial_01@2x], indented two spaces
		// per level.
		string line = indent + t.name + (label != null ? " \"" + label.text + "\"" : "") + (sprite != null && sprite.spriteName != null ? " [" + sprite.spriteName + "]" : "")
			+ (hidden ? " (alpha 0" + (t.childCount > 0 ? ", " + t.childCount + " children not shown)" : ")") : "") + "\n";
		return hidden ? line : line + Lines(Enumerable.Range(0, t.childCount).Select(t.GetChild), indent + "  ");
	}
}
