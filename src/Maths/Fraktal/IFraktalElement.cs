namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Marks an element of a <see cref="FraktalTherm"/>: a literal, a move or a turn
	/// </summary>
	public interface IFraktalElement
	{
	}
}
