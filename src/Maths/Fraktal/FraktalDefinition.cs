using System;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents what to replace with which Therm
	/// </summary>
	public class FraktalDefinition
	{
		/// <summary>
		/// Never null after construction, because the constructor goes through the setter.
		/// </summary>
		private FraktalLiteral literal;
		/// <summary>
		/// Gets/Sets the literal to replace
		/// </summary>
		public FraktalLiteral Literal
		{
			get
			{
				return this.literal;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Literal");
				this.literal = value;
			}
		}

		/// <summary>
		/// The therm is held by reference, so later edits to it change this rule.
		/// </summary>
		private FraktalTherm therm;
		/// <summary>
		/// Gets/Sets the Therm to replace the <see cref="FraktalDefinition.Literal"/> with
		/// </summary>
		public FraktalTherm Therm
		{
			get
			{
				return this.therm;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Therm");
				this.therm = value;
			}
		}

		/// <summary>
		/// Initializes a new <see cref="FraktalDefinition"/>
		/// </summary>
		/// <param name="literal">The literal to replace</param>
		/// <param name="therm">The therm to replace it with</param>
		public FraktalDefinition(FraktalLiteral literal, FraktalTherm therm)
		{
			// Assigned through the properties so that a null argument throws
			// ArgumentNullException.
			this.Literal = literal;
			this.Therm = therm;
		}
	}
}
