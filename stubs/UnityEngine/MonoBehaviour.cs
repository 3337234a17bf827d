// Stand-in for the engine's MonoBehaviour: the engine's calls by name (Awake, OnEnable, Start,
// Update, ...), enabled, coroutines (by IEnumerator or by name) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		internal override void OnEnabledChanged()
		{
			if (!m_awoken || m_destroyed || !gameObject.IsLive)
			{
				return;
			}
			if (enabled)
			{
				Call("OnEnable");
				Engine.ScheduleStart(this);
			}
			else
			{
				Call("OnDisable");
			}
		}

		/// <summary>Runs when the behaviour first lives in an active scene object: Awake once, then OnEnable.</summary>
		internal void Activate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				Call("Awake");
			}
			if (enabled && !m_destroyed && gameObject.IsLive)
			{
				Call("OnEnable");
				Engine.ScheduleStart(this);
			}
		}

		/// <summary>Calls a method of this behaviour by name, as the engine does; exceptions are logged.</summary>
		internal bool Call(string p_method, object p_value = null)
		{
			return Messages.Invoke(this, p_method, p_value);
		}

		public static void print(object p_message)
		{
			Debug.Log(p_message);
		}

		public Coroutine StartCoroutine(IEnumerator p_routine)
		{
			return StartCoroutine(p_routine, null);
		}

		public Coroutine StartCoroutine(string p_methodName)
		{
			return StartCoroutine(p_methodName, null);
		}

		public Coroutine StartCoroutine(string p_methodName, object p_value)
		{
			MethodInfo method = Messages.Find(GetType(), p_methodName, p_value);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + p_methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { p_value };
			return StartCoroutine((IEnumerator)method.Invoke(this, args), p_methodName);
		}

		private Coroutine StartCoroutine(IEnumerator p_routine, string p_name)
		{
			if (!gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, p_routine, p_name);
			m_coroutines.Add(coroutine);
			Engine.AddCoroutine(coroutine);
			coroutine.Advance();
			return coroutine;
		}

		public void StopCoroutine(string p_methodName)
		{
			foreach (Coroutine coroutine in m_coroutines.ToArray())
			{
				if (coroutine.m_name == p_methodName)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopCoroutine(IEnumerator p_routine)
		{
			foreach (Coroutine coroutine in m_coroutines.ToArray())
			{
				if (coroutine.m_root == p_routine)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine p_coroutine)
		{
			if (p_coroutine != null)
			{
				p_coroutine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in m_coroutines.ToArray())
			{
				coroutine.Stop();
			}
		}

		public void Invoke(string p_methodName, float p_time)
		{
			Engine.AddInvoke(this, p_methodName, p_time, -1f);
		}

		public void InvokeRepeating(string p_methodName, float p_time, float p_repeatRate)
		{
			Engine.AddInvoke(this, p_methodName, p_time, p_repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string p_methodName)
		{
			Engine.CancelInvoke(this, p_methodName);
		}

		public bool IsInvoking(string p_methodName)
		{
			return Engine.IsInvoking(this, p_methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float p_seconds)
		{
			m_seconds = p_seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of enumerators (nested ones run inside) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_name;
		private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		private object m_waitFor;
		private int m_waitFrame;
		private float m_waitUntil;
		internal bool m_done;

		internal Coroutine(MonoBehaviour p_owner, IEnumerator p_routine, string p_name)
		{
			m_owner = p_owner;
			m_root = p_routine;
			m_name = p_name;
			m_stack.Push(p_routine);
		}

		internal void Stop()
		{
			m_done = true;
			m_owner.m_coroutines.Remove(this);
		}

		internal bool Ready
		{
			get
			{
				if (m_waitFor is WaitForSeconds)
				{
					return Time.time >= m_waitUntil;
				}
				if (m_waitFor is WWW)
				{
					return ((WWW)m_waitFor).isDone;
				}
				if (m_waitFor is AsyncOperation)
				{
					return ((AsyncOperation)m_waitFor).isDone;
				}
				if (m_waitFor is Coroutine)
				{
					return ((Coroutine)m_waitFor).m_done;
				}
				// A yield of null, WaitForFixedUpdate, WaitForEndOfFrame or any other object waits
				// until the frame count passes the frame in which it was yielded. In Unity,
				// WaitForFixedUpdate resumes after the next fixed step and WaitForEndOfFrame
				// resumes within the same frame.
				return Time.frameCount > m_waitFrame;
			}
		}

		internal void Advance()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done)
				{
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator)
				{
					m_stack.Push((IEnumerator)yielded);
					continue;
				}
				m_waitFor = yielded;
				m_waitFrame = Time.frameCount;
				if (yielded is WaitForSeconds)
				{
					m_waitUntil = Time.time + ((WaitForSeconds)yielded).m_seconds;
				}
				return;
			}
		}
	}
}
