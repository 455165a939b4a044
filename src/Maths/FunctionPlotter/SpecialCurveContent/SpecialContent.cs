/*
 * Base for items drawn by a SpecialCurve; each one implements Draw.
 */
namespace UseFullFunctions.Maths.FunctionPlotter.SpecialCurveContent {
  public abstract class SpecialContent {
    public volatile string Description;
    public abstract void Draw(DrawParameters param);
  }
}
