/*
 * Defines drawable, mouse-driven interface pieces: a base element and three elements built on it,
 * a progress bar, a draggable track bar and a clickable button. The base keeps position, size and
 * visibility, and holds handler lists for drawing and for mouse down, move and up. The engine
 * calls DoDraw and DoMDown, DoMMove and DoMUp, which skip invisible elements. Each subclass
 * constructor creates its own style objects, fills them from a DefaultStyleProfile entry and
 * subscribes its private handlers to the base events. The track bar runs a press-drag-release
 * cycle through ActiveCell.ActiveSubElement on MainGraphic.Active.
 */
using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.SubElements
{
    using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
    using UseFullFunctions.Engines.UltimativeGraficEngine.Loading;
    using UseFullFunctions.Maths.Vector;
    using System;
    using Graphics = UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.Graphics;

    /// <summary>
    /// Base for every sub-element. It owns the four handler lists and the registration under a
    /// short access key. Subclasses add their behaviour only by subscribing to Draw and the mouse
    /// events.
    /// </summary>
    public class SubElement : ICloneable
    {
        bool visible = true;
        /// <summary>
        /// if this is false, no clipping is done
        /// </summary>
        internal bool EnableClip = true;
        /// <summary>
        /// Backing fields for the custom events. Each stays null until the first handler is added,
        /// and becomes null again when the last one is removed.
        /// </summary>
        private DrawingHandle drawHandler;
        private MouseHandle mouseDownHandler;
        private MouseHandle mouseUpHandler;
        private MouseHandle mouseMoveHandler;
        private PointF location;
        private SizeF size;
        /// <summary>
        /// Null means the element is not registered with AccessKeysManagment.
        /// </summary>
        string shortAccessKey = null;

        /// <summary>
        /// Uses an "as" cast, so it returns null instead of throwing when the element is not a T.
        /// </summary>
        public T As<T>() where T : SubElement
        {
            return this as T;
        }
        /// <summary>
        /// Location relative to the cell.
        /// </summary>
        [NormalCellPrefix("Location", null)]
        public PointF Location { get => location; set => location = value ; }
        /// <summary>
        /// Size of the Subelement.
        /// </summary>
        [NormalCellPrefix("Size", null)]
        public SizeF Size { get => size; set => size = value ; }
        /// <summary>
        /// Visibility of the Subelement. 
        /// If its visibility is false, its never called, its really as if the subelement would not exist
        /// </summary>
        [NormalCellPrefix("Visible", true)]
        public bool Visible { get => visible; set => visible = value ; }
        /// <summary>
        /// This gets called, when the object gets redrawn
        /// </summary>
        public event DrawingHandle Draw
        {
            // Lock-free add. It reads the list, builds a combined delegate and publishes it with
            // CompareExchange only if the field still holds what was read. If another thread
            // changed the field in between, CompareExchange returns that newer value, the test
            // fails and the loop retries on top of it, so neither subscription is lost.
            add
            {
                var current = drawHandler;
                DrawingHandle original;
                do
                {
                    original = current;
                    DrawingHandle combined = (DrawingHandle)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref drawHandler, combined, original);
                } while (current != original);
            }
            // Same retry loop using Delegate.Remove. Removing a handler that is not subscribed
            // leaves the list unchanged, and removing the last one stores null.
            remove
            {
                var current = drawHandler;
                DrawingHandle original;
                do
                {
                    original = current;
                    DrawingHandle combined = (DrawingHandle)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref drawHandler, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// This Event gets called, when the Mouse is pressed
        /// </summary>
        public event MouseHandle MDown
        {
            // Same compare-and-swap pattern as Draw, applied to the mouse-down list. MUp and MMove
            // below repeat it for their own fields.
            add
            {
                var current = mouseDownHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseDownHandler, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = mouseDownHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseDownHandler, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// This Event gets called when the Mouse is released
        /// </summary>
        public event MouseHandle MUp
        {
            add
            {
                var current = mouseUpHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseUpHandler, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = mouseUpHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseUpHandler, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// This Event gets called, when the Mouse is moved
        /// </summary>
        public event MouseHandle MMove
        {
            add
            {
                var current = mouseMoveHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseMoveHandler, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = mouseMoveHandler;
                MouseHandle original;
                do
                {
                    original = current;
                    MouseHandle combined = (MouseHandle)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref mouseMoveHandler, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// The short access key allows the user to press a Key and a Button gets directly activated
        /// </summary>
        public string ShortAccessKey
        {
            get
            {
                return shortAccessKey;
            }
            set
            {
                // Assigning null only unregisters the current key. With no key, nothing happens.
                if (value == null)
                {
                    if (shortAccessKey != null)
                        AccessKeysManagment.Remove(shortAccessKey);
                }
                else
                {
                    // The first key for this element is simply added.
                    if (shortAccessKey == null)
                        AccessKeysManagment.Add(value, this);
                    else
                    {
                        // The old key is removed before the new one is added, so the element is
                        // registered under one key at a time. Setting the same key again removes
                        // it and re-adds it.
                        AccessKeysManagment.Remove(shortAccessKey);
                        AccessKeysManagment.Add(value, this);
                    }
                }
                shortAccessKey = value;
            }
        }

        /// <summary>
        /// Does nothing for an invisible element. Otherwise each draw handler runs in subscription
        /// order, with this element as sender.
        /// </summary>
        internal void DoDraw(Graphics g)
        {
            if (!Visible)
                return;
            if (drawHandler != null)
                drawHandler(this, g);
        }
        /// <summary>
        /// Calls each handler in the invocation list one by one. Because |= does not short-circuit,
        /// every handler runs even after one has returned true. The result is true if any handler
        /// handled the press. DynamicInvoke goes through reflection, so an exception from a handler
        /// arrives wrapped in a TargetInvocationException.
        /// </summary>
        internal bool DoMDown(Vector2 p, MouseEvents e)
        {
            if (!Visible)
                return false;
            bool handled = false;
            if (mouseDownHandler != null)
                foreach (MouseHandle del in mouseDownHandler.GetInvocationList())
                    handled |= (bool)del.DynamicInvoke(p, e);
            return handled;
        }
        /// <summary>
        /// Same aggregation as DoMDown, over the mouse-move handlers.
        /// </summary>
        internal bool DoMMove(Vector2 p, MouseEvents e)
        {
            if (!Visible)
                return false;
            bool handled = false;
            if (mouseMoveHandler != null)
                foreach (MouseHandle del in mouseMoveHandler.GetInvocationList())
                    handled |= (bool)del.DynamicInvoke(p, e);
            return handled;
        }
        /// <summary>
        /// Same aggregation as DoMDown, over the mouse-up handlers.
        /// </summary>
        internal bool DoMUp(Vector2 p, MouseEvents e)
        {
            if (!Visible)
                return false;
            bool handled = false;
            if (mouseUpHandler != null)
                foreach (MouseHandle del in mouseUpHandler.GetInvocationList())
                    handled |= (bool)del.DynamicInvoke(p, e);
            return handled;
        }

        /// <summary>
        /// Builds a new element of the runtime type. Passing true lets CreateInstance use a
        /// non-public parameterless constructor, which is why each subclass declares an internal
        /// one. That constructor runs fully, so the copy gets its own style objects and draw and
        /// mouse handlers. Only Location, Size and Visible are copied here; external subscribers,
        /// ShortAccessKey and EnableClip are not.
        /// </summary>
        public virtual SubElement Clone()
        {
            SubElement result = Activator.CreateInstance(GetType(), true) as SubElement;
            result.Location = this.Location;
            result.Size = this.Size;
            result.Visible = this.Visible;
            return result;

        }
        /// <summary>
        /// The explicit interface member forwards to the virtual Clone, so overrides also apply
        /// when the element is used as an ICloneable.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
    /// <summary>
    /// Display-only element. It subscribes only to Draw, so mouse events pass through it unhandled.
    /// </summary>
    public class ProgressBar : SubElement
    {
        private CellGround ground;
        private CellGround bar;
        private BorderStyle border;
        private float minimum;
        private float maximum;
        private float currentValue;

        /// <summary>
        /// Parameterless constructor used by SubElement.Clone. It yields zero location and size
        /// with default styles.
        /// </summary>
        internal ProgressBar() : this(new PointF(), new SizeF()) { }

        /// <summary>
        /// A plain public field, not a property. ProgressBar.Clone copies it by hand.
        /// </summary>
        [NormalCellPrefix("Vertical", false)]
        public bool Vertical = false;
        /// <summary>
        /// inits ProgressBar with Style Defaultsetting
        /// </summary>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        public ProgressBar(PointF Location, SizeF Size)
        {
            // Minimum, Maximum and Value stay at 0 here, so ProgressBar_Draw skips the bar until a
            // range is set.
            this.Location = Location;
            this.Size = Size;
            // Each style object is created first and then passed to the profile entry's Clone,
            // which fills the new instance.
            Ground = new CellGround();
            DefaultStyleProfile.ProgressBarGround.Clone(Ground);
            Bar = new CellGround();
            DefaultStyleProfile.ProgressBarStyleGround.Clone(Bar);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Draw += ProgressBar_Draw;

        }
        /// <summary>
        /// inits ProgressBar with Style Defaultsetting
        /// </summary>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        /// <param name="Minimum"></param>
        /// <param name="Value"></param>
        /// <param name="Maximum"></param>
        public ProgressBar(PointF Location, SizeF Size, float Minimum, float Value, float Maximum)
        {
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ProgressBarGround.Clone(Ground);
            Bar = new CellGround();
            DefaultStyleProfile.ProgressBarStyleGround.Clone(Bar);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Draw += ProgressBar_Draw;
            // The range is stored as given, with no check, so Maximum may be below Minimum or
            // Value may lie outside the range. ProgressBar_Draw copes with both.
            this.Minimum = Minimum;
            this.Value = Value;
            this.Maximum = Maximum;
        }

        /// <summary>
        /// Draws in three layers: ground, bar and then the border on top. The fill fraction comp =
        /// (Value − Minimum) / (Maximum − Minimum) is clamped to [−1, 1]. Example: range 0..100 and
        /// Value 25 give comp 0.25, so a horizontal bar 0.25·Width wide is drawn from Location.
        /// Value 150 clamps to 1, a full bar.
        /// </summary>
        private void ProgressBar_Draw(object Sender, Graphics g)
        {
            Ground.Draw(g, Location, Size);
            // With equal bounds the division would be by zero, so only the ground and border are
            // drawn.
            if (Maximum != Minimum)
            {
                float Distanz = Maximum - Minimum;
                float Val = Value - Minimum;
                float comp = Val / Distanz;
                // A negative comp is kept rather than clamped to 0. It draws a bar anchored at the
                // far edge. Example: range 0..100 and Value −50 give comp −0.5. The horizontal bar
                // then starts at X + Width·0.5 and is 0.5·Width wide, ending at the right edge.
                comp = comp < -1 ? -1 : comp > 1 ? 1 : comp;

                if (Vertical)
                {
                    // Vertical mode: a positive fraction fills downward from the top. A negative
                    // one starts at Y + Height·(1 + comp) and so reaches the bottom edge.
                    Bar.Draw(g, comp >= 0 ? Location : new PointF(Location.X, Location.Y + Size.Height * (1 + comp)), new SizeF(Size.Width, Math.Abs(comp) * Size.Height));
                }
                else
                {
                    Bar.Draw(g, comp >= 0 ? Location : new PointF(Location.X + Size.Width * (1 + comp), Location.Y), new SizeF(Math.Abs(comp) * Size.Width, Size.Height));
                }
            }
            Border.Draw(g, Location, Size);
        }

        /// <summary>
        /// Sets (or gets - false recommended) the GroundColor
        /// </summary>
        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get => ground; private set => ground = value ; }
        /// <summary>
        /// Color in which the Bar must be inited
        /// </summary>
        [NormalCellPrefix("Bar", null, true)]
        public CellGround Bar { get => bar; private set => bar = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Border style
        /// </summary>
        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get => border; private set => border = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Minimum of the swipe
        /// </summary>
        [NormalCellPrefix("Minimum", 0)]
        public float Minimum { get => minimum; set => minimum = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Maximum of the swipe
        /// </summary>
        [NormalCellPrefix("Maximum", 0)]
        public float Maximum { get => maximum; set => maximum = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Value of the swipe
        /// </summary>
        [NormalCellPrefix("Value", 0)]
        public float Value { get => currentValue; set => currentValue = value ; }


        /// <summary>
        /// base.Clone already ran the internal constructor, so the copy has its own Ground, Bar and
        /// Border objects and a subscribed draw handler. The source styles are then cloned into
        /// those objects, and the range and orientation are copied.
        /// </summary>
        public override SubElement Clone()
        {
            var newElement = base.Clone() as ProgressBar;
            Ground.Clone(newElement.Ground);
            Bar.Clone(newElement.Bar);
            Border.Clone(newElement.Border);
            newElement.Minimum = Minimum;
            newElement.Maximum = Maximum;
            newElement.Value = Value;
            newElement.Vertical = Vertical;
            return newElement;
        }
    }
    /// <summary>
    /// Interactive slider. Pressing inside the bar area starts a drag, moving updates Value, and
    /// releasing ends it. The label above the bar shows the value.
    /// </summary>
    public class TrackBar : SubElement
    {
        /// <summary>
        /// Optional formatter for the label. If several are subscribed, invoking the multicast Func
        /// returns only the last one's result.
        /// </summary>
        private Func<TrackBar, float, string> getValueName;
        /// <summary>
        /// Raised only from TrackBar_MMove, that is, while dragging.
        /// </summary>
        private Action<TrackBar, float> valueChanged;
        private CellGround ground;
        private SwipeStyle bar;
        private BorderStyle border;
        private FontStyle font;
        private float minimum;
        private float maximum;
        private float currentValue;

        /// <summary>
        /// Parameterless constructor used by SubElement.Clone. Its range is 0..0, so the label
        /// shows "--,--".
        /// </summary>
        internal TrackBar() : this(new PointF(), new SizeF()) { }

        /// <summary>
        /// initializes trackbar
        /// </summary>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        public TrackBar(PointF Location, SizeF Size)
        {
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ProgressBarGround.Clone(Ground);
            Bar = new SwipeStyle();
            DefaultStyleProfile.SwitchButtonSwipeStyle.Clone(Bar);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            // The font is a placeholder built with null and Transparent, then filled from
            // DefaultStyleProfile.TrackBarFont.
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.TrackBarFont.Clone(Font);
            // ProgressBar_Draw here is TrackBar's own private drawing method, not the one in
            // ProgressBar.
            Draw += ProgressBar_Draw;
            // These three handlers make up the drag cycle. They share state only through
            // MainGraphic.Active.ActiveCell.ActiveSubElement.
            MDown += TrackBar_MDown;
            MMove += TrackBar_MMove;
            MUp += TrackBar_MUp;
        }
        /// <summary>
        /// initializes trackbar
        /// </summary>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        /// <param name="Minimum"></param>
        /// <param name="Value"></param>
        /// <param name="Maximum"></param>

        public TrackBar(PointF Location, SizeF Size, float Minimum, float Value, float Maximum)
        {
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ProgressBarGround.Clone(Ground);
            Bar = new SwipeStyle();
            DefaultStyleProfile.SwitchButtonSwipeStyle.Clone(Bar);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.TrackBarFont.Clone(Font);
            Draw += ProgressBar_Draw;
            // The values are stored without clamping or validation, as in ProgressBar.
            this.Minimum = Minimum;
            this.Value = Value;
            this.Maximum = Maximum;
            MDown += TrackBar_MDown;
            MMove += TrackBar_MMove;
            MUp += TrackBar_MUp;
        }

        /// <summary>
        /// Ends a drag wherever the pointer is released, but only if this track bar is the active
        /// element. Releases over other elements return false, so other handlers can take them.
        /// </summary>
        private bool TrackBar_MUp(Vector2 p, MouseEvents e)
        {
            if (MainGraphic.Active.ActiveCell != null && MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                MainGraphic.Active.ActiveCell.ActiveSubElement = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// While this element is active, every move recomputes Value from the pointer and then
        /// raises ValueChanged with the new value. The pointer does not need to stay inside the
        /// element.
        /// </summary>
        private bool TrackBar_MMove(Vector2 p, MouseEvents e)
        {
            if (MainGraphic.Active.ActiveCell != null && MainGraphic.Active.ActiveCell.ActiveSubElement == this)
            {
                // The cast turns the Vector2 into a PointF. Subtracting Location makes the point
                // relative to the element's top-left corner before Bar.BackComp maps it into
                // Minimum..Maximum.
                Value = Bar.BackComp((PointF)p - new SizeF(Location), Size, Minimum, Maximum);
                if (valueChanged != null)
                    valueChanged(this, Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The hit area matches the area where the bar is drawn, which leaves out the top half font
        /// height used by the label. Example: Location (10,20), Size (200,40) and font height 16
        /// give a rectangle from (10,28) of size 200×32. A press also sets Value directly but does
        /// not raise ValueChanged.
        /// </summary>
        private bool TrackBar_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(new PointF(Location.X, Location.Y + Font.Font.Height / 2f), new SizeF(Size.Width, Size.Height - Font.Font.Height / 2f))))
            {
                // Marks this element as the drag target that TrackBar_MMove and TrackBar_MUp test
                // against.
                MainGraphic.Active.ActiveCell.ActiveSubElement = this;
                Value = Bar.BackComp((PointF)p - new SizeF(Location), Size, Minimum, Maximum);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the ground, then the bar shifted down by half the font height, then the label,
        /// then the border over everything.
        /// </summary>
        private void ProgressBar_Draw(object Sender, Graphics g)
        {
            Ground.Draw(g, Location, Size);
            Bar.Draw(g, new PointF(Location.X, Location.Y + Font.Font.Height / 2f), new SizeF(Size.Width, Size.Height - Font.Font.Height / 2f), Minimum, Value, Maximum);
            // Shows "--,--" when the range is empty. Otherwise it shows the formatter's result, or
            // Value.ToString() using the current culture, offset 2 pixels from the top-left
            // corner.
            Font.Draw(g, Maximum != Minimum ? getValueName == null? Value.ToString() : getValueName(this, Value) : "--,--", Location + new SizeF(2, 2));
            Border.Draw(g, Location, Size);
        }

        /// <summary>
        /// Sets (or gets - false recommended) the GroundColor
        /// </summary>
        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get => ground; private set => ground = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Bar-Color
        /// </summary>
        [NormalCellPrefix("Bar", null, true)]
        public SwipeStyle Bar { get => bar; private set => bar = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Border style
        /// </summary>
        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get => border; private set => border = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Font style
        /// </summary>
        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get => font; private set => font = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Minimum of the swipe
        /// </summary>
        [NormalCellPrefix("Minimum", 0)]
        public float Minimum { get => minimum; set => minimum = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Maximum of the swipe
        /// </summary>
        [NormalCellPrefix("Maximum", 0)]
        public float Maximum { get => maximum; set => maximum = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Value of the swipe
        /// </summary>
        [NormalCellPrefix("Value", 0)]
        public float Value { get => currentValue; set => currentValue = value ; }
        /// <summary>
        /// sets the function that formats the displayed value
        /// </summary>
        public event Func<TrackBar, float, string> GetValueName
        {
            // Same compare-and-swap subscription loop as in SubElement, applied to the formatter
            // list.
            add
            {
                var current = getValueName;
                Func<TrackBar, float, string> original;
                do
                {
                    original = current;
                    Func<TrackBar, float, string> combined = (Func<TrackBar, float, string>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref getValueName, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = getValueName;
                Func<TrackBar, float, string> original;
                do
                {
                    original = current;
                    Func<TrackBar, float, string> combined = (Func<TrackBar, float, string>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref getValueName, combined, original);
                } while (current != original);
            }
        }
        /// <summary>
        /// When the value is changed by dragging, this event gets called
        /// </summary>
        public event Action<TrackBar, float> ValueChanged
        {
            // Same compare-and-swap subscription loop, applied to the change listeners.
            add
            {
                var current = valueChanged;
                Action<TrackBar, float> original;
                do
                {
                    original = current;
                    Action<TrackBar, float> combined = (Action<TrackBar, float>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref valueChanged, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = valueChanged;
                Action<TrackBar, float> original;
                do
                {
                    original = current;
                    Action<TrackBar, float> combined = (Action<TrackBar, float>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref valueChanged, combined, original);
                } while (current != original);
            }
        }

        /// <summary>
        /// Overload that can also carry subscribers over. It calls the virtual Clone, which is
        /// TrackBar's override for this type. With cloneEvents set, it re-adds each delegate of
        /// both lists individually through the public events. Without it, the copy has no formatter
        /// and no change listeners.
        /// </summary>
        public virtual SubElement Clone(bool cloneEvents)
        {
            var newElement = Clone() as TrackBar;
            if (cloneEvents)
            {
                if (getValueName != null)
                    foreach (Delegate del in getValueName.GetInvocationList())
                        newElement.GetValueName += (Func<TrackBar, float, string>)del;
                if (valueChanged != null)
                    foreach (Delegate del in valueChanged.GetInvocationList())
                        newElement.ValueChanged += (Action<TrackBar, float>)del;
            }
            return newElement;
        }

        /// <summary>
        /// The internal constructor has already subscribed the draw and drag handlers on the copy.
        /// The styles are cloned into the copy's own objects, and the range and value are copied.
        /// </summary>
        public override SubElement Clone()
        {
            var newElement = base.Clone() as TrackBar;
            Ground.Clone(newElement.Ground);
            Bar.Clone(newElement.Bar);
            Border.Clone(newElement.Border);
            Font.Clone(newElement.Font);
            newElement.Minimum = Minimum;
            newElement.Maximum = Maximum;
            newElement.Value = Value;
            return newElement;
        }
    }
    /// <summary>
    /// Clickable element that reacts when the mouse is pressed, not when it is released. It has no
    /// Clone override, so a clone gets Location, Size and Visible but an empty Text, default styles
    /// and no Clicked subscribers.
    /// </summary>
    public class Button : SubElement
    {
        private ElementChanged<Button> clicked;
        private string text;
        /// <summary>
        /// When set, TextPin takes precedence over Text at draw time.
        /// </summary>
        private Engines.UltimativeGraficEngine.Ressources.SmartPin textPin;
        private CellGround ground;
        private BorderStyle border;
        private FontStyle font;
        private object metaObject;

        /// <summary>
        /// Parameterless constructor used by SubElement.Clone, giving an empty text with zero
        /// location and size.
        /// </summary>
        internal Button() : this("", new PointF(), new SizeF()) { }

        /// <summary>
        /// initializes Button
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        public Button(string Text, PointF Location, SizeF Size)
        {
            this.Text = Text;
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ButtonGround.Clone(Ground);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            // Only drawing and mouse-down are wired. MMove and MUp stay empty, so the button never
            // handles them.
            Draw += Button_Draw;
            MDown += Button_MDown;
        }
        /// <summary>
        /// initializes Button with a click event handler
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="Location"></param>
        /// <param name="Size"></param>
        /// <param name="Clicked"></param>
        public Button(string Text, PointF Location, SizeF Size, ElementChanged<Button> Clicked)
        {
            this.Text = Text;
            this.Location = Location;
            this.Size = Size;
            Ground = new CellGround();
            DefaultStyleProfile.ButtonGround.Clone(Ground);
            Border = new BorderStyle();
            DefaultStyleProfile.ButtonBorder.Clone(Border);
            Font = new FontStyle(null, Color.Transparent);
            DefaultStyleProfile.ButtonFont.Clone(Font);
            Draw += Button_Draw;
            MDown += Button_MDown;
            // Delegate.Combine with null returns the existing list, so passing a null Clicked adds
            // nothing.
            this.Clicked += Clicked;
        }

        /// <summary>
        /// A press inside the bounds raises Clicked with this button. It returns true even when
        /// there are no subscribers, so the press counts as handled. Presses outside return false.
        /// </summary>
        private bool Button_MDown(Vector2 p, MouseEvents e)
        {
            if (ExtraFunctions.Inner(p, new RectangleF(Location, Size)))
            {
                if (clicked != null)
                    clicked(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text is drawn last, over the ground and border. With a TextPin set, the string comes
        /// from the Data of the StaticRessources.Strings entry for that pin instead of Text.
        /// </summary>
        private void Button_Draw(object Sender, Graphics g)
        {
            Ground.Draw(g, Location, Size);
            Border.Draw(g, Location, Size);
            Font.Draw(g, TextPin == null ? Text : Engines.UltimativeGraficEngine.Ressources.StaticRessources.Strings.GetEntry(TextPin).Data, Location, Size);
        }

        /// <summary>
        /// Sets (or gets - false recommended) the Text of the Button
        /// </summary>
        [NormalCellPrefix("Text", "")]
        public string Text
        {
            get => text;
            set
            {
                text = value;
            }
        }
        /// <summary>
        /// Sets (or gets - false recommended) the SmartPin to the Text
        /// </summary>
        [NormalCellPrefix("TextPin", null)]
        public Engines.UltimativeGraficEngine.Ressources.SmartPin TextPin { get => textPin; set => textPin = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the GroundColor
        /// </summary>
        [NormalCellPrefix("Ground", null, true)]
        public CellGround Ground { get => ground; private set => ground = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Border style
        /// </summary>
        [NormalCellPrefix("Border", null, true)]
        public BorderStyle Border { get => border; private set => border = value ; }
        /// <summary>
        /// Sets (or gets - false recommended) the Font style
        /// </summary>
        [NormalCellPrefix("Font", null, true)]
        public FontStyle Font { get => font; set => font = value ; }
        /// <summary>
        /// Saves an an object to a Button. This is for User specific implements
        /// </summary>
        [NormalCellPrefix("MetaObject", null)]
        public object MetaObject { get => metaObject; set => metaObject = value ; }
        /// <summary>
        /// The event that gets called, when the button is clicked
        /// </summary>
        public event ElementChanged<Button> Clicked
        {
            // Same compare-and-swap subscription loop as in SubElement, applied to the click
            // handlers.
            add
            {
                var current = clicked;
                ElementChanged<Button> original;
                do
                {
                    original = current;
                    ElementChanged<Button> combined = (ElementChanged<Button>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref clicked, combined, original);
                } while (current != original);
            }
            remove
            {
                var current = clicked;
                ElementChanged<Button> original;
                do
                {
                    original = current;
                    ElementChanged<Button> combined = (ElementChanged<Button>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref clicked, combined, original);
                } while (current != original);
            }
        }
    }
}
