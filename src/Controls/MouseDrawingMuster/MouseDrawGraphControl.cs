/*
 * Recognises mouse-drawn strokes by reducing a polyline of points to corner nodes and scoring it
 * against sample shapes. Each Node holds a position, the length of the segment to its next node
 * and an angle at the node. Finish and FinishNew fill these in from the positions, treating the
 * nodes as a closed loop or as an open stroke. Process and ProcessNew then drop nearly straight
 * nodes, and Process also drops nodes that are too close together. Both then normalise lengths and
 * store one score per pattern in Matchings, using Check or CheckNew. The control collects points
 * while a button is held and hands the finished stroke to its recognizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using UseFullFunctions.Maths.Vector;

namespace UseFullFunctions.Controls.MouseDrawingMuster
{
	public class Node
	{
		Single anglefield;
		public Single Angle
		{
			get { return anglefield; }
			set { anglefield = value; }
		}
		Single lenfield;
		public Single Length
		{
			get { return lenfield; }
			set { lenfield = value; }
		}
		Vector2 positionField;
		public Vector2 Position
		{
			get { return positionField; }
			set { positionField = value; }
		}

		public override string ToString()
		{
			return String.Format("X={0}; Y={1}; Length={2}; Angle={3}°", Position.X, Position.Y, Length, Angle);
		}

		public Node(Vector2 position)
		{
			Position = position;
		}

		public Node(Vector2 position, Single length, Single angle)
		{
			Position = position;
			Length = length;
			Angle = angle;
		}

		/// <summary>
		/// Compared with MinDistance in Process to find nodes that lie too close to their
		/// predecessor.
		/// </summary>
		public Single DistanceFrom(Node other)
		{
			return (other.Position - Position).Abs();
		}

		/// <summary>
		/// Example: π gives 180.
		/// </summary>
		public double ToDegrees(double rad)
		{
			return (rad / (Math.PI * 2)) * 360f;
		}

		/// <summary>
		/// Both difference vectors point from a neighbour to this node. Process passes the
		/// neighbours this node will have once the node after it is removed.
		/// </summary>
		public void SetAngle(Node prev, Node next)
		{
			Vector2 diff1 = Position - prev.Position;
			Vector2 diff2 = Position - next.Position;

			Angle = (float)ToDegrees(Math.Acos(((diff1 * diff2) / (diff1.Abs() * diff2.Abs()))));
		}

		/// <summary>
		/// Example: lengths 0.2 and 0.4 give 0.5, angles 90 and 30 give 30.5/90.5 ≈ 0.337, which
		/// doubles to 0.674. The result is 0.5 × 0.674 ≈ 0.337.
		/// </summary>
		public Single Resemblance(Node test)
		{
			Single lenFactor = Math.Abs(test.Length / Length);
			// Adding 0.5 keeps the ratio finite when Angle is 0, as FinishNew sets it for end
			// nodes.
			Single angleFactor = Math.Abs((test.Angle + 0.5f) / (Angle + 0.5f));
			if (lenFactor > 1f)
				lenFactor = 1f / lenFactor;
			if (angleFactor > 1f)
				angleFactor = 1f / angleFactor;
			// Doubling and then capping means any two angles within a factor of two (after the
			// +0.5) count as a full match.
			angleFactor *= 2;
			if (angleFactor > 1)
				angleFactor = 1;
			return Math.Abs(lenFactor * angleFactor);
		}
	}

	public class Graph
	{
		/// <summary>
		/// One score per pattern passed to Process or ProcessNew, in the same order; it stays null
		/// until one of them runs.
		/// </summary>
		public double[] Matchings;

		/// <summary>
		/// Process removes nodes whose Finish angle lies strictly between LowerBound and
		/// UpperBound.
		/// </summary>
		public Single LowerBound = 179;

		public Single UpperBound = 181;

		/// <summary>
		/// ProcessNew removes interior nodes whose absolute angle is below this value.
		/// </summary>
		public Single MinDistAngle = 20;

		/// <summary>
		/// AddTensity divides by this value, and Process merges nodes closer than this to their
		/// predecessor.
		/// </summary>
		public Single MinDistance = 10;

		/// <summary>
		/// The copy gets new Node objects but does not carry over Name or Matchings.
		/// </summary>
		public Graph DeepCopy()
		{
			Graph ng = new Graph();

			for (int i = 0; i < Nodes.Count; i++)
			{
				ng.Nodes.Add(new Node(Nodes[i].Position, Nodes[i].Length, Nodes[i].Angle));
			}

			return ng;
		}

		public List<Node> Nodes = new List<Node>();

		public string Name = "Graph";

		/// <summary>
		/// Replaces the list rather than clearing it, so a list reference taken earlier keeps its
		/// old nodes.
		/// </summary>
		public void Reset()
		{
			Nodes = new List<Node>();
		}

		/// <summary>
		/// Slides the test stroke over the pattern at every start offset and keeps the best
		/// product. Each product starts at 100 and is multiplied by each node's Resemblance. Each
		/// test node past the pattern's end, and each place an offset runs off the stroke's end,
		/// halves it, so extra corners lower the score.
		/// </summary>
		public static double CheckNew(Graph origpattern, Graph origtest)
		{
			double max = 0d;
			if (origtest.Nodes.Count >= origpattern.Nodes.Count)
			{
				// Example: test 5 nodes, pattern 4 gives four factors per offset. Offset 0
				// compares all four; offset 3 compares one and halves three times. A one-node test
				// runs no offset and scores 0.
				for (int i = 0; i < origtest.Nodes.Count - 1; i++)
				{
					double rsm = 100.0;
					Graph testc = origtest.DeepCopy();
					for (int n = 0; n < testc.Nodes.Count  - 1; n++)
					{
						// Offsets run off the end instead of wrapping, because an open stroke has
						// no closing segment; each place run off halves like an extra node, so every
						// offset multiplies the same number of factors.
						if (n + i >= testc.Nodes.Count - 1)
						{
							rsm *= 0.5;
							continue;
						}
						if (n >= origpattern.Nodes.Count)
						{
							rsm *= 0.5;
							continue;
						}
						Node l = testc.Nodes[(n + i)],
							p = origpattern.Nodes[n];
						rsm *= l.Resemblance(p);
					}
					if (rsm > max)
						max = rsm;
				}
			}
			else
			{
				// When the test is shorter, the pattern is rotated cyclically instead. Pattern
				// places beyond the test's count each halve the score, so a 5-node pattern against
				// a 3-node test scores at most 25.
				for (int i = 0; i < origpattern.Nodes.Count; i++)
				{
					double rsm = 100.0;
					Graph pattc = origpattern.DeepCopy();
					for (int n = 0; n < origpattern.Nodes.Count; n++)
					{
						if (n >= origtest.Nodes.Count)
						{
							rsm *= 0.5;
							continue;
						}
						rsm *= pattc.Nodes[(n + i) % (pattc.Nodes.Count)].Resemblance(origtest.Nodes[n % (origtest.Nodes.Count)]);
					}
					if (rsm > max)
						max = rsm;
				}
			}
			return max;
		}

		/// <summary>
		/// Scores like CheckNew, but in the first branch test nodes wrap with modulo. Every
		/// rotation therefore compares pattern.Count nodes and halves for the rest.
		/// </summary>
		public static double Check(Graph origpattern, Graph origtest)
		{
			double max = 0.0;
			if (origtest.Nodes.Count >= origpattern.Nodes.Count)
			{
				for (int i = 0; i < origtest.Nodes.Count; i++)
				{
					double rsm = 100.0;
					Graph testc = origtest.DeepCopy();
					for (int n = 0; n < testc.Nodes.Count; n++)
					{
						if (n >= origpattern.Nodes.Count)
						{
							rsm *= 0.5;
							continue;
						}
						rsm *= testc.Nodes[(n + i) % (testc.Nodes.Count)].Resemblance(origpattern.Nodes[n % (origpattern.Nodes.Count)]);
					}
					if (rsm > max)
						max = rsm;
				}
			}
			else
			{
				for (int i = 0; i < origpattern.Nodes.Count; i++)
				{
					double rsm = 100.0;
					Graph pattc = origpattern.DeepCopy();
					for (int n = 0; n < origpattern.Nodes.Count; n++)
					{
						if (n >= origtest.Nodes.Count)
						{
							rsm *= 0.5;
							continue;
						}
						rsm *= pattc.Nodes[(n + i) % (pattc.Nodes.Count)].Resemblance(origtest.Nodes[n % (origtest.Nodes.Count)]);
					}
					if (rsm > max)
						max = rsm;
				}
			}
			return max;
		}

		/// <summary>
		/// Closed loop: the first node's prev is the last node and the last node's next is the
		/// first. Both angle vectors point at the node, so they are opposite when the three nodes
		/// are in line.
		/// </summary>
		public void Finish()
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				Node next = null;
				if (i == Nodes.Count - 1)
					next = Nodes[0];
				else
					next = Nodes[i + 1];

				Node prev = null;
				if (i == 0)
					prev = Nodes[Nodes.Count - 1];
				else
					prev = Nodes[i - 1];

				Vector2 diff1 = Nodes[i].Position - prev.Position;

				Vector2 diff2 = Nodes[i].Position - next.Position;
				Nodes[i].Length = (next.Position - Nodes[i].Position).Abs();
				Nodes[i].Angle = (float)ToDegrees(Vector2.SpecialAngle(diff1, diff2));
			}
		}

		/// <summary>
		/// Open stroke: end nodes get Angle 0, and the last node gets Length 0. The first node gets
		/// the distance to the second, or 0 when it is the only node. The interior vector pair
		/// points the same way when the three nodes are in line.
		/// </summary>
		public void FinishNew()
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				if (i == 0 || i == Nodes.Count - 1)
				{
					Nodes[i].Length = (i == 0 && Nodes.Count != 1) ? (Nodes[1].Position - Nodes[0].Position).Abs() : 0f;
					Nodes[i].Angle = 0f;
					continue;
				}
				Nodes[i].Length = (Nodes[i + 1].Position - Nodes[i].Position).Abs();
				Nodes[i].Angle = (float)ToDegrees(Vector2.SpecialAngle(Nodes[i - 1].Position - Nodes[i].Position, Nodes[i].Position - Nodes[i + 1].Position));
			}
		}

		private double ToDegrees(double rad)
		{
			return (rad / (Math.PI * 2)) * 360f;
		}

		/// <summary>
		/// Makes strokes of any size comparable; for example, lengths 3, 1, 0 become 0.75, 0.25, 0.
		/// </summary>
		public void NormLength()
		{
			Single all = 0f;
			for (int i = 0; i < Nodes.Count; i++)
			{
				all += Nodes[i].Length;
			}
			for (int i = 0; i < Nodes.Count; i++)
			{
				Nodes[i].Length = Nodes[i].Length / all;
			}
		}

		/// <summary>
		/// Example: with MinDistance 10, a point 4 away gives 0.4 and one 15 away gives 1. The
		/// control adds a node only at 1.
		/// </summary>
		public Single AddTensity(Vector2 v)
		{
			if (Nodes.Count == 0)
				return 1f;
			Vector2 diff = v - Nodes[Nodes.Count - 1].Position;
			Single dist = diff.Abs();
			return Math.Min(1f, dist / MinDistance);
		}

		public void ProcessNew(Graph[] CheckPatterns)
		{
			FinishNew();
			Boolean goon = true;
			while (goon)
			{
				goon = false;
				for (int i = 1; i < Nodes.Count - 1; i++)
				{
					if (Nodes.Count <= 2)
					{
						break;
					}
					// After each removal the scan breaks and restarts from node 1. It ends when no
					// interior node is below MinDistAngle or only two nodes remain.
					if (Math.Abs(Nodes[i].Angle) < MinDistAngle)
					{
						// Neighbour angles are recomputed across the gap so the next scan tests
						// them as they will be without node i.
						if (i > 1)
							Nodes[i - 1].Angle = (float)ToDegrees(Vector2.SpecialAngle(Nodes[i - 2].Position - Nodes[i - 1].Position, Nodes[i - 1].Position - Nodes[i + 1].Position));
						if (i < Nodes.Count - 2)
							Nodes[i + 1].Angle = (float)ToDegrees(Vector2.SpecialAngle(Nodes[i - 1].Position - Nodes[i + 1].Position, Nodes[i + 1].Position - Nodes[i + 2].Position));
						Nodes[i - 1].Length = (Nodes[i + 1].Position - Nodes[i - 1].Position).Abs();
						Nodes.RemoveAt(i);
						i--;
						goon = true;
						break;
					}
				}
			}
			// Recomputes every length and angle from the remaining positions before normalising.
			FinishNew();
			NormLength();
			double[] ms = new double[CheckPatterns.Length];
			for (int i = 0; i < CheckPatterns.Length; i++)
				ms[i] = CheckNew(CheckPatterns[i], this);
			Matchings = ms;
		}

		public void Process(Graph[] CheckPatterns)
		{
			
			Finish();
			Boolean goon = true;
			while (goon)
			{
				goon = false;
				for (int i = 0; i < Nodes.Count; i++)
				{
					if (Nodes.Count <= 2)
					{
						break;
					}
					Node prv = null;
					if (i == 0)
						prv = Nodes[Nodes.Count - 1];
					else
						prv = Nodes[i - 1];

					// A node whose angle is in the straight range is folded into its predecessor.
					// The predecessor takes its length, and its angle is measured from i-2 to i+1.
					if (Nodes[i].Angle > LowerBound && Nodes[i].Angle < UpperBound)
					{
						Nodes[(i - 1 + Nodes.Count) % Nodes.Count].SetAngle(Nodes[(i - 2 + Nodes.Count) % Nodes.Count],
							Nodes[(i + 1) % Nodes.Count]);
						prv.Length += Nodes[i].Length;
						Nodes.RemoveAt(i);
						// Revisits slot i, which now holds the next node.
						i--;
						goon = true;
					}
				}
				// Lets one straight-range node that is close to its predecessor stay. The flag
				// resets at the next node that is far enough from its predecessor.
				bool hasPassedA = false;
				for (int i = 0; i < Nodes.Count; i++) 
				{
					if (Nodes.Count <= 2)
					{
						break;
					}
					if (Nodes.Count == 1)
					{
						break;
					}
					Node prv = null;
					if (i == 0)
						prv = Nodes[Nodes.Count - 1];
					else
						prv = Nodes[i - 1];
					if (Nodes[i].DistanceFrom(prv) < MinDistance)
					{
						if (Nodes[i].Angle > LowerBound && Nodes[i].Angle < UpperBound && !hasPassedA)
						{
							hasPassedA = true;
							continue;
						}
						Node prv2 = null;
						if (i > 1)

							prv2 = Nodes[i - 2];
						else
							prv2 = Nodes[Nodes.Count - (2 - i)];

						Node next1 = null;
						if (i < Nodes.Count - 2)
							next1 = Nodes[i + 2];
						else
							next1 = Nodes[Nodes.Count - 1 - i];

						// The previous node's length already spans the gap to the removed one.
						prv.Length += Nodes[i].Length;
						prv.SetAngle(prv2, next1);

						// Indices wrap with + Count modulo Count, so i = 0 uses the last nodes as
						// predecessors.
						Nodes[(i - 1 + Nodes.Count) % Nodes.Count].SetAngle(Nodes[(i - 2 + Nodes.Count) % Nodes.Count],
							Nodes[(i + 1) % Nodes.Count]);

						Nodes.RemoveAt(i);

						// The loop's i++ restarts the pass at 0, since the removal shifts indices
						// and changes which nodes are close.
						i = -1;
						goon = true;
					}
					else
						hasPassedA = false;
				}
			}
			NormLength();
			double[] ms = new double[CheckPatterns.Length];
			for (int i = 0; i < CheckPatterns.Length; i++)
				ms[i] = Check(CheckPatterns[i], this);
			Matchings = ms;
		}

		/// <summary>
		/// Samples are built like a drawn stroke, with the start point repeated at the end. The
		/// four sides normalise to 0.25 each and the last node to 0.
		/// </summary>
		public static Graph CreateSquare()
		{
			Graph rsm = new Graph();
			rsm.Name = "Square";
			rsm.Nodes.Add(new Node(new Vector2(0, 0)));
			rsm.Nodes.Add(new Node(new Vector2(1, 0)));
			rsm.Nodes.Add(new Node(new Vector2(1, 1)));
			rsm.Nodes.Add(new Node(new Vector2(0, 1)));
			rsm.Nodes.Add(new Node(new Vector2(0, 0)));
			rsm.FinishNew();
			rsm.NormLength();
			return rsm;
		}

		/// <summary>
		/// Sides of about 1.118, 1 and 1.118 normalise to about 0.345, 0.309 and 0.345.
		/// </summary>
		public static Graph CreateTri()
		{
			Graph rsm = new Graph();
			rsm.Name = "Tri";
			rsm.Nodes.Add(new Node(new Vector2(0.5f, 0)));
			rsm.Nodes.Add(new Node(new Vector2(0, 1)));
			rsm.Nodes.Add(new Node(new Vector2(1, 1)));
			rsm.Nodes.Add(new Node(new Vector2(0.5f, 0)));
			rsm.FinishNew();
			rsm.NormLength();
			return rsm;
		}

		/// <summary>
		/// Segments 2, √2, √2 and 2 normalise to about 0.29, 0.21, 0.21 and 0.29.
		/// </summary>
		public static Graph CreateM()
		{
			Graph rsm = new Graph();
			rsm.Name = "M";
			rsm.Nodes.Add(new Node(new Vector2(0, 2)));
			rsm.Nodes.Add(new Node(new Vector2(0, 0)));
			rsm.Nodes.Add(new Node(new Vector2(1, 1)));
			rsm.Nodes.Add(new Node(new Vector2(2, 0)));
			rsm.Nodes.Add(new Node(new Vector2(2, 2)));
			rsm.FinishNew();
			rsm.NormLength();
			return rsm;
		}

		public static Graph CreateBlitz()
		{
			Graph rsm = new Graph();
			rsm.Name = "Blitz";
			rsm.Nodes.Add(new Node(new Vector2(1, 0)));
			rsm.Nodes.Add(new Node(new Vector2(0, 2)));
			rsm.Nodes.Add(new Node(new Vector2(1, 2)));
			rsm.Nodes.Add(new Node(new Vector2(0, 4)));
			rsm.FinishNew();
			rsm.NormLength();
			return rsm;
		}
	}

	/// <summary>
	/// Feeds mouse strokes to its recognizer: mouse down starts a new Pattern, moving with a button
	/// held adds a node once the point lies MinDistance from the last one, mouse up recognises the
	/// stroke against CheckPatterns (the Create* samples when empty) and repaints with Draw.
	/// </summary>
	public class MouseDrawGraphControl : UserControl
	{
		/// <summary>
		/// Shared by all handlers; its Pattern holds the stroke in progress.
		/// </summary>
		public MainRecognizer Recognizer = new MainRecognizer();

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Recognizer.Pattern.Reset();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// A point is added only while a button is held and only once it lies at least
			// MinDistance from the last node.
			if (e.Button != MouseButtons.None && Recognizer.Pattern.AddTensity(e.Location) >= 1)
				Recognizer.AddNode(e.Location);
		}

		/// <summary>
		/// Recognises the stroke before raising MouseUp, so its handlers read the new Matching.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The sample patterns are added on the first release, while the list is still empty.
			if (Recognizer.CheckPatterns.Count == 0)
				Recognizer.CheckPatterns.AddRange(new[] { Graph.CreateSquare(), Graph.CreateTri(), Graph.CreateM(), Graph.CreateBlitz() });
			Recognizer.ProcessData();
			// Queues a repaint so OnPaint draws the result.
			Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Recognizer.Draw(e.Graphics);
		}
	}
}
