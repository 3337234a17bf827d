// Stand-in for the engine's Animation: clips with a length and events (function, time, parameter);
// Play, CrossFade, Stop, IsPlaying and this[name]; each frame the playing clip advances and its events
// reach the object's scripts as the engine sends them. Nothing moves: the clips are timing only.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
		public float floatParameter;
		public string stringParameter;
		public Object objectReferenceParameter;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationState
	{
		internal readonly AnimationClip m_clip;
		public float time;
		public float speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;

		internal AnimationState(AnimationClip p_clip)
		{
			m_clip = p_clip;
			wrapMode = p_clip.wrapMode;
		}

		public string name { get { return m_clip.name; } }
		public float length { get { return m_clip.length; } }
		public AnimationClip clip { get { return m_clip; } }

		/// <summary>
		/// The body is empty here, while Unity limits the state to animating the given transform,
		/// and its children when p_recursive is true.
		/// </summary>
		public void AddMixingTransform(Transform p_mix, bool p_recursive)
		{
		}
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		private Dictionary<string, AnimationState> m_states;

		private Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new Dictionary<string, AnimationState>();
					foreach (AnimationClip each in clips)
					{
						m_states[each.name] = new AnimationState(each);
					}
					if (clip != null && !m_states.ContainsKey(clip.name))
					{
						m_states[clip.name] = new AnimationState(clip);
					}
				}
				return m_states;
			}
		}

		public AnimationState this[string p_name]
		{
			get
			{
				AnimationState state;
				return States.TryGetValue(p_name, out state) ? state : null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States.Values)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string p_name)
		{
			AnimationState state = this[p_name];
			return state != null && state.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string p_name)
		{
			AnimationState state = this[p_name];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState other in States.Values)
			{
				other.enabled = false;
			}
			state.time = 0f;
			state.enabled = true;
			Fire(state, -1f, 0f);
			return true;
		}

		/// <summary>
		/// Both CrossFade overloads switch at once through Play and stop the other clips, while
		/// Unity blends the named clip in over the fade length, which is 0.3 seconds when none is
		/// given.
		/// </summary>
		public void CrossFade(string p_name)
		{
			Play(p_name);
		}

		public void CrossFade(string p_name, float p_fadeLength)
		{
			Play(p_name);
		}

		public void Stop()
		{
			foreach (AnimationState state in States.Values)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Stop(string p_name)
		{
			AnimationState state = this[p_name];
			if (state != null)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void AddClip(AnimationClip p_clip, string p_name)
		{
			p_clip.name = p_name;
			States[p_name] = new AnimationState(p_clip);
		}

		internal void Advance(float p_deltaTime)
		{
			foreach (AnimationState state in new List<AnimationState>(States.Values))
			{
				if (!state.enabled)
				{
					continue;
				}
				float from = state.time;
				state.time += p_deltaTime * state.speed;
				Fire(state, from, Math.Min(state.time, state.length));
				if (state.time >= state.length)
				{
					if (state.wrapMode == WrapMode.Loop && state.length > 0f)
					{
						state.time -= state.length;
						Fire(state, -1f, state.time);
					}
					else if (state.wrapMode != WrapMode.ClampForever)
					{
						// PingPong clips also end here, like Once, while Unity plays them back and
						// forth.
						state.enabled = false;
						state.time = 0f;
					}
				}
			}
		}

		/// <summary>Sends the clip's events whose time lies in (from, to].</summary>
		private void Fire(AnimationState p_state, float p_from, float p_to)
		{
			foreach (AnimationEvent animationEvent in p_state.clip.events)
			{
				if (animationEvent.time > p_from && animationEvent.time <= p_to && gameObject.activeInHierarchy)
				{
					foreach (Component component in gameObject.m_components.ToArray())
					{
						MonoBehaviour behaviour = component as MonoBehaviour;
						if (behaviour != null && !behaviour.m_destroyed)
						{
							Messages.Invoke(behaviour, animationEvent.functionName, Parameter(behaviour, animationEvent));
						}
					}
				}
			}
		}

		/// <summary>The event's parameter that fits the receiving method, as the engine picks it.</summary>
		private static object Parameter(MonoBehaviour p_receiver, AnimationEvent p_event)
		{
			MethodInfo method = Messages.Find(p_receiver.GetType(), p_event.functionName, null);
			if (method == null || method.GetParameters().Length == 0)
			{
				return null;
			}
			Type type = method.GetParameters()[0].ParameterType;
			if (type == typeof(float)) return p_event.floatParameter;
			if (type == typeof(string)) return p_event.stringParameter;
			if (type == typeof(AnimationEvent)) return p_event;
			if (typeof(Object).IsAssignableFrom(type)) return p_event.objectReferenceParameter;
			return p_event.intParameter;
		}

		internal static void UpdateAll(float p_deltaTime)
		{
			foreach (Component component in Engine.LiveComponents(typeof(Animation)))
			{
				Animation animation = (Animation)component;
				if (animation.enabled)
				{
					animation.Advance(p_deltaTime);
				}
			}
		}
	}
}
