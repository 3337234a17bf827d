// Stand-in for NGUI's tweens: UITweener (the base that runs a tween over frames, eases it, ends it and
// calls back) and TweenPosition (moves the object's local position).
using UnityEngine;

/// <summary>Runs a 0-to-1 factor over frames while enabled: after delay, over duration seconds (real
/// time when ignoreTimeScale), eased by method. With style Once it stops at the end, disables itself
/// and sends callWhenFinished to eventReceiver.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;

	/// <summary>How near an end counts as there: frame times summed in floats fall a hair short.</summary>
	private const float c_endTolerance = 1e-5f;

	private float m_factor;
	private float m_direction = 1f;
	private float m_delayLeft;

	private void OnEnable()
	{
		m_delayLeft = delay;
	}

	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (m_delayLeft > 0f)
		{
			m_delayLeft -= delta;
			if (m_delayLeft > 0f)
			{
				return;
			}
			delta = -m_delayLeft;
			m_delayLeft = 0f;
		}
		m_factor += (duration > 0f ? delta / duration : 1f) * m_direction;
		bool finished = false;
		if (style == Style.Loop)
		{
			m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f)
			{
				m_factor = Mathf.Clamp01(2f - m_factor);
				m_direction = -m_direction;
			}
			else if (m_factor < 0f)
			{
				m_factor = Mathf.Clamp01(-m_factor);
				m_direction = -m_direction;
			}
		}
		else if (m_direction > 0f ? m_factor >= 1f - c_endTolerance : m_factor <= c_endTolerance)
		{
			m_factor = m_direction > 0f ? 1f : 0f;
			finished = true;
		}
		OnUpdate(Ease(m_factor), finished);
		if (finished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>Plays towards the end (forward: factor 1) or back to the start (factor 0), from where
	/// the tween is; a tween at rest at the end it would play to starts again from the other end.</summary>
	public void Play(bool p_forward)
	{
		float end = p_forward ? 1f : 0f;
		if (!enabled && m_factor == end)
		{
			m_factor = 1f - end;
		}
		m_direction = p_forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Gets or adds a T on the object, puts it back at its start and plays it forward over
	/// p_duration seconds; the caller then sets what it tweens.</summary>
	public static T Begin<T>(GameObject p_object, float p_duration) where T : UITweener
	{
		T tween = p_object.GetComponent<T>();
		if (tween == null)
		{
			tween = p_object.AddComponent<T>();
		}
		tween.duration = p_duration;
		tween.m_factor = 0f;
		tween.m_direction = 1f;
		tween.m_delayLeft = tween.delay;
		tween.enabled = true;
		return tween;
	}

	/// <summary>The eased value of a factor, by method.</summary>
	private float Ease(float p_factor)
	{
		switch (method)
		{
			case Method.EaseIn:
				return 1f - Mathf.Cos(p_factor * Mathf.PI * 0.5f);
			case Method.EaseOut:
				return Mathf.Sin(p_factor * Mathf.PI * 0.5f);
			case Method.EaseInOut:
				return 0.5f - 0.5f * Mathf.Cos(p_factor * Mathf.PI);
			default:
				return p_factor;
		}
	}

	/// <summary>Applies the eased value (0 at the start, 1 at the end) to what the tween moves.</summary>
	protected abstract void OnUpdate(float p_value, bool p_isFinished);
}

/// <summary>Moves the object's local position between from (at the start) and to (at the end).</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float p_value, bool p_isFinished)
	{
		transform.localPosition = from * (1f - p_value) + to * p_value;
	}
}
