// Stand-in for the Unity engine: AudioClip and AudioSource (no sound; play state and timing only).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }

		// Seconds of a WAV file: the data chunk's size over the fmt chunk's byte rate.
		internal static float WavLength(byte[] d)
		{
			int byteRate = 0;
			for (int i = 12; i + 8 <= d.Length;)
			{
				int size = BitConverter.ToInt32(d, i + 4);
				string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
				if (id == "fmt " && i + 20 <= d.Length) byteRate = BitConverter.ToInt32(d, i + 16);
				else if (id == "data") return byteRate > 0 ? Math.Min(size, d.Length - i - 8) / (float)byteRate : 0;
				i += 8 + size + (size & 1);
			}
			return 0;
		}
	}

	public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		public AudioVelocityUpdateMode velocityUpdateMode;
		float mTime, mOneShot;
		bool mPlaying, mPaused;

		public bool isPlaying { get { return (mPlaying && !mPaused) || mOneShot > 0; } }

		public void Play() { mPlaying = clip != null; mPaused = false; mTime = 0; }
		public void Stop() { mPlaying = mPaused = false; mTime = mOneShot = 0; }
		public void Pause() { mPaused = true; }
		public void UnPause() { mPaused = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			// No sound is made and volumeScale is ignored, unlike Unity, which plays the clip;
			// only the shot's duration, clip length over absolute pitch, is tracked.
			if (clip != null) mOneShot = Math.Max(mOneShot, clip.length / Math.Max(Math.Abs(pitch), 0.01f));
		}

		internal override void OnEngineFrame()
		{
			float dt = Time.deltaTime;
			mOneShot = Math.Max(0, mOneShot - dt);
			if (!mPlaying || mPaused || clip == null) return;
			mTime += dt * Math.Abs(pitch);
			if (mTime < clip.length) return;
			if (loop && clip.length > 0) mTime %= clip.length;
			else { mPlaying = false; mTime = 0; }
		}
	}
}
