// Stand-in for NGUI's UIButton and UIButtonMessage: a button's enabled state and colours (shown on its
// tween target's widget), and a click that sends a message by name.
using UnityEngine;

/// <summary>A button: enabled or not (through its collider when it has one) and the colours its
/// tween target's widget takes. Colours change at once: nothing is faded here.</summary>
public class UIButton : MonoBehaviour
{
	/// <summary>The colour while pressed; kept for the game to read.</summary>
	public Color pressed = new Color(0.7f, 0.7f, 0.7f, 1f);

	[SerializeField]
	private GameObject m_tweenTarget;
	[SerializeField]
	private Color m_defaultColor = Color.white;
	[SerializeField]
	private bool m_hasDefaultColor;
	[SerializeField]
	private Color m_disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	[SerializeField]
	private bool m_isEnabled = true;

	/// <summary>The object whose widget shows the button's colours: its own object unless set.</summary>
	public GameObject tweenTarget
	{
		get { return m_tweenTarget != null ? m_tweenTarget : gameObject; }
		set { m_tweenTarget = value; }
	}

	/// <summary>The colour when enabled and idle: the tween target widget's colour as first seen,
	/// unless set.</summary>
	public Color defaultColor
	{
		get
		{
			if (!m_hasDefaultColor)
			{
				UIWidget widget = tweenTarget.GetComponent<UIWidget>();
				m_defaultColor = widget != null ? widget.color : Color.white;
				m_hasDefaultColor = true;
			}
			return m_defaultColor;
		}
		set
		{
			m_defaultColor = value;
			m_hasDefaultColor = true;
		}
	}

	/// <summary>Whether the button can be clicked: its collider's enabled state when it has a collider
	/// (NGUI finds buttons by their colliders), else a flag. Setting it also shows the matching colour.</summary>
	public bool isEnabled
	{
		get
		{
			Collider ownCollider = collider;
			return ownCollider != null ? ownCollider.enabled : m_isEnabled;
		}
		set
		{
			Collider ownCollider = collider;
			if (ownCollider != null)
			{
				ownCollider.enabled = value;
			}
			m_isEnabled = value;
			UpdateColor(value, true);
		}
	}

	/// <summary>Gives the tween target's widget the default colour (enabled) or the disabled one.</summary>
	public void UpdateColor(bool p_shouldBeEnabled, bool p_immediate)
	{
		Color wanted = p_shouldBeEnabled ? defaultColor : m_disabledColor;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = wanted;
		}
	}
}

/// <summary>On a click (the OnClick message), sends functionName to target, or to its own object when
/// target is unset, with the clicked object as the message's value.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	private bool m_sending;

	private void OnClick()
	{
		if (!enabled || m_sending || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject receiver = target != null ? target : gameObject;
		m_sending = true;
		try
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			m_sending = false;
		}
	}
}
