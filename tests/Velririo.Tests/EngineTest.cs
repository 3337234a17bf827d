// Test helpers: each test starts from an empty engine (no objects, time zero, a fresh data folder) and
// fails on any exception the game's scripts log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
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

		public virtual void Dispose()
		{
			Application.RegisterLogCallback(null);
			EngineHost.Reset();
			Assert.True(Errors.Count == 0, string.Join("\n", Errors));
		}
	}
}
