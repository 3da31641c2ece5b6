// Stand-in for the Unity engine: Application (platform, paths, scenes, URLs, screenshots, quit).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static readonly string DefaultPersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
		internal static string sPersistentDataPath = DefaultPersistentDataPath;
		// The smallest valid PNG: one transparent pixel.
		static readonly byte[] sBlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>
		/// Always reports Android, whatever the host runs on, unlike Unity.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(sPersistentDataPath); return sPersistentDataPath; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Player.LoadScene(name); }

		public static void OpenURL(string url)
		{
			Player.OpenedUrls.Add(url);
			Console.WriteLine("Application.OpenURL: " + url);
		}

		public static void CaptureScreenshot(string filename)
		{
			string path = Path.Combine(persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Writes a blank one-pixel PNG at once instead of the rendered frame.
			File.WriteAllBytes(path, sBlankPng);
		}

		/// <summary>
		/// Only prints; Unity closes the player.
		/// </summary>
		public static void Quit() { Console.WriteLine("Application.Quit"); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, PS3 = 9, XBOX360 = 10 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "3f2a9c1e7b5d4e8fa0c6b2d9e1f47a85"; } }
	}
}
