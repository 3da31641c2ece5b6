// Stand-in for the game's servers: settings, user registration and items, web pages and asset bundles on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
	public class StubServer
	{
		static readonly Regex settingsPath = new Regex("^/documents/Android_([^/]+)/AppData_Android\\.json$");
		static readonly Regex itemsPath = new Regex("^/api/v1/users/([0-9]+)/items/?$");
		static readonly Regex pagePath = new Regex("^/pages/([A-Za-z0-9_-]+\\.html)$");
		static readonly Regex bundlePath = new Regex("^/AssetBundles/Android/([A-Za-z0-9_.-]+)$");

		readonly HttpListener mListener;
		readonly List<string> mRequests = new List<string>();
		readonly Dictionary<long, List<int>> mItems = new Dictionary<long, List<int>>();
		readonly Dictionary<string, object> mSettings = new Dictionary<string, object>();
		long mLastUserId;
		volatile bool mOffline;

		public string BaseUrl { get; private set; }
		public bool Offline { get { return mOffline; } set { mOffline = value; } }
		public static string DataPath { get { return Path.Combine(AppContext.BaseDirectory, "server-data"); } }

		public IReadOnlyList<string> Requests
		{
			get { lock (mRequests) return mRequests.ToArray(); }
		}

		StubServer(HttpListener listener, int port)
		{
			mListener = listener;
			BaseUrl = "http://127.0.0.1:" + port;
		}

		public static StubServer Start()
		{
			for (int attempt = 0; ; attempt++)
			{
				int port = FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try { listener.Start(); }
				catch (HttpListenerException) when (attempt < 10) { listener.Close(); continue; }
				StubServer server = new StubServer(listener, port);
				Task.Run(server.AcceptLoop);
				return server;
			}
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		// One settings key changed (null: removed) in what the settings file serves from now on.
		public void SetSetting(string key, object value)
		{
			lock (mSettings) mSettings[key] = value;
		}

		public void Stop()
		{
			if (mListener.IsListening) mListener.Stop();
			mListener.Close();
		}

		public void GrantItem(long userId, int itemId)
		{
			lock (mItems)
			{
				if (!mItems.TryGetValue(userId, out List<int> items)) mItems[userId] = items = new List<int>();
				items.Add(itemId);
			}
		}

		async Task AcceptLoop()
		{
			while (mListener.IsListening)
			{
				HttpListenerContext context;
				try { context = await mListener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = request.Url.AbsolutePath;
			lock (mRequests) mRequests.Add(request.HttpMethod + " " + path);
			int status = 404;
			string type = "text/plain; charset=utf-8";
			byte[] body = null;
			try
			{
				if (mOffline) status = 503;
				else status = Route(request, path, ref type, ref body);
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}
			try
			{
				HttpListenerResponse response = context.Response;
				response.StatusCode = status;
				if (body == null) body = Encoding.UTF8.GetBytes(status + "\n");
				response.ContentType = type;
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
				response.Close();
			}
			catch (Exception) { }
		}

		int Route(HttpListenerRequest request, string path, ref string type, ref byte[] body)
		{
			bool get = request.HttpMethod == "GET";
			Match m;
			if (get && (m = settingsPath.Match(path)).Success)
			{
				string text = File.ReadAllText(Path.Combine(DataPath, "documents", "AppData_Android.json"));
				using (JsonDocument doc = JsonDocument.Parse(text))
				{
					if (doc.RootElement.GetProperty("AppVersion").GetString() != m.Groups[1].Value) return 404;
				}
				text = text.Replace("{base}", BaseUrl);
				lock (mSettings)
				{
					if (mSettings.Count > 0)
					{
						var json = JsonSerializer.Deserialize<Dictionary<string, object>>(text);
						foreach (KeyValuePair<string, object> setting in mSettings)
						{
							if (setting.Value == null) json.Remove(setting.Key); else json[setting.Key] = setting.Value;
						}
						text = JsonSerializer.Serialize(json);
					}
				}
				return Json(text, ref type, ref body);
			}
			if (path == "/api/v1/users/" || path == "/api/v1/users")
			{
				if (request.HttpMethod != "POST") return 405;
				string form;
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
				if (!form.Contains("uuid") || !form.Contains("platform")) return 400;
				long id = Interlocked.Increment(ref mLastUserId);
				string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
				// The game reads user_id with JsonUtility.Get<string>, so the numeric id goes out as a string.
				return Json(JsonSerializer.Serialize(new Dictionary<string, string> { { "user_id", id.ToString() }, { "auth_token", token } }), ref type, ref body);
			}
			if (get && (m = itemsPath.Match(path)).Success)
			{
				long userId = long.Parse(m.Groups[1].Value);
				List<Dictionary<string, int>> items = new List<Dictionary<string, int>>();
				lock (mItems)
				{
					if (mItems.TryGetValue(userId, out List<int> granted))
						foreach (int itemId in granted) items.Add(new Dictionary<string, int> { { "id", itemId } });
				}
				return Json(JsonSerializer.Serialize(new Dictionary<string, object> { { "items", items } }), ref type, ref body);
			}
			if (get && (m = pagePath.Match(path)).Success)
			{
				string file = Path.Combine(DataPath, "pages", m.Groups[1].Value);
				if (!File.Exists(file)) return 404;
				type = "text/html; charset=utf-8";
				body = File.ReadAllBytes(file);
				return 200;
			}
			if (get && (m = bundlePath.Match(path)).Success)
			{
				string folder = Path.Combine(DataPath, "AssetBundles", "Android", m.Groups[1].Value);
				if (m.Groups[1].Value.StartsWith(".") || !Directory.Exists(folder)) return 404;
				type = "application/octet-stream";
				body = Zip(folder);
				return 200;
			}
			return 404;
		}

		static int Json(string text, ref string type, ref byte[] body)
		{
			type = "application/json; charset=utf-8";
			body = Encoding.UTF8.GetBytes(text);
			return 200;
		}

		static byte[] Zip(string folder)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					{
						string name = Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/');
						zip.CreateEntryFromFile(file, name);
					}
				}
				return stream.ToArray();
			}
		}
	}
}
