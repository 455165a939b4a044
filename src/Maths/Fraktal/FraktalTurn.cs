namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents the Instruction to Turn by 180°
	/// </summary>
	public class FraktalTurn : IFraktalElement
	{
		/// <summary>
		/// Initializes a new <see cref="FraktalTurn"/>
		/// </summary>
		public FraktalTurn()
		{
		
		}

		/// <summary>
		/// Compares two <see cref="FraktalTurn"/>s
		/// </summary>
		/// <param name="ft1">The first value</param>
		/// <param name="ft2">The second value</param>
		/// <returns>true if both are turns or both are null</returns>
		public static bool operator ==(FraktalTurn ft1, FraktalTurn ft2)
		{
			// Every turn is equivalent, so any two compare equal; null equals only null.
			return (((object)ft1) == null) == (((object)ft2) == null);
		}

		/// <summary>
		/// Compares two <see cref="FraktalTurn"/>s
		/// </summary>
		/// <param name="ft1">The first value</param>
		/// <param name="ft2">The second value</param>
		/// <returns>true if the two objects are NOT equal</returns>
		public static bool operator !=(FraktalTurn ft1, FraktalTurn ft2)
		{
			return !(ft1 == ft2);
		}

		/// <summary>
		/// Returns a string that represents this <see cref="FraktalTurn"/>-object
		/// </summary>
		/// <returns>A string that represents this <see cref="FraktalTurn"/>-object</returns>
		public override string ToString()
		{
			return "Turn 180°: '|'";
		}
	}
}
