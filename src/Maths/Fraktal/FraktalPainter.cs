using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;

namespace UseFullFunctions.Maths.Fraktal
{
	/// <summary>
	/// Represents a class to paint <see cref="FraktalDefinitionCollection"/>
	/// </summary>
	public class FraktalPainter
	{
		/// <summary>
		/// Track the extent of the drawn path in device space, using the transform offsets after
		/// each step.
		/// </summary>
		private PointF minPoint, maxPoint;
		private Action AValueChanged;

		/// <summary>
		/// Occurs when the status has been changed
		/// </summary>
		public event Action StatusChanged
		{
			add
			{
				Action temp;
				Action newValue;

				// Lock-free subscribe: retry until no other thread has swapped the delegate in
				// between the read and the write.
				do
				{
					temp = AValueChanged;
					newValue = (Action)Delegate.Combine(temp, value);
				} while (temp != System.Threading.Interlocked.CompareExchange(ref AValueChanged, newValue, temp));
			}
			remove
			{
				Action temp;
				Action newValue;

				// Same retry loop as add, so a concurrent removal is not lost.
				do
				{
					temp = AValueChanged;
					newValue = (Action)Delegate.Remove(temp, value);
				} while (temp != System.Threading.Interlocked.CompareExchange(ref AValueChanged, newValue, temp));
			}
		}

		private FraktalDefinitionCollection fraktal;
		/// <summary>
		/// Gets/Sets the <see cref="FraktalDefinitionCollection"/> to paint
		/// </summary>
		public FraktalDefinitionCollection Fraktal
		{
			get { return this.fraktal; }
			set { this.fraktal = value; }
		}

		/// <summary>
		/// Gets the <see cref="FraktalDrawingOptions"/>
		/// </summary>
		public FraktalDrawingOptions DrawingOptions
		{
			get
			{
				// Throws a NullReferenceException when Fraktal is null.
				return this.Fraktal.DrawingOptions;
			}
		}

		/// <summary>
		/// Gets the Width of each Fraktal-Literal (portion) to paint it
		/// </summary>
		public Dictionary<char, float> LiteralWidth
		{
			get
			{
				return DrawingOptions.LiteralWidth;
			}
		}

		/// <summary>
		/// Gets the Angle to Move the Pen
		/// </summary>
		public float Angle
		{
			get
			{
				return DrawingOptions.Angle;
			}
		}

		private float lineWidth;
		/// <summary>
		/// Gets/Sets the Pen-Width to paint the fraktal
		/// </summary>
		public float LineWidth
		{
			get { return this.lineWidth; }
			set { this.lineWidth = value; }
		}

		private Color lineColor;
		/// <summary>
		/// Gets/Sets the color to paint the fraktal
		/// </summary>
		public Color LineColor
		{
			get { return this.lineColor; }
			set { this.lineColor = value; }
		}

		/// <summary>
		/// Gets a value indicating whether or not the <see cref="FraktalDefinitionCollection" /> has been completed fully
		/// </summary>
		public bool CanPaint
		{
			get
			{
				if (this.Fraktal == null || this.Fraktal.Count == 0)
					return false;
				var literals = Fraktal.MainLiterals;
				// Each defined literal needs a width. Literals that are used but never defined are
				// only caught later, when ComputeFraktal throws a FormatException.
				foreach (var literal in literals)
					if (!LiteralWidth.ContainsKey(literal.Value))
						return false;
				return true;
			}
		}

		/// <summary>
		/// Gets the MinPoint of the paintet fraktal
		/// </summary>
		public System.Drawing.PointF MinPoint
		{
			get
			{
				return minPoint;
			}
		}

		/// <summary>
		/// Gets the MaxPoint of the paintet fraktal
		/// </summary>
		public System.Drawing.PointF MaxPoint
		{
			get
			{
				return maxPoint;
			}
		}

		private string _ProgressString;
		/// <summary>
		/// Gets a string which represents the current Progress as percentage
		/// </summary>
		public string ProgressString
		{
			get
			{
				return _ProgressString;
			}
			private set
			{
				_ProgressString = value;
			}
		}

		private float Progress
		{
			set
			{
				// Rounded to whole percent. The event fires only when the text changes, so there
				// are at most about 101 notifications per paint.
				var str = value.ToString("#0%");
				if (str != ProgressString)
				{
					ProgressString = str;
					// The event is raised on the painting thread.
					AValueChanged?.Invoke();
				}
			}
		}

		private int _Status;
		/// <summary>
		/// Gets the Status of the <see cref="FraktalPainter.Paint(Graphics, int, ref bool)"/> - Action
		/// </summary>
		/// <value>
		/// 0: Idle/Nothing
		/// 1: Painting
		/// 2: Painting Complete
		/// </value>
		public int Status
		{
			get
			{
				return _Status;
			}
			private set
			{
				_Status = value;
			}
		}

		/// <summary>
		/// This private setter wraps Status and raises StatusChanged only when the value actually
		/// changes.
		/// </summary>
		private int status
		{
			set
			{
				if (Status != value)
				{
					Status = value;
					AValueChanged?.Invoke();
				}
			}
		}

		private int _TilesCount;
		/// <summary>
		/// Gets how many tiles are to be painted
		/// </summary>
		public int TilesCount
		{
			get
			{
				return _TilesCount;
			}
			private set
			{
				_TilesCount = value;
			}
		}

		/// <summary>
		/// Same change-only notification pattern as status, applied to TilesCount.
		/// </summary>
		private int tilesCount
		{
			set
			{
				if (value != TilesCount)
				{
					TilesCount = value;
					AValueChanged?.Invoke();
				}
			}
		}

		/// <summary>
		/// Paints the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to draw with</param>
		/// <param name="maxDepth">The max Depth to expand the fraktal to</param>
		/// <param name="enabled">If set to false, the method will return</param>
		/// <remarks>
		/// Be sure about to set the TranslateTransform correctly!
		/// </remarks>
		public void Paint(Graphics g, int maxDepth, ref bool enabled)
		{
			if (!CanPaint)
				return;
			status = 1;
			// Both bounds start at the current origin, so the box always contains the start point.
			minPoint = maxPoint = new PointF(g.Transform.OffsetX, g.Transform.OffsetY);
			// The starting transform is restored when painting completes or is stopped through
			// enabled.
			Matrix origin = g.Transform;
			// The whole expansion is computed before drawing; a large maxDepth can take a long
			// time or run out of memory. Depth errors and undefined literals throw here, after
			// status has already been set to 1.
			var fraktal = this.Fraktal.ComputeFraktal(maxDepth);
			Progress = 0;
			tilesCount = fraktal.Count;
			using (Pen pen = new Pen(LineColor, LineWidth))
				for (int i = 0; i < fraktal.Count; i++)
				{
					//Turn
					if (fraktal[i] is FraktalMove)
						g.RotateTransform(Angle * ((fraktal[i] as FraktalMove).Plus ? 1 : -1));
					//Move
					if (fraktal[i] is FraktalLiteral)
					{
						// Throws a KeyNotFoundException for a literal used in a therm without a
						// width. CanPaint checks only the defined literals.
						float value = LiteralWidth[(fraktal[i] as FraktalLiteral).Value];
						g.DrawLine(pen, new PointF(), new PointF(value, 0));
						// Moves the origin to the end of the segment, so the next line starts
						// where this one ended.
						g.TranslateTransform(value, 0);
					}
					if (fraktal[i] is FraktalTurn)
						g.RotateTransform(180);
					// Reads the offset after the step, which is the pen position in device
					// coordinates.
					minPoint.X = Math.Min(minPoint.X, g.Transform.OffsetX);
					minPoint.Y = Math.Min(minPoint.Y, g.Transform.OffsetY);
					maxPoint.X = Math.Max(maxPoint.X, g.Transform.OffsetX);
					maxPoint.Y = Math.Max(maxPoint.Y, g.Transform.OffsetY);
					// Ranges from 0 up to (Count-1)/Count, so the string never reaches "100%".
					Progress = (float)i / fraktal.Count;
					// enabled is checked once per element. Setting it to false stops painting,
					// restores the starting transform and sets Status back to 0.
					if (!enabled)
					{
						g.Transform = origin;
						status = 0;
						return;
					}
				}
			// The transform is restored before status changes to 2, so listeners see the original
			// transform.
			g.Transform = origin;
			status = 2;
		}

		/// <summary>
		/// Paints the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to draw with</param>
		/// <param name="maxDepth">The max Depth to expand the fraktal to</param>
		/// <param name="buffer">An optional <see cref="BufferedGraphics"/> Target</param>
		/// <param name="delay">A number of Milliseconds to wait between painting the next <see cref="FraktalLiteral"></see>. If you dont want to wait at all, use 0</param>
		/// <param name="enabled">If set to false, the method will return</param>
		/// <remarks>
		/// Be sure about to set the TranslateTransform correctly!
		/// </remarks>
		public void Paint(Graphics g, int maxDepth, BufferedGraphics buffer, int delay, ref bool enabled)
		{
			if (!CanPaint)
				return;
			status = 1;
			// Same setup as the plain Paint overload; see the notes there.
			minPoint = maxPoint = new PointF(g.Transform.OffsetX, g.Transform.OffsetY);
			Matrix origin = g.Transform;
			var fraktal = this.Fraktal.ComputeFraktal(maxDepth);
			Progress = 0;
			tilesCount = fraktal.Count;
			using (Pen pen = new Pen(LineColor, LineWidth))
				for (int i = 0; i < fraktal.Count; i++)
				{
					//Turn
					if (fraktal[i] is FraktalMove)
						g.RotateTransform(Angle * ((fraktal[i] as FraktalMove).Plus ? 1 : -1));
					//Move
					if (fraktal[i] is FraktalLiteral)
					{
						// Throws a KeyNotFoundException when a used literal has no width.
						float value = LiteralWidth[(fraktal[i] as FraktalLiteral).Value];
						g.DrawLine(pen, new PointF(), new PointF(value, 0));
						g.TranslateTransform(value, 0);
					}
					if (fraktal[i] is FraktalTurn)
						g.RotateTransform(180);
					minPoint.X = Math.Min(minPoint.X, g.Transform.OffsetX);
					minPoint.Y = Math.Min(minPoint.Y, g.Transform.OffsetY);
					maxPoint.X = Math.Max(maxPoint.X, g.Transform.OffsetX);
					maxPoint.Y = Math.Max(maxPoint.Y, g.Transform.OffsetY);
					// Progress never reaches "100%", the same as in the first overload.
					Progress = (float)i / fraktal.Count;
					if (buffer != null)
					{
						try
						{
							// Exceptions from Render are swallowed, so a failing buffer does not
							// stop painting.
							buffer.Render();
						}
						catch
						{
						}
					}
					// Sleeps on the calling thread after every element, including moves and turns,
					// not only after literals.
					if (delay != 0)
						Thread.Sleep(delay);
					// An early stop restores the transform and sets Status back to 0.
					if (!enabled)
					{
						g.Transform = origin;
						status = 0;
						return;
					}
				}
			g.Transform = origin;
			status = 2;
		}

		/// <summary>
		/// Paints the <see cref="FraktalDefinitionCollection"/>
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> to draw with</param>
		/// <param name="maxDepth">The max Depth to expand the fraktal to</param>
		/// <param name="repaint">An Action to repaint the <see cref="Graphics"/>-Target</param>
		/// <param name="delay">A number of Milliseconds to wait between painting the next <see cref="FraktalLiteral"></see>. If you dont want to wait at all, use 0</param>
		/// <param name="enabled">If set to false, the method will return</param>
		/// <remarks>
		/// Be sure about to set the TranslateTransform correctly!
		/// </remarks>
		public void Paint(Graphics g, int maxDepth, Action repaint, int delay, ref bool enabled)
		{
			if (!CanPaint)
				return;
			status = 1;
			// Same setup as the other overloads.
			minPoint = maxPoint = new PointF(g.Transform.OffsetX, g.Transform.OffsetY);
			Matrix origin = g.Transform;
			var fraktal = this.Fraktal.ComputeFraktal(maxDepth);
			Progress = 0;
			tilesCount = fraktal.Count;
			using (Pen pen = new Pen(LineColor, LineWidth))
				for (int i = 0; i < fraktal.Count; i++)
				{
					//Turn
					if (fraktal[i] is FraktalMove)
						g.RotateTransform(Angle * ((fraktal[i] as FraktalMove).Plus ? 1 : -1));
					//Move
					if (fraktal[i] is FraktalLiteral)
					{
						// Throws a KeyNotFoundException when a used literal has no width.
						float value = LiteralWidth[(fraktal[i] as FraktalLiteral).Value];
						g.DrawLine(pen, new PointF(), new PointF(value, 0));
						g.TranslateTransform(value, 0);
					}
					if (fraktal[i] is FraktalTurn)
						g.RotateTransform(180);
					minPoint.X = Math.Min(minPoint.X, g.Transform.OffsetX);
					minPoint.Y = Math.Min(minPoint.Y, g.Transform.OffsetY);
					maxPoint.X = Math.Max(maxPoint.X, g.Transform.OffsetX);
					maxPoint.Y = Math.Max(maxPoint.Y, g.Transform.OffsetY);
					Progress = (float)i / fraktal.Count;
					// repaint runs synchronously once per element, on the painting thread.
					if (repaint != null)
						repaint();
					// The delay applies after every element, not only after literals.
					if (delay != 0)
						Thread.Sleep(delay);
					// An early stop restores the transform and sets Status back to 0.
					if (!enabled)
					{
						g.Transform = origin;
						status = 0;
						return;
					}
				}
			g.Transform = origin;
			status = 2;
		}
	}
}
