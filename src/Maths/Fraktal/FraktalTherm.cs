using System.Collections.Generic;
using System.Linq;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents the description on how to draw a <see cref="FraktalLiteral"/>
	/// </summary>
	public class FraktalTherm : List<IFraktalElement>
	{
		/// <summary>
		/// Initializes a new <see cref="FraktalTherm"/>
		/// </summary>
		public FraktalTherm()
		{
		}

		/// <summary>
		/// Initializes a new <see cref="FraktalTherm"/> and fills it with all elements of the given <paramref name="collection" />
		/// </summary>
		/// <param name="collection">The elements to use for this <see cref="FraktalTherm"/></param>
		public FraktalTherm(IEnumerable<IFraktalElement> collection)
			: base(collection)
		{

		}

		/// <summary>
		/// Initializes a new <see cref="FraktalTherm"/>
		/// </summary>
		/// <param name="capacity">The capacity of this <see cref="FraktalTherm"/></param>
		public FraktalTherm(int capacity)
			: base(capacity)
		{

		}

		/// <summary>
		/// Gets allused <see cref="FraktalLiteral"/>s
		/// </summary>
		public FraktalLiteral[] UsedLiterals
		{
			get
			{
				// Keeps duplicates and order, so "F+F" yields two equal 'F' literals.
				return FindAll(fe => fe is FraktalLiteral).ConvertAll < FraktalLiteral
					>(fe => fe as FraktalLiteral).ToArray();
			}
		}

		/// <summary>
		/// Gets the How often it must be rotated
		/// </summary>
		/// <remarks>
		/// 1 = 1 positive-move, 2 = 2 positive-moves,
		/// -2 = 2 negative-moves, 0 = 1 positive-move and 1 negative-move
		/// </remarks>
		public int RotateLevel
		{
			get
			{
				// Net count of moves: "+ + -" gives 1. An empty therm gives 0.
				return FindAll(fe => fe is FraktalMove).ConvertAll < FraktalMove
					>(fe => fe as FraktalMove).Sum(fm => fm.Plus ? 1 : -1);
			}
		}
	}
}
