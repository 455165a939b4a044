/*
 * Carries the drawing context handed to special content: axes, offsets, target size, Graphics and
 * mode, all settable only inside this assembly.
 */
using System.Drawing;

namespace UseFullFunctions.Maths.FunctionPlotter.SpecialCurveContent {
  public sealed class DrawParameters {
    public AxisDescription X { get; internal set; }
    public AxisDescription Y { get; internal set; }
    public double OffsetX { get; internal set; }
    public double OffsetY { get; internal set; }
    public Size TargetSize { get; internal set; }
    public Graphics Graphics { get; internal set; }
    public CurveDrawMode Mode { get; internal set; }

    /// <summary>
    /// Shallow copy: the axis objects and the Graphics are shared with the original.
    /// </summary>
    public DrawParameters Clone() {
      return new DrawParameters() { X = X, Y = Y, OffsetX = OffsetX, OffsetY = OffsetY, TargetSize = TargetSize, Graphics = Graphics, Mode = Mode };
    }

    public void ComputeCoordinates(PointF point, out double x, out double y) {
      // Maps a pixel point back to plot coordinates by removing the offset and applying the
      // inversion sign.
      x = (X.recomp(point.X, TargetSize.Width) - OffsetX) * (X.Inverted ? 1 : -1);
      y = (Y.recomp(point.Y, TargetSize.Height) - OffsetY) * (Y.Inverted ? 1 : -1);
    }

    internal DrawParameters() { }
  }
}
