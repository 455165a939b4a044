using System.Drawing;
using System.Drawing.Drawing2D;

namespace UseFullFunctions.Maths.FunctionPlotter {
  /// <summary>
  /// Formats a tick value of an axis; start and end give the visible range.
  /// </summary>
  public delegate string NumberToString(double value, bool horizontal, double start, double end);

  public delegate double SimpleCurveComputeHandle(SimpleCurve sender, double argument);

  public enum CurveDrawMode {
    /// <summary>Uses the mode of the plotter.</summary>
    Default = 0,
    SinglePoints,
    SingleLines,
    LineList,
    Curve
  }

  /// <summary>
  /// A curve the plotter draws.
  /// </summary>
  public interface iCurve {
    CurveDrawMode Mode { get; }
    Color Color { get; }
    float Width { get; }
    DashStyle Style { get; }
    float[] DashPattern { get; }
    int IntervallSteps { get; }
    double Compute(double argument);
  }
}
