using System;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents a literal/drawn line of a fraktal
	/// </summary>
	public class FraktalLiteral : IFraktalElement
	{
		/// <summary>
		/// Holds an ASCII letter; uppercase and lowercase are distinct literals.
		/// </summary>
		private char value;
		/// <summary>
		/// Gets/Sets the Literal representing to this <see cref="FraktalLiteral"/>
		/// </summary>
		/// <exception cref="ArgumentException" />
		public char Value
		{
			get
			{
				return this.value;
			}
			set
			{
				// Accepts 'A'-'Z' and 'a'-'z' only, despite the message naming just lowercase.
				// Digits and symbols such as '+', '-' and '|' are rejected here.
				if (value < 'A' || (value > 'Z' && value < 'a') || (value > 'z'))
					throw new ArgumentException("This Value can only be a char between 'a' and 'z'", "Value");
				this.value = value;
			}
		}

		/// <summary>
		/// Initializes a new <see cref="FraktalLiteral"/>
		/// </summary>
		/// <param name="value">The Literal-Index</param>
		/// <exception cref="ArgumentException" />
		public FraktalLiteral(char value)
		{
			//throws Exception if the value is invalid
			this.Value = value;
		}

		/// <summary>
		/// Compares two <see cref="FraktalLiteral"/>s
		/// </summary>
		/// <param name="fl1">The first value</param>
		/// <param name="fl2">The second value</param>
		/// <returns>true, if the two objects are equal</returns>
		public static bool operator ==(FraktalLiteral fl1, FraktalLiteral fl2)
		{
			if (((object)fl1) == null && ((object)fl2) == null)
				return true;
			if (((object)fl1) == null || ((object)fl2) == null)
				return false;
			// Literals compare by character, so separate instances of 'F' are equal. This is what
			// List.Contains and the definition lookup rely on.
			return fl1.value == fl2.value;
		}

		/// <summary>
		/// Compares two <see cref="FraktalLiteral"/>s
		/// </summary>
		/// <param name="fl1">The first value</param>
		/// <param name="fl2">The second value</param>
		/// <returns>true, if the two objects are NOT equal</returns>
		public static bool operator !=(FraktalLiteral fl1, FraktalLiteral fl2)
		{
			return !(fl1 == fl2);
		}

		/// <summary>
		/// Compares and object with this instance of <see cref="FraktalLiteral"/>
		/// </summary>
		/// <param name="obj">The object to compare</param>
		/// <returns>true if <paramref name="obj" /> is <see cref="FraktalLiteral"/> and is equal, otherwise false</returns>
		public override bool Equals(object obj)
		{
			// Non-literals fall back to reference equality. GetHashCode is not overridden, so
			// equal literals can hash differently in hash-based collections.
			if (!(obj is FraktalLiteral))
				return base.Equals(obj);
			return (obj as FraktalLiteral) == this;
		}

		/// <summary>
		/// Returns a string that represents this <see cref="FraktalLiteral"/>-object
		/// </summary>
		/// <returns>A string that represents this <see cref="FraktalLiteral"/>-object</returns>
		public override string ToString()
		{
			return "Lit.: '" + this.Value + "'";
		}
	}
}
