// Stand-in for the Unity engine: WWW (real HTTP through HttpClient), WWWForm and CustomYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// The request runs on the thread pool; isDone is false in the frame that made it and true from the
	// next one on (waiting for the answer then), so a yielded WWW always resumes one frame later.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task mTask;
		readonly int mFrame;
		byte[] mBytes;
		string mError;

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.mFields)) { }
		WWW(string url, HttpContent post)
		{
			mFrame = Time.frameCount;
			mTask = Fetch(url, post);
		}

		async Task Fetch(string url, HttpContent post)
		{
			try
			{
				using (HttpResponseMessage r = post == null ? await sClient.GetAsync(url).ConfigureAwait(false) : await sClient.PostAsync(url, post).ConfigureAwait(false))
				{
					mBytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { mBytes = new byte[0]; mError = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message; }
		}

		public bool isDone
		{
			get
			{
				if (Time.frameCount == mFrame) return false;
				mTask.Wait();
				return true;
			}
		}
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? mError : null; } }
		public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
		public string text { get { return isDone ? TextAsset.Decode(mBytes) : ""; } }

		public void Dispose() { }
	}
}
