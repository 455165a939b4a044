using System;
using System.Collections.Generic;
using System.Linq;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents a collection of all definitions, which describe a fraktal
	/// </summary>
	public class FraktalDefinitionCollection : List<FraktalDefinition>
	{
		/// <summary>
		/// Initializes a new <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		public FraktalDefinitionCollection()
			: base()
		{

		}

		/// <summary>
		/// Initializes a new <see cref="FraktalDefinitionCollection"/> with the given <paramref name="collection"/>
		/// </summary>
		/// <param name="collection">The objects to add initially</param>
		public FraktalDefinitionCollection(IEnumerable<FraktalDefinition> collection)
			: base(collection)
		{

		}

		/// <summary>
		/// Initializes a new <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		/// <param name="capacity">The inital capacity of the <see cref="FraktalDefinitionCollection"/></param>
		public FraktalDefinitionCollection(int capacity)
			: base(capacity)
		{

		}

		/// <summary>
		/// Each collection owns its own options instance; there is no setter to replace it.
		/// </summary>
		private FraktalDrawingOptions drawingOptions = new FraktalDrawingOptions();
		/// <summary>
		/// Gets the <see cref="FraktalDrawingOptions"/>
		/// </summary>
		public FraktalDrawingOptions DrawingOptions
		{
			get { return this.drawingOptions; }
		}

		/// <summary>
		/// Gets a value indicating whether the current Fraktal is valid, that means, all literals have been defined
		/// </summary>
		public bool Valid
		{
			get
			{
				// An empty collection is never valid, even though it uses no literals.
				if (this.Count == 0)
					return false;
				var literals = MainLiterals;
				var used = UsedLiterals;
				// Contains uses FraktalLiteral equality, so the match is by character, not by
				// instance.
				foreach (var literal in used)
					if (!literals.Contains(literal))
						return false;
				return true;
			}
		}

		/// <summary>
		/// Gets all <see cref="FraktalLiteral"/>s defined in the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		public FraktalLiteral[] MainLiterals
		{
			get
			{
				// Duplicate definitions for one literal appear twice. Find later uses only the
				// first of them.
				return this.ConvertAll(fd => fd.Literal).ToArray();
			}
		}

		/// <summary>
		/// Gets all <see cref="FraktalLiteral"/>s used in the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		public FraktalLiteral[] UsedLiterals
		{
			get
			{
				List<FraktalLiteral> used = new List<FraktalLiteral>();
				foreach (var definition in this)
				{
					var thermLiterals = definition.Therm.UsedLiterals;
					foreach(var literal in thermLiterals)
						if(!used.Contains(literal))
							used.Add(literal);
				}
				return used.ToArray();
			}
		}

		private FraktalLiteral entryPoint;
		/// <summary>
		/// Gets/Sets the <see cref="FraktalLiteral"/> which Therm should be used to start drawing the Fraktal
		/// </summary>
		public FraktalLiteral EntryPoint
		{
			get
			{
				return this.entryPoint;
			}
			set
			{
				this.entryPoint = value;
			}
		}

		/// <summary>
		/// Calculates the Fraktal, using the <see cref="FraktalDefinitionCollection.EntryPoint"/>
		/// </summary>
		/// <param name="maxDepth">The maxDepth to calculate</param>
		/// <returns>A <see cref="FraktalTherm"/> with all Fraktals-Instruction</returns>
		/// <exception cref="ArgumentOutOfRangeException" />
		/// <exception cref="InvalidOperationException" />
		/// <exception cref="FormatException" />
		public FraktalTherm ComputeFraktal(int maxDepth)
		{
			if (maxDepth < 0)
				throw new ArgumentOutOfRangeException("maxDepth", "maxDepth must be higher or equal 0 (maxDepth >= 0)");
			if (this.EntryPoint == null)
				throw new InvalidOperationException("EntryPoint is null");
			// Only the first definition whose literal matches the entry point is used.
			var definition = Find(fd => fd.Literal == this.EntryPoint);
			if (definition == null)
				throw new FormatException("EntryPoint not found");
			// Depth 0 returns the entry therm itself, not a copy, so editing the result edits the
			// definition.
			return ComputeFraktal(definition.Therm, maxDepth);
		}

		private FraktalTherm ComputeFraktal(FraktalTherm therm, int restDepth)
		{
			// Depth 0 returns the input unchanged; this is the base case of the recursion.
			if (restDepth == 0)
				return therm;
			FraktalTherm ret = new FraktalTherm();
			for (int i = 0; i < therm.Count; i++)
				if (therm[i] is FraktalLiteral)
				{
					var def = Find(fd => (fd.Literal == therm[i] as FraktalLiteral));
					if (def == null)
						throw new FormatException("Literal " + (therm[i] as FraktalLiteral).Value + " not found");
					// Each literal is replaced by a copy of its rule's elements, so the output
					// length grows roughly geometrically with depth. Example: F→F+F-F at depth 3
					// holds 27 F's.
					ret.AddRange(def.Therm.ToArray());
				}
				else
					ret.Add(therm[i]);
			// Recursion depth equals maxDepth.
			if (restDepth > 1)
				ret = ComputeFraktal(ret, restDepth - 1);
			return ret;
		}
	}
}
