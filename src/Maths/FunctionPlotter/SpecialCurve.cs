/*
 * Groups SpecialContent items under a name and draw mode; Draw stamps the mode onto the shared
 * DrawParameters and then lets each item draw itself in list order.
 */
using System.Collections.Generic;
using System.Linq;
using UseFullFunctions.Maths.FunctionPlotter.SpecialCurveContent;

namespace UseFullFunctions.Maths.FunctionPlotter {
  public class SpecialCurve {
    public string Name = "f";
    public List<SpecialContent> Contents { get; private set; }
    public CurveDrawMode Mode;
    public SpecialCurve() : base() { this.Contents = new List<SpecialContent>(); }
    /// <summary>
    /// Copies the array into a new list.
    /// </summary>
    public SpecialCurve(params SpecialContent[] Contents) : base() { this.Contents = Contents.ToList(); }

    public virtual void Draw(DrawParameters param) {
      param.Mode = Mode;
      SpecialContent[] arr = this.Contents.ToArray();

      for (int i = 0; i < arr.Length; i++)
        arr[i].Draw(param);
    }
  }
}
