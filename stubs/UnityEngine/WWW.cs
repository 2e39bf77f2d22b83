// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm make real HTTP requests. A request
// starts when the WWW is made and is waited for the first time its result is read, so runs stay
// repeatable in simulated time.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add((fieldName, contents, fileName, mimeType)); }

		internal HttpContent ToContent()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			var content = new MultipartFormDataContent();
			foreach (var f in fields)
				content.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (var f in files)
			{
				var bytes = new ByteArrayContent(f.data);
				bytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mimeType ?? "application/octet-stream");
				content.Add(bytes, f.field, f.fileName);
			}
			return content;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<HttpResponseMessage> mTask;
		byte[] mBytes;
		string mError;
		bool mDone;

		public readonly string url;

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.ToContent()) { }

		WWW(string url, HttpContent content)
		{
			this.url = url;
			try
			{
				mTask = content == null ? sClient.GetAsync(url) : sClient.PostAsync(url, content);
			}
			catch (Exception e)
			{
				mError = e.Message;
				mDone = true;
			}
		}

		void Complete()
		{
			if (mDone)
				return;
			mDone = true;
			try
			{
				HttpResponseMessage response = mTask.GetAwaiter().GetResult();
				mBytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode)
					mError = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				mError = (e.InnerException ?? e).Message;
			}
		}

		/// <summary>
		/// Blocks until the response has arrived and then always gives true. Unity's WWW gives
		/// false while a download is in progress and does not block.
		/// </summary>
		public bool isDone { get { Complete(); return true; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public string error { get { Complete(); return mError; } }
		public byte[] bytes { get { Complete(); return mBytes ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// Gives a blank 8 by 8 texture named after the URL, whereas Unity decodes the downloaded
		/// image.
		/// </summary>
		public Texture2D texture { get { Complete(); return new Texture2D(8, 8) { name = url }; } }

		public void Dispose() { }
	}
}
