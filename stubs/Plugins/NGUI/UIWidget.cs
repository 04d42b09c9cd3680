// Stand-in for NGUI's UIWidget: the base of labels, sprites and textures. It keeps its colour, alpha,
// texture, material and pivot as values; nothing is drawn (ScreenText shows the widgets as text).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight
	}

	[SerializeField] private Color m_color = Color.white;
	[SerializeField] private Pivot m_pivot = Pivot.Center;
	[SerializeField] private Texture m_mainTexture;
	[SerializeField] private Material m_material;

	public Color color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	/// <summary>The alpha of the colour.</summary>
	public float alpha
	{
		get { return m_color.a; }
		set { Color c = m_color; c.a = Mathf.Clamp(value, 0f, 1f); color = c; }
	}

	public Pivot pivot
	{
		get { return m_pivot; }
		set { m_pivot = value; }
	}

	public virtual Texture mainTexture
	{
		get { return m_mainTexture; }
		set { m_mainTexture = value; }
	}

	/// <summary>The material the widget draws with; made the first time it is asked for if the asset gave none.</summary>
	public Material material
	{
		get
		{
			if (m_material == null)
			{
				m_material = new Material(Shader.Find("Unlit/Transparent Colored"));
				m_material.name = name;
			}
			return m_material;
		}
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>NGUI rebuilds a widget's geometry after this; the stand-in keeps no geometry, so there is nothing to redo.</summary>
	public void MarkAsChanged()
	{
	}

	/// <summary>NGUI's per-frame refresh (callers also call it directly); values are read live, so it has nothing to do.</summary>
	public virtual void Update()
	{
	}
}
