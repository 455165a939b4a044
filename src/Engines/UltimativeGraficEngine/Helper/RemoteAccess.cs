/*
 * Static pass-through helpers that forward drawing and mouse calls to a sub element or a cell
 * ground, giving callers one static entry point for them. The SubElement methods return whatever
 * the element's own handler reports, and Visuals.DoDraw converts the Vector2 size to SizeF before
 * drawing.
 */
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Engines.UltimativeGraficEngine.SubElements;
using UseFullFunctions.Maths.Vector;
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Helper
{
    public static class RemoteAccess
    {
        public static class SubElement
        {
            public static void DoDraw(SubElements.SubElement element, Graphic.Graphics g)
            {
                element.DoDraw(g);
            }
            public static bool DoMDown(SubElements.SubElement element, Vector2 p, MouseEvents e)
            {
                return element.DoMDown(p, e);
            }
            public static bool DoMMove(SubElements.SubElement element, Vector2 p, MouseEvents e)
            {
                return element.DoMMove(p, e);
            }
            public static bool DoMUp(SubElements.SubElement element, Vector2 p, MouseEvents e)
            {
                return element.DoMUp(p, e);
            }
        }
        public static class Visuals
        {
            public static void DoDraw(CellGround ground, Graphic.Graphics g, PointF location, Vector2 size)
            {
                // The explicit cast turns the Vector2 into the SizeF that Draw expects.
                ground.Draw(g, location, (SizeF)size);
            }
        }
    }
}
