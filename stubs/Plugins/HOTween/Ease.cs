// Part of the HOTween stand-in (Holoville.HOTween): the ease curves, each mapping 0..1 to 0..1.
using System;

namespace Holoville.HOTween
{
	internal static class Ease
	{
		public static float Apply(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return t * (2f - t);
				case EaseType.EaseInQuint: return t * t * t * t * t;
				case EaseType.EaseInExpo: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
				case EaseType.EaseInElastic: return InElastic(t);
				case EaseType.EaseOutBounce: return OutBounce(t);
				default: return t;
			}
		}

		// A wave that grows towards the end: the spring winds up, then jumps to the end value.
		private static float InElastic(float t)
		{
			if (t <= 0f || t >= 1f)
			{
				return t <= 0f ? 0f : 1f;
			}
			const double period = 0.3;
			double shift = period / 4.0;
			double u = t - 1.0;
			return (float)(-Math.Pow(2.0, 10.0 * u) * Math.Sin((u - shift) * (2.0 * Math.PI) / period));
		}

		// Falls to the end value and bounces on it three times, each bounce smaller.
		private static float OutBounce(float t)
		{
			const float k = 7.5625f;
			if (t < 1f / 2.75f)
			{
				return k * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return k * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return k * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return k * t * t + 0.984375f;
		}
	}
}
