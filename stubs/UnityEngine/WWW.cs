// Stand-in for the engine's WWW: a real HTTP GET or POST with HttpClient (file:// reads the file),
// done in the background and waited for by a coroutine.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		/// <summary>
		/// Each request here fails after ten seconds, unlike Unity's WWW, which has no timeout of
		/// its own.
		/// </summary>
		private static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private readonly Task m_task;
		private byte[] m_bytes = new byte[0];
		private string m_error;

		public WWW(string p_url) : this(p_url, null, null) { }

		public WWW(string p_url, byte[] p_postData, Hashtable p_headers)
		{
			url = p_url;
			if (p_url.StartsWith("file://", StringComparison.Ordinal))
			{
				string path = p_url.Substring("file://".Length);
				if (File.Exists(path))
				{
					m_bytes = File.ReadAllBytes(path);
				}
				else
				{
					m_error = "Couldn't open file " + path;
				}
				m_task = Task.CompletedTask;
				return;
			}
			m_task = Fetch(p_url, p_postData, p_headers);
		}

		private async Task Fetch(string p_url, byte[] p_postData, Hashtable p_headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(p_postData == null ? HttpMethod.Get : HttpMethod.Post, p_url);
				if (p_postData != null)
				{
					request.Content = new ByteArrayContent(p_postData);
				}
				if (p_headers != null)
				{
					foreach (DictionaryEntry header in p_headers)
					{
						string key = header.Key.ToString();
						if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
						{
							request.Content.Headers.Remove(key);
							request.Content.Headers.TryAddWithoutValidation(key, header.Value.ToString());
						}
						else
						{
							request.Headers.TryAddWithoutValidation(key, header.Value.ToString());
						}
					}
				}
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return m_task.IsCompleted; }
		}

		public string error
		{
			get { return isDone ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return isDone ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>A blank texture: images are not decoded.</summary>
		public Texture2D texture
		{
			get { return new Texture2D(); }
		}

		/// <summary>
		/// This stub's Dispose does nothing, unlike Unity, whose Dispose aborts a download still in
		/// progress.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
