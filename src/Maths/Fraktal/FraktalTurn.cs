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
		/// <param name="fm1">The first value</param>
		/// <param name="fm2">The second value</param>
		/// <returns>Always true</returns>
		public static bool operator ==(FraktalTurn fm1, FraktalTurn fm2)
		{
			// Every turn is equivalent, so any two compare equal, including null operands.
			return true;
		}

		/// <summary>
		/// Compares two <see cref="FraktalTurn"/>s
		/// </summary>
		/// <param name="ft1">The first value</param>
		/// <param name="ft2">The second value</param>
		/// <returns>Always false</returns>
		public static bool operator !=(FraktalTurn ft1, FraktalTurn ft2)
		{
			// Returns false even when one side is null, mirroring the == operator above.
			return false;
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
