using System;
using System.Linq;

namespace UseFullFunctions.Maths.ExtendedNumerics
{
	/// <summary>
	/// Represents a "rooted Number", while the root always is the Square-Root
	/// </summary>
	/// <remarks>
	/// Square-Root because of speed and the easy-to-use operators
	/// </remarks>
	[Serializable]
	public struct RootNumber
	{
		/// <summary>
		/// The value is read as factor times the square root of rootedNumber; the default struct is
		/// 0∙√(0), which is zero.
		/// </summary>
		private double factor;
		/// <summary>
		/// Kept non-negative by the constructor and the setter, so Math.Sqrt never sees a negative
		/// input here.
		/// </summary>
		private double rootedNumber;

		/// <summary>
		/// Gets/Sets a value that is the base-value for the root value
		/// </summary>
		public double Factor
		{
			get
			{
				return this.factor;
			}
			set
			{
				this.factor = value;
			}
		}
		/// <summary>
		/// Gets/Sets the <b>positive</b> value that is rooted
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException" />
		public double RootedNumber
		{
			get
			{
				return this.rootedNumber;
			}
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("RootNumber");
				this.rootedNumber = value;
			}
		}
		/// <summary>
		/// Gets the absolute value of this <see cref="RootNumber" />
		/// </summary>
		public double Absolute
		{
			get
			{
				// Example: factor 3 and rootedNumber 2 give 3 × 1.41421… ≈ 4.2426.
				return this.factor * Math.Sqrt(this.rootedNumber);
			}
		}

		/// <summary>
		/// Initializes a new <see cref="RootNumber" />
		/// </summary>
		/// <param name="factor">The factor</param>
		/// <param name="rootedNumber">The rooted number(must be positive)</param>
		/// <exception cref="ArgumentOutOfRangeException" />
		public RootNumber(double factor, double rootedNumber)
		{
			if (rootedNumber < 0)
				throw new ArgumentOutOfRangeException("rootNumber");
			this.factor = factor;
			this.rootedNumber = rootedNumber;
		}

		/// <summary>
		/// Returns the default string (which are factor and root)
		/// </summary>
		/// <returns>The default string presentation of the <see cref="RootNumber"/></returns>
		public override string ToString()
		{
			// Example output: 3∙√(2). The culture-dependent ToString() means the decimal separator
			// follows the current culture.
			return this.Factor.ToString() + "∙√(" + this.RootedNumber.ToString() + ")";
		}

		/// <summary>
		/// Returns the default string (which are factor and root) with the given format
		/// </summary>
		/// <param name="format">The format to format this  <see cref="RootNumber"/></param>
		/// <returns>The requested presentation of the <see cref="RootNumber"/></returns>
		public string ToString(string format)
		{
			return this.Factor.ToString(format) + "∙√(" + this.RootedNumber.ToString(format) + ")";
		}

		/// <summary>
		/// Returns the default string (which are factor and root) with the given format provider
		/// </summary>
		/// <param name="provider">The format provider to format the number in</param>
		/// <returns>The requested presentation of the <see cref="RootNumber"/></returns>
		public string ToString(IFormatProvider provider)
		{
			return this.Factor.ToString(provider) + "∙√(" + this.RootedNumber.ToString(provider) + ")";
		}

		/// <summary>
		/// Returns the default string (which are factor and root) with the given format and format provider
		/// </summary>
		/// <param name="format">The format to format this  <see cref="RootNumber"/></param>
		/// <param name="provider">The format provider to format the number in</param>
		/// <returns>The requested presentation of the <see cref="RootNumber"/></returns>
		public string ToString(string format, IFormatProvider provider)
		{
			return this.Factor.ToString(format, provider) + "∙√(" + this.RootedNumber.ToString(format, provider) + ")";
		}

		/// <summary>
		/// Adds two <see cref="RootNumber" />s
		/// </summary>
		/// <param name="rn1">The first value</param>
		/// <param name="rn2">The second value</param>
		/// <returns>The result of the addition</returns>
		public static RootNumber operator +(RootNumber rn1, RootNumber rn2)
		{
			//First: The two numbers are equal: a*sqrt(x) + b*sqrt(x) = (a+b)sqrt(x)
			//external factor is a and b
			if (rn1.rootedNumber == rn2.rootedNumber)
				return new RootNumber(rn1.factor + rn2.factor, rn1.rootedNumber);
			// Different radicands cannot be merged, so both sides collapse to plain doubles and
			// the result is stored with rootedNumber 1. Example: 1∙√(2) + 1∙√(3) becomes about
			// 3.146∙√(1), and the exact root form is lost.
			return new RootNumber(rn1.Absolute + rn2.Absolute, 1);
		}

		/// <summary>
		/// Makes the given <see cref="RootNumber"/> negative
		/// </summary>
		/// <param name="rn">The <see cref="RootNumber" /> to negativize</param>
		/// <returns>The <see cref="RootNumber" /> which is equal to <b>- rn</b></returns>
		public static RootNumber operator -(RootNumber rn)
		{
			// Only the factor changes sign, because the radicand must stay non-negative.
			return new RootNumber(-rn.factor, rn.RootedNumber);
		}

		/// <summary>
		/// Subtracts on <see cref="RootNumber" /> from another
		/// </summary>
		/// <param name="rn1">The first value</param>
		/// <param name="rn2">The second value</param>
		/// <returns>The result of the subtraction</returns>
		public static RootNumber operator -(RootNumber rn1, RootNumber rn2)
		{
			// Subtraction goes through negation, so equal radicands keep their root form: 5∙√(2) -
			// 3∙√(2) = 2∙√(2).
			return rn1 + (-rn2);
		}

		/// <summary>
		/// Multiplies two <see cref="RootNumber"/>s
		/// </summary>
		/// <param name="rn1">The multiplicant</param>
		/// <param name="rn2">The multiplicant</param>
		/// <returns>The result of the multiplication</returns>
		public static RootNumber operator *(RootNumber rn1, RootNumber rn2)
		{
			// Uses √a·√b = √(ab). Example: 2∙√(3) × 4∙√(5) = 8∙√(15). The product of two
			// non-negative radicands stays non-negative.
			return new RootNumber(rn1.factor * rn2.factor, rn1.rootedNumber * rn2.rootedNumber);
		}

		/// <summary>
		/// Divides one <see cref="RootNumber" /> by another
		/// </summary>
		/// <param name="rn1">The dividend</param>
		/// <param name="rn2">The divisor</param>
		/// <returns>The result of the division</returns>
		public static RootNumber operator /(RootNumber rn1, RootNumber rn2)
		{
			// Uses √a/√b = √(a/b). Example: 6∙√(10) / 3∙√(5) = 2∙√(2). A zero factor or zero
			// radicand in the divisor yields an infinite or NaN value under double arithmetic
			// rather than an exception.
			return new RootNumber(rn1.factor / rn2.factor, rn1.rootedNumber / rn2.rootedNumber);
		}
	}
}
