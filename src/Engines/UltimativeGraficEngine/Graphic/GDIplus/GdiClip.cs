/*
 * Keeps a stack of earlier GDI+ clip regions so that nested clips can be undone in order.
 * AppendClip saves the current clip and intersects the new rectangle into it, and RemoveClip
 * restores the last saved region. Example: with clip A, AppendClip(B) shows A∩B at depth 1, and
 * RemoveClip then restores A at depth 0.
 */
using System.Collections.Generic;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiClip : Clip
    {
        public System.Drawing.Graphics graphics;
        public List<Region> LastClips;
        public GdiClip(GraphicsManager manager) : base(manager)
        {
            LastClips = new List<Region>();
            // The base constructor added this clip to the dispose worker, and it is taken off
            // again here.
            manager.DisposeWorkerRemove(this);
        }

        public override void AppendClip(System.Drawing.RectangleF rect)
        {
            LastClips.Add(graphics.Clip);
            graphics.IntersectClip(rect);
        }
        public override void RemoveClip()
        {
            // With nothing saved, the clip is reset to unbounded instead of reading from an empty
            // list.
            if(LastClips.Count == 0)
                graphics.ResetClip();
            else
            {
                // The setter copies the region, so the saved one is freed here.
                graphics.Clip = LastClips[LastClips.Count - 1];
                LastClips[LastClips.Count - 1].Dispose();
                LastClips.RemoveAt(LastClips.Count - 1);
            }
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override int ClipDepth
        {
            get { return LastClips.Count; }
        }
    }
}
