// Part of the HOTween stand-in (Holoville.HOTween): one animated property or field of a tween's target,
// found by name through reflection, with its start and end values as lists of numbers.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	internal sealed class TweenProperty
	{
		private enum Kind { Float, Double, Int, Vector2, Vector3, Color, Rotation }

		private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private readonly object m_target;
		private readonly string m_name;
		private readonly object m_givenValue;
		private PropertyInfo m_property;
		private FieldInfo m_field;
		private Kind m_kind;
		private float[] m_start;
		private float[] m_end;

		public bool isValid { get; private set; }

		public TweenProperty(object target, string name, object givenValue)
		{
			m_target = target;
			m_name = name;
			m_givenValue = givenValue;
			Type valueType = FindMember(target.GetType());
			if (valueType == null)
			{
				Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property or field named " + name);
				return;
			}
			// Only these seven value types can be animated in this stub. HOTween itself also
			// tweens others, such as Vector4, Rect and string, through its plugins. Here any other
			// type gets a warning and stays invalid, so the Tweener leaves that property alone.
			if (valueType == typeof(float)) m_kind = Kind.Float;
			else if (valueType == typeof(double)) m_kind = Kind.Double;
			else if (valueType == typeof(int)) m_kind = Kind.Int;
			else if (valueType == typeof(Vector2)) m_kind = Kind.Vector2;
			else if (valueType == typeof(Vector3)) m_kind = Kind.Vector3;
			else if (valueType == typeof(Color)) m_kind = Kind.Color;
			else if (valueType == typeof(Quaternion)) m_kind = Kind.Rotation;
			else
			{
				Debug.LogWarning("HOTween: can't animate " + name + " of type " + valueType.Name);
				return;
			}
			if (ToNumbers(givenValue) == null)
			{
				Debug.LogWarning("HOTween: value " + givenValue + " doesn't fit " + name + " (" + valueType.Name + ")");
				return;
			}
			isValid = true;
		}

		/// <summary>Reads the start values now: a To tween goes from the current value to the given one.</summary>
		public void StartTo()
		{
			m_start = ToNumbers(Read());
			m_end = ToNumbers(m_givenValue);
		}

		/// <summary>A From tween goes from the given value to the current one, and jumps there at once.</summary>
		public void StartFrom()
		{
			m_end = ToNumbers(Read());
			m_start = ToNumbers(m_givenValue);
			Apply(0f);
		}

		/// <summary>Writes the value at position p (0: start, 1: end; eases may go past either end).</summary>
		public void Apply(float p)
		{
			float[] v = new float[m_start.Length];
			for (int i = 0; i < v.Length; i++)
			{
				v[i] = m_start[i] + (m_end[i] - m_start[i]) * p;
			}
			Write(FromNumbers(v));
		}

		private Type FindMember(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				PropertyInfo property = t.GetProperty(m_name, FLAGS | BindingFlags.DeclaredOnly);
				if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
				{
					m_property = property;
					return property.PropertyType;
				}
				FieldInfo field = t.GetField(m_name, FLAGS | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					m_field = field;
					return field.FieldType;
				}
			}
			return null;
		}

		private object Read()
		{
			return m_property != null ? m_property.GetValue(m_target, null) : m_field.GetValue(m_target);
		}

		private void Write(object value)
		{
			if (m_property != null)
			{
				m_property.SetValue(m_target, value, null);
			}
			else
			{
				m_field.SetValue(m_target, value);
			}
		}

		private float[] ToNumbers(object value)
		{
			switch (m_kind)
			{
				case Kind.Float:
				case Kind.Double:
				case Kind.Int:
					if (value is float || value is double || value is int || value is long || value is decimal)
					{
						return new float[] { Convert.ToSingle(value) };
					}
					return null;
				case Kind.Vector2:
					if (value is Vector2) { Vector2 a = (Vector2)value; return new float[] { a.x, a.y }; }
					if (value is Vector3) { Vector3 b = (Vector3)value; return new float[] { b.x, b.y }; }
					return null;
				case Kind.Vector3:
					if (value is Vector3) { Vector3 c = (Vector3)value; return new float[] { c.x, c.y, c.z }; }
					if (value is Vector2) { Vector2 d = (Vector2)value; return new float[] { d.x, d.y, 0f }; }
					return null;
				case Kind.Color:
					if (value is Color) { Color e = (Color)value; return new float[] { e.r, e.g, e.b, e.a }; }
					return null;
				case Kind.Rotation:
					// A rotation runs through its Euler angles, so (0, 0, 180) turns half round the z axis.
					if (value is Vector3) { Vector3 f = (Vector3)value; return new float[] { f.x, f.y, f.z }; }
					if (value is Quaternion) { Vector3 g = ((Quaternion)value).eulerAngles; return new float[] { g.x, g.y, g.z }; }
					return null;
			}
			return null;
		}

		private object FromNumbers(float[] v)
		{
			switch (m_kind)
			{
				case Kind.Float: return v[0];
				case Kind.Double: return (double)v[0];
				case Kind.Int: return (int)Math.Round(v[0]);
				case Kind.Vector2: return new Vector2(v[0], v[1]);
				case Kind.Vector3: return new Vector3(v[0], v[1], v[2]);
				case Kind.Color: return new Color(v[0], v[1], v[2], v[3]);
				default: return Quaternion.Euler(v[0], v[1], v[2]);
			}
		}
	}
}
