// Test helpers: each test starts from an empty engine (no objects, time zero, a fresh data folder) and
// fails on any exception the game's scripts log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velririo.Tests
{
	public abstract class EngineTest : IDisposable
	{
		protected readonly List<string> Errors = new List<string>();
		private readonly Application.LogCallback m_log;

		protected EngineTest()
		{
			EngineHost.Reset();
			EngineHost.SceneBuilder = null;
			EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "velririo-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Random.seed = 1;
			// The profile outlives its controller in a static (GameProfileController.Data): no test's profile reaches the next.
			typeof(GameProfileController).GetField("m_staticData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			m_log = (message, stack, type) =>
			{
				if (type == LogType.Exception)
				{
					Errors.Add(message + "\n" + stack);
				}
			};
			Application.RegisterLogCallback(m_log);
		}

		protected static void Frames(int p_count, float p_deltaTime = 0.02f)
		{
			for (int i = 0; i < p_count; i++)
			{
				EngineHost.Step(p_deltaTime);
			}
		}

		/// <summary>A TCP port of this machine that nothing listens on now.</summary>
		protected static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>An HTTP server on p_port of this machine answering each request with the bytes
		/// p_answer gives for its path.</summary>
		protected static HttpListener Serve(int p_port, Func<string, byte[]> p_answer)
		{
			HttpListener server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:" + p_port + "/");
			server.Start();
			new Thread(delegate()
			{
				while (server.IsListening)
				{
					try
					{
						HttpListenerContext context = server.GetContext();
						byte[] body = p_answer(context.Request.Url.AbsolutePath);
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
					catch (HttpListenerException)
					{
					}
				}
			}) { IsBackground = true }.Start();
			return server;
		}

		public virtual void Dispose()
		{
			Application.RegisterLogCallback(null);
			EngineHost.Reset();
			Assert.True(Errors.Count == 0, string.Join("\n", Errors));
		}
	}
}
