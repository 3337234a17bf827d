// Stand-in for the profile service behind GameConfiguration.ServiceUrl, on 127.0.0.1: a GET answers the
// stored profile with its version ({"version": n, "data": {...}}); a POST stores the posted profile and
// answers the new version.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Services
{
	public sealed class ProfileService : IDisposable
	{
		private readonly HttpListener m_listener = new HttpListener();
		private readonly object m_lock = new object();
		private string m_profile = "{}";
		private int m_version;

		public ProfileService(int p_port)
		{
			Url = "http://127.0.0.1:" + p_port + "/profile/";
			m_listener.Prefixes.Add(Url);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public string Url { get; private set; }

		/// <summary>The profile stored last (JSON) and its version.</summary>
		public string Profile
		{
			get { lock (m_lock) { return m_profile; } }
		}

		public int Version
		{
			get { lock (m_lock) { return m_version; } }
		}

		public void Store(string p_profile, int p_version)
		{
			lock (m_lock)
			{
				m_profile = p_profile;
				m_version = p_version;
			}
		}

		private void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				string answer;
				lock (m_lock)
				{
					if (context.Request.HttpMethod == "POST")
					{
						m_profile = new StreamReader(context.Request.InputStream).ReadToEnd();
						m_version++;
						answer = "{\"version\": " + m_version + "}";
					}
					else
					{
						answer = "{\"version\": " + m_version + ", \"data\": " + m_profile + "}";
					}
				}
				byte[] body = Encoding.UTF8.GetBytes(answer);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			m_listener.Close();
		}
	}
}
