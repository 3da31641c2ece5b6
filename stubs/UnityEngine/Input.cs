// Stand-in for the Unity engine: Input (keys, touches, acceleration), fed by the host for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly List<Touch> sNextTouches = new List<Touch>();
		internal static readonly HashSet<KeyCode> sNextKeys = new HashSet<KeyCode>();
		internal static Vector3 sAcceleration;
		static Touch[] sTouches = new Touch[0];
		static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysUp = new HashSet<KeyCode>();

		internal static void BeginFrame()
		{
			sTouches = sNextTouches.ToArray();
			sNextTouches.Clear();
			sKeysUp = sKeys;
			sKeys = new HashSet<KeyCode>(sNextKeys);
			sNextKeys.Clear();
		}

		internal static void Reset()
		{
			sNextTouches.Clear();
			sNextKeys.Clear();
			sTouches = new Touch[0];
			sKeys = new HashSet<KeyCode>();
			sKeysUp = new HashSet<KeyCode>();
			sAcceleration = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
		/// <summary>
		/// True on every frame the key is held, unlike Unity, where it is true only on the first
		/// frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key); }
		/// <summary>
		/// True for keys held in the last frame even if they are still held; Unity reports only the
		/// release frame.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return sKeysUp.Contains(key); }

		public static int touchCount { get { return sTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }

		public static Vector3 acceleration { get { return sAcceleration; } }
		public static int accelerationEventCount { get { return sAcceleration == Vector3.zero ? 0 : 1; } }
	}

	public struct Touch
	{
		internal Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Escape = 27,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		E = 101, Q = 113, R, T = 116, U, W = 119, Y = 121,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
	}
}
