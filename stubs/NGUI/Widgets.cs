// Stand-in for NGUI's widgets and root: UIWidget (the colour every widget has), UILabel, UISprite,
// UITexture, UIProgressBar and UIRoot. They only hold their data in serialized fields (prefab JSON
// and Instantiate see them); nothing is laid out or drawn.
using UnityEngine;

/// <summary>What every NGUI widget has: a tint colour, and snapping to whole pixels.</summary>
public class UIWidget : MonoBehaviour
{
	[SerializeField]
	private Color m_color = Color.white;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	/// <summary>Puts the widget on whole pixels at its natural size: the local position is rounded
	/// and the local scale goes back to one (a mirroring sign is kept). There are no atlases or fonts
	/// here, so the natural size is the unscaled one.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y), position.z);
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(scale.x), Mathf.Sign(scale.y), 1f);
	}
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
	[SerializeField]
	private string m_text = string.Empty;
	[SerializeField]
	private int m_fontSize = 16;

	public string text
	{
		get { return m_text; }
		set { m_text = value ?? string.Empty; }
	}

	public int fontSize
	{
		get { return m_fontSize; }
		set { m_fontSize = value; }
	}
}

/// <summary>A widget showing one sprite of an atlas, by name.</summary>
public class UISprite : UIWidget
{
	[SerializeField]
	private string m_spriteName = string.Empty;

	public string spriteName
	{
		get { return m_spriteName; }
		set { m_spriteName = value; }
	}
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
	[SerializeField]
	private Texture m_mainTexture;

	public Texture mainTexture
	{
		get { return m_mainTexture; }
		set { m_mainTexture = value; }
	}
}

/// <summary>A bar filled to a value from 0 (empty) to 1 (full).</summary>
public class UIProgressBar : MonoBehaviour
{
	[SerializeField]
	private float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}

/// <summary>The top of an NGUI hierarchy; the game only finds its object through it.</summary>
public class UIRoot : MonoBehaviour
{
}
