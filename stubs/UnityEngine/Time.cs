// Stand-in for the Unity engine: Time, driven by the host's frames (Player.Step).
namespace UnityEngine
{
	public static class Time
	{
		internal const float FixedStep = 0.02f;
		static double sTime, sRealTime;

		public static float deltaTime { get; internal set; }
		public static float time { get { return (float)sTime; } }
		public static float realtimeSinceStartup { get { return (float)sRealTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			sTime += deltaTime;
			// Real time here counts only stepped frames, unlike Unity's wall clock.
			sRealTime += dt;
			frameCount++;
		}

		internal static void Reset()
		{
			sTime = sRealTime = 0;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
