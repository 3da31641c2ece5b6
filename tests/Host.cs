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

	protected static void Click(string name) { GameObject.Find(name).SendMessage("OnClick"); Player.Step(); }

	protected static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	public void Dispose()
	{
		Player.Reset();
		server.Stop();
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
