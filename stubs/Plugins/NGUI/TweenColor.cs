// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object (or, without a widget,
// of its renderer's material) from the current colour to the given one.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>Starts tweening the object's colour to the given colour over the given time.</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = go.GetComponent<TweenColor>();
		if (tween == null)
		{
			tween = go.AddComponent<TweenColor>();
		}
		tween.from = tween.current;
		tween.to = color;
		tween.duration = duration;
		tween.Restart();
		return tween;
	}

	private Color current
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				return widget.color;
			}
			Renderer ren = renderer;
			return ren != null ? ren.material.color : Color.white;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
				return;
			}
			Renderer ren = renderer;
			if (ren != null)
			{
				ren.material.color = value;
			}
		}
	}

	protected override void OnUpdate(float f, bool finished)
	{
		current = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f,
			from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}
}
