// Test host: each test starts from a clean engine, its own save folder and a running server stand-in.
using System;
using System.IO;
using GameServerStub;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Host : IDisposable
{
	protected readonly StubServer server;
	protected readonly string data;

	protected Host()
	{
		Player.Reset();
		data = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Player.PersistentDataPath = data;
		server = StubServer.Start();
		AppDefine.urlAppDataJson = server.BaseUrl + "/documents";
		Scenes.RegisterAll();
	}

	// Runs frames until the condition holds; false when it never does within the time given.
	protected static bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds; t += 1f / 30f)
		{
			if (done()) return true;
			Player.Step();
		}
		return done();
	}

	protected static bool Shown(string name) { return GameObject.Find(name) != null; }

	// The boot's steps behind the closing-date check: the managers and the server settings.
	protected static void Boot()
	{
		Initializer.Initialize();
		Assert.True(RunUntil(() => AppServerStatusManager.sharedInstance.isActive()));
	}

	// The boot's own download, as the start runs it for scenes started behind the closing-date check.
	protected static void Download()
	{
		Program.Download();
		Assert.True(AppServerStatusManager.sharedInstance.isActive());
		Assert.True(AssetBundleLoadManager.sharedInstance.DownloadProgress >= 1f);
	}

	// A new launch on the same save folder.
	protected void Relaunch()
	{
		Player.Reset();
		Player.PersistentDataPath = data;
		Scenes.RegisterAll();
	}

	// The characters opened with nuts, in the table's order.
	protected static readonly string[] Odemashi = { "Pikachu0000", "Gekogashira0000", "Harimaron0000", "Luchabull0000", "Maaiika0000", "Sonans0000", "Tairenar0000", "Yancham0000" };

	protected static void Open(int n) { for (int i = 0; i < n; i++) AppDataManager.sharedInstance.AddOpenedCharacter(Odemashi[i]); }

	protected static void Click(string name) { GameObject.Find(name).SendMessage("OnClick"); Player.Step(); }

	protected static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	public void Dispose()
	{
		Player.Reset();
		server.Stop();
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
