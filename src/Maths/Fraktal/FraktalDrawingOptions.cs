using System.Collections.Generic;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents the options to draw the <see cref="FraktalDefinitionCollection"/>
	/// </summary>
	public class FraktalDrawingOptions
	{
		/// <summary>
		/// Represents the paintable portion of the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		public Dictionary<char, float> LiteralWidth { get; private set; }
		/// <summary>
		/// The painter turns by this many degrees for each FraktalMove, positive for '+' and
		/// negative for '-'.
		/// </summary>
		private float angle;
		/// <summary>
		/// Gets/Sets the Move-Angle
		/// </summary>
		public float Angle
		{
			get { return this.angle; }
			set { this.angle = value; }
		}
		private string name;
		/// <summary>
		/// Gets/Sets an optional name for this <see cref="FraktalDrawingOptions"/>
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Initializes a new <see cref="FraktalDrawingOptions"/>
		/// </summary>
		public FraktalDrawingOptions()
		{
			// The painter refuses to paint until every defined literal has an entry here, so one
			// must be added per literal.
			this.LiteralWidth = new Dictionary<char, float>();
		}
	}
}
