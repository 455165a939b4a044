/*
 * Shows a scrollable ListContent inside a box, with vertical and horizontal bars that appear only
 * when the content is larger than the box. Every constructor wires Draw, MDown, MMove and MUp. The
 * draw, press and move handlers first call ComputeShow, then either work a bar or pass the event
 * to the content, shifted into box-local coordinates. A press on a bar sets MoveV or MoveH and
 * stores a grab Offset; later moves turn the pointer position into a new Content.Offset, and a
 * release clears the flags.
 */
using System.Collections.Generic;
using System.Drawing;
using UseFullFunctions.Maths.Vector;
using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    /// <summary>
    /// Klasa za listu.
    /// </summary>
    [NormalCellContainer("AddListElement")]
    public class ListBox : SubElement
    {
        /// <summary>
        /// Pointer-to-thumb-edge distance along the dragged axis, stored at press time so the thumb
        /// follows the cursor without jumping.
        /// </summary>
        float Offset;                                      
        /// <summary>
        /// True while the horizontal or vertical thumb is being dragged; set on press, cleared on
        /// release.
        /// </summary>
        bool MoveH, MoveV;

        /// <summary>
        /// Which bars are visible, refreshed by ComputeShow before drawing and hit-testing.
        /// </summary>
        bool showH, showV;

        /// <summary>
        /// Named by the class's NormalCellContainer attribute; appends the element to the content's
        /// sub-elements.
        /// </summary>
        public void AddListElement(SubElement element)
        {
            Content.SubElements.Add(element);
        }

        /// <summary>
        /// Kreira listu.
        /// </summary>
        public ListBox() : this(new PointF(), new SizeF()) { }
        /// <summary>
        /// Kreira listu.
        /// </summary>
        public ListBox(PointF Location, SizeF Size)
        {
            this.Location = Location;
            this.Size = Size;
            this.NonVisBar = new CellGround();
            DefaultStyleProfile.ListHide.Clone(NonVisBar);
            this.VisBar = new CellGround();
            DefaultStyleProfile.ListBar.Clone(VisBar);
            this.BarWidth = 10f;
            // Both view and content size equal the box size here, so ComputeShow shows no bar
            // until Content.Size is changed.
            this.Content = new ListContent(Size, Size);
            
            this.Draw += ListBox_Draw;
            this.MDown += ListBox_MDown;
            this.MMove += ListBox_MMove;
            this.MUp += ListBox_MUp;
        }
        /// <summary>
        /// Kreira listu.
        /// </summary>
        public ListBox(PointF Location, SizeF Size, params SubElement[] SubElements)
        {
            this.Location = Location;
            this.Size = Size;
            this.NonVisBar = new CellGround();
            DefaultStyleProfile.ListHide.Clone(NonVisBar);
            this.VisBar = new CellGround();
            DefaultStyleProfile.ListBar.Clone(VisBar);
            this.BarWidth = 10f;
            this.Content = new ListContent(Size, Size);
            this.Content.SubElements.AddRange(SubElements);

            this.Draw += ListBox_Draw;
            this.MDown += ListBox_MDown;
            this.MMove += ListBox_MMove;
            this.MUp += ListBox_MUp;
        }
        /// <summary>
        /// Kreira listu.
        /// </summary>
        public ListBox(PointF Location, SizeF Size, SizeF ContentSize)
        {
            this.Location = Location;
            this.Size = Size;
            this.NonVisBar = new CellGround();
            DefaultStyleProfile.ListHide.Clone(NonVisBar);
            this.VisBar = new CellGround();
            DefaultStyleProfile.ListBar.Clone(VisBar);
            this.BarWidth = 10f;
            // The view leaves BarWidth on both axes for the bars, e.g. a 200x100 box gives a
            // 190x90 view; BarWidth must be set first because it is read here.
            this.Content = new ListContent(new SizeF(Size.Width - BarWidth, Size.Height - BarWidth), ContentSize);

            this.Draw += ListBox_Draw;
            this.MDown += ListBox_MDown;
            this.MMove += ListBox_MMove;
            this.MUp += ListBox_MUp;
        }
        /// <summary>
        /// Kreira listu.
        /// </summary>
        public ListBox(PointF Location, SizeF Size, SizeF ContentSize, params SubElement[] SubElements)
        {
            this.Location = Location;
            this.Size = Size;
            this.NonVisBar = new CellGround();
            DefaultStyleProfile.ListHide.Clone(NonVisBar);
            this.VisBar = new CellGround();
            DefaultStyleProfile.ListBar.Clone(VisBar);
            this.BarWidth = 10f;
            this.Content = new ListContent(new SizeF(Size.Width - BarWidth, Size.Height - BarWidth), ContentSize);
            Content.SubElements.AddRange(SubElements);

            this.Draw += ListBox_Draw;
            this.MDown += ListBox_MDown;
            this.MMove += ListBox_MMove;
            this.MUp += ListBox_MUp;
        }

        /// <summary>
        /// A release that ends a bar drag is consumed; any other release goes to the content,
        /// shifted by the rounded Location.
        /// </summary>
        bool ListBox_MUp(Vector2 p, MouseEvents e)
        {
            if (MoveH || MoveV)
            {
                MoveH = MoveV = false;
                return true;
            }
            else return Content.DoMUp(p - (Vector2)new Size(Point.Round(Location)), e);
        }

        bool ListBox_MMove(Vector2 p, MouseEvents e)
        {
            ComputeShow();
            if (MoveV)
            {
                // Maps the pointer's place on the track to a content offset, where the track is
                // the box height minus the horizontal bar when shown; e.g. box at Y 0, height 100,
                // no horizontal bar, content 400 tall, Offset -5, pointer at 30 gives
                // (-5+30)*400/100 = 100.
                float k = (Offset + p.Y - Location.Y) * Content.Size.Height / (Size.Height - (showH ? BarWidth : 0f));
                // Clamped so the view stays within the content: first at least 0, then at most
                // content height minus view height.
                if (k < 0f) k = 0f;
                if (k > Content.Size.Height - Content.ViewSize.Height) k = Content.Size.Height - Content.ViewSize.Height;
                Content.Offset = new PointF(Content.Offset.X, k);
                return true;
            }
            if (MoveH)
            {
                // Same mapping across, with the track being the box width minus the vertical bar
                // when shown.
                float k = (Offset + p.X - Location.X) * Content.Size.Width / (Size.Width - (showV ? BarWidth : 0f));
                if (k < 0f) k = 0f;
                if (k > Content.Size.Width - Content.ViewSize.Width) k = Content.Size.Width - Content.ViewSize.Width;
                Content.Offset = new PointF(k, Content.Offset.Y);
                return true;
            }
            else return Content.DoMMove(p - (Vector2)new Size(Point.Round(Location)), e);
        }

        bool ListBox_MDown(Vector2 p, MouseEvents e)
        {
            ComputeShow();
            // Presses in the viewing area, the box minus any visible bar strips, go to the content
            // in box-local coordinates.
            if (ExtraFunctions.Inner(p, new RectangleF(Location.X, Location.Y, Size.Width - (showV ? BarWidth : 0f), Size.Height - (showH ? BarWidth : 0f))))
            {
                return Content.DoMDown(p - (Vector2)new Size(Point.Round(Location)), e);
            }
            else
            {
                // The right-edge strip is reached only when the vertical bar shows, since
                // otherwise the view area above already covers it.
                if (ExtraFunctions.Inner(p, new RectangleF(Location.X + Size.Width - BarWidth, Location.Y, BarWidth, Size.Height - (showH ? BarWidth : 0f))))
                {
                    // Thumb rectangle, placed at track*Offset.Y/contentHeight and sized
                    // track*ViewSize.Height/contentHeight, matching what Draw paints.
                    if (ExtraFunctions.Inner(p, new RectangleF(new PointF(Location.X + Size.Width - BarWidth,
                            Location.Y + (Size.Height - (showH ? BarWidth : 0f)) * Content.Offset.Y / Content.Size.Height),
                            new SizeF(BarWidth, (Size.Height - (showH ? BarWidth : 0f)) * Content.ViewSize.Height / Content.Size.Height))))
                    {
                        MoveV = true;
                        // Grab on the thumb: stores the thumb top minus the pointer, so at the
                        // press point the move formula gives back the current offset.
                        Offset = Location.Y + (Size.Height - (showH ? BarWidth : 0f)) * Content.Offset.Y / Content.Size.Height - p.Y;
                        return true;
                    }
                    else
                    {
                        MoveV = true;
                        // Press on the track outside the thumb: minus half the thumb length, so
                        // the move formula puts the thumb's center under the pointer; DoMMove is
                        // then called at once with the press point.
                        Offset = -(Size.Height - (showH ? BarWidth : 0f)) * Content.ViewSize.Height / Content.Size.Height / 2f;
                        DoMMove(p, e);
                        return true;
                    }
                }
                else if (ExtraFunctions.Inner(p, new RectangleF(Location.X, Location.Y + Size.Height - BarWidth, Size.Width - (showV ? BarWidth : 0f), BarWidth)))
                {
                    if (ExtraFunctions.Inner(p, new RectangleF(new PointF(
                            Location.X + (Size.Width - (showV ? BarWidth : 0f)) * Content.Offset.X / Content.Size.Width,
                            Location.Y + Size.Height - BarWidth),
                            new SizeF((Size.Width - (showV ? BarWidth : 0f)) * Content.ViewSize.Width / Content.Size.Width, BarWidth))))
                    {
                        MoveH = true;
                        // Thumb grab across: stores the thumb's left edge minus the pointer X.
                        Offset = Location.X + (Size.Width - (showV ? BarWidth : 0f)) * Content.Offset.X / Content.Size.Width - p.X;
                        return true;
                    }
                    else
                    {
                        MoveH = true;
                        // Track press across: minus half the thumb width, centering the thumb on
                        // the pointer.
                        Offset = -(Size.Width - (showV ? BarWidth : 0f)) * Content.ViewSize.Width / Content.Size.Width / 2f;
                        DoMMove(p, e);
                        return true;
                    }
                }
                else return false;
            }
        }

        void ListBox_Draw(object Sender, Graphic.Graphics g)
        {
            ComputeShow();

            // The content is drawn translated to Location, and the saved transform is restored
            // before the bars are drawn in outer coordinates.
            var bm = g.Transform.StoreTransform();
            g.Transform.TranslateTransform(Location.X, Location.Y);
            Content.DoDraw(g);
            g.Transform.ReloadTransform(bm);

            if (showH)
            {
                // The bottom track is shortened by BarWidth when the vertical bar shows, leaving
                // the corner empty; e.g. width 200 with vertical bar, content 760, view 190 gives
                // track 190 and thumb 190*190/760 = 47.5.
                NonVisBar.Draw(g, new PointF(Location.X, Location.Y + Size.Height - BarWidth), new SizeF(Size.Width - (showV ? BarWidth : 0f), BarWidth));
                VisBar.Draw(g, new PointF(Location.X + (Size.Width - (showV ? BarWidth : 0f)) * Content.Offset.X / Content.Size.Width,
                        Location.Y + Size.Height - BarWidth), new SizeF((Size.Width - (showV ? BarWidth : 0f)) * Content.ViewSize.Width / Content.Size.Width, BarWidth));
            }
            if (showV)
            {
                NonVisBar.Draw(g, new PointF(Location.X + Size.Width - BarWidth, Location.Y), new SizeF(BarWidth, Size.Height - (showH ? BarWidth : 0f)));
                VisBar.Draw(g, new PointF(Location.X + Size.Width - BarWidth,
                        Location.Y + (Size.Height - (showH ? BarWidth : 0f)) * Content.Offset.Y / Content.Size.Height), new SizeF(BarWidth, (Size.Height - (showH ? BarWidth : 0f)) * Content.ViewSize.Height / Content.Size.Height));
            }
        }

        /// <summary>
        /// Uses three steps because each bar takes BarWidth from the other axis: horizontal by full
        /// width, vertical with room left for it, then horizontal again in case the vertical bar
        /// narrowed the space; e.g. box 100x100, BarWidth 10, content 95x150 gives showH false,
        /// showV true, then 90 &lt; 95 makes showH true.
        /// </summary>
        void ComputeShow()
        {
            showH = Size.Width < Content.Size.Width;
            showV = Size.Height - (showH ? BarWidth : 0f) < Content.Size.Height;
            showH = Size.Width - (showV ? BarWidth : 0f) < Content.Size.Width;
        }

        /// <summary>
        /// Dohvata horizontalni/vertikalni bar koji pokazuje koji deo je vidljiv.
        /// </summary>
        [NormalCellPrefix("NonVisBar", null, true)]
        public CellGround NonVisBar { get; private set; }
        /// <summary>
        /// Dohvata bar boje koji pokazuje koji deo je vidljiv.
        /// </summary>
        [NormalCellPrefix("VisBar", null, true)]
        public CellGround VisBar { get; private set; }
        /// <summary>
        /// Dohvata podatke iz liste.
        /// </summary>
        [NormalCellPrefix("Content", null, true)]
        public ListContent Content { get; private set; }
        /// <summary>
        /// Dohvata debljinu bar-ova.
        /// </summary>
        [NormalCellPrefix("BarWidth", 10f)]
        public float BarWidth { get; private set; }
        /// <summary>
        /// Dohvata ili postavlja dimenzije boxa.
        /// </summary>
        [NormalCellPrefix("BoxDimensions", null)]
        public SizeF BoxDimensions { get; set; }
    }
}
