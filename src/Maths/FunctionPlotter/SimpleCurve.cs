/*
 * A curve whose values come from the ComputeCurve event, together with the pen settings, draw mode
 * and sampling density that CurveCollection.Draw reads for it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace UseFullFunctions.Maths.FunctionPlotter {
  public class SimpleCurve : iCurve {
    /// <summary>
    /// Compute invokes this event directly. With no handler it throws NullReferenceException, which
    /// the draw loops swallow; with several handlers, the last handler's result is returned.
    /// </summary>
    public event SimpleCurveComputeHandle ComputeCurve;

    private string name = "f";
    public string Name {
      get { return name; }
      set { name = value; }
    }
    private CurveDrawMode mode = CurveDrawMode.SingleLines;
    public CurveDrawMode Mode {
      get { return mode; }
      set { mode = value; }
    }

    ///<summary>Berechnet den Funktionswert für den Eingabewert.</summary>
    ///<param name="argument">Argument</param>
    ///<returns>Der berechnete Funktionswert.</returns>
    ///<example Language="C#">
    ///SimpleCurve curve = new SimpleCurve();
    ///curve.ComputeCurve += delegate(SimpleCurve sender, double input) { 
    ///  return Math.Pow(input, 2);    //Setzt die Variable input hoch 2;
    /// };
    ///</example>
    public double Compute(double argument) { return ComputeCurve(this, argument); }

    private Color color = Color.Blue;
    public Color Color {
      get { return color; }
      set { color = value; }
    }
    private float width = 1;
    public float Width {
      get { return width; }
      // Negative widths are stored as their absolute value.
      set { width = Math.Abs(value); }
    }
    private DashStyle style = DashStyle.Solid;
    public DashStyle Style {
      get { return style; }
      set { style = value; }
    }
    private float[] dashPattern = new float[0];
    public float[] DashPattern {
      get { return dashPattern; }
      set { if (value == null) throw new ArgumentNullException("DashPattern"); dashPattern = value; }
    }
    private int intervallSteps = 10;
    public int IntervallSteps {
      get { return intervallSteps; }
      // CurveCollection steps by Interval / IntervallSteps, so zero or a negative value would make
      // that step infinite or negative; both are rejected here.
      set { if (!(value > 0)) throw new ArgumentOutOfRangeException("IntervallSteps", "IntervallSteps must be higher then 0 (IntervallSteps>0)"); intervallSteps = value; }
    }

    public override string ToString() {
      return "SimpleCurve: " + name;
    }

    public SimpleCurve() : base() { }
    /// <summary>
    /// Subscribes the given handler; a null handler leaves the event empty.
    /// </summary>
    public SimpleCurve(SimpleCurveComputeHandle Compute) : base() { ComputeCurve += Compute; }
  }
}
