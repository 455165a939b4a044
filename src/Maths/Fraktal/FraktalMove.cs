namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents the instruction to turn the "pen" by <see cref="FraktalDrawingOptions.Angle"/> left (-) or right (+)
	/// </summary>
	public class FraktalMove : IFraktalElement
	{
		/// <summary>
		/// true is a '+' turn by a positive angle; false is a '-' turn by the negative angle.
		/// </summary>
		private bool plus;
		/// <summary>
		/// Gets/Sets the direction to move the turtle, true = right (+)
		/// </summary>
		public bool Plus 
		{
			get { return this.plus; }
			set { this.plus = value; }
		}

		/// <summary>
		/// Initializes a new <see cref="FraktalMove"/>
		/// </summary>
		/// <param name="plus">true for right (+). Otherwise left (-)</param>
		public FraktalMove(bool plus)
		{
			this.Plus = plus;
		}

		/// <summary>
		/// Compares two <see cref="FraktalMove"/>s
		/// </summary>
		/// <param name="fm1">The first value</param>
		/// <param name="fm2">The second value</param>
		/// <returns>true if the two objects are equal</returns>
		public static bool operator ==(FraktalMove fm1, FraktalMove fm2)
		{
			if (((object)fm1) == null && ((object)fm2) == null)
				return true;
			if (((object)fm1) == null || ((object)fm2) == null)
				return false;
			// Moves compare only by direction.
			return fm1.plus == fm2.plus;
		}

		/// <summary>
		/// Compares two <see cref="FraktalMove"/>s
		/// </summary>
		/// <param name="fm1">The first value</param>
		/// <param name="fm2">The second value</param>
		/// <returns>true if the two objects are NOT equal</returns>
		public static bool operator !=(FraktalMove fm1, FraktalMove fm2)
		{
			return !(fm1 == fm2);
		}

		/// <summary>
		/// Returns a string that represents this <see cref="FraktalMove"/>-object
		/// </summary>
		/// <returns>A string that represents this <see cref="FraktalMove"/>-object</returns>
		public override string ToString()
		{
			// Example output: Move: '+'.
			return "Move: '" + (this.Plus ? "+" : "-") + "'";
		}
	}
}
