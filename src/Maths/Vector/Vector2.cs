using System;
using System.Drawing;

namespace UseFullFunctions.Maths.Vector
{
	/// <summary>
	/// A two dimensional vector of floats
	/// </summary>
	public struct Vector2
	{
		/// <summary>
		/// The x component
		/// </summary>
		public float X;

		/// <summary>
		/// The y component
		/// </summary>
		public float Y;

		/// <summary>
		/// Creates a new <see cref="Vector2"/>
		/// </summary>
		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// The length of the vector
		/// </summary>
		public float Abs()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		/// <summary>
		/// The signed angle from a to b in radians, in (-π, π]
		/// </summary>
		public static double SpecialAngle(Vector2 a, Vector2 b)
		{
			return Math.Atan2((double)a.X * b.Y - (double)a.Y * b.X, (double)a.X * b.X + (double)a.Y * b.Y);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.X, -a.Y);
		}

		/// <summary>
		/// The dot product
		/// </summary>
		public static float operator *(Vector2 a, Vector2 b)
		{
			return a.X * b.X + a.Y * b.Y;
		}

		public static implicit operator Vector2(Point p)
		{
			return new Vector2(p.X, p.Y);
		}

		public static implicit operator Vector2(PointF p)
		{
			return new Vector2(p.X, p.Y);
		}

		public static implicit operator PointF(Vector2 v)
		{
			return new PointF(v.X, v.Y);
		}

		public static implicit operator SizeF(Vector2 v)
		{
			return new SizeF(v.X, v.Y);
		}

		public static explicit operator Vector2(Size s)
		{
			return new Vector2(s.Width, s.Height);
		}

		public static explicit operator Vector2(SizeF s)
		{
			return new Vector2(s.Width, s.Height);
		}

		public static explicit operator Size(Vector2 v)
		{
			return new Size((int)v.X, (int)v.Y);
		}

		public override string ToString()
		{
			return "{X=" + X + ", Y=" + Y + "}";
		}
	}
}
