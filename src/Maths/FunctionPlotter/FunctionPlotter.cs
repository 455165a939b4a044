/*
 * A WinForms control that plots curves on a pannable, zoomable coordinate system centred in the
 * control. Each paint clears the background, lets the axis optimizer derive each axis's Interval
 * from its Zoom, paints both axes, then draws the curves and finally the special curves, which
 * therefore sit on top. Left-button drags pan by changing the offsets, right-button drags zoom
 * each axis, and key C resets both. Axis change events, property setters, mouse drags and resizes
 * all funnel into InvUpd, which repaints at once unless a paint is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace UseFullFunctions.Maths.FunctionPlotter {
  public class FunctionPlotter : UserControl {
    /// <summary>
    /// Offsets in plot units; callers of GetPoint add them to the value before scaling, so a change
    /// in offset moves the drawing by offset * Zoom pixels.
    /// </summary>
    private double Offx = 0D, Offy = 0D; //Offsets
    /// <summary>
    /// Set for the duration of OnPaint so InvUpd ignores change notifications raised while drawing.
    /// </summary>
    private bool painting = false;
    /// <summary>
    /// Last mouse position, updated on every drag event so movement is measured incrementally.
    /// </summary>
    private Point lp; //LastPoint
    /// <summary>
    /// y is inverted by default, which puts higher function values toward the top through the sign
    /// flips in CurveCollection.Draw.
    /// </summary>
    private AxisDescription yAxis = new AxisDescription() { Inverted = true, Name = "y" }, xAxis = new AxisDescription() { Name = "x" }; //AxisDescriptions
    private AxisOptimizers axisopt; //AxisOptimizer
    private SimpleCurve standartCurve = null; //StandartCurve
    public NumberToString ValueConverterX { get; set; }
    public NumberToString ValueConverterY { get; set; }
    /// <summary>
    /// Drawing mode used for curves whose own Mode is Default.
    /// </summary>
    public CurveDrawMode CurveDrawMode { get; set; }

    /// <summary>Initialisiert eine Instanz der FunctionPlotter-Klasse.</summary>
    public FunctionPlotter()
      : base() {
      InitializeComponent();

      // Both axes share one handler, which only repaints.
      yAxis.OnChange += new Action(yAxis_OnChange);
      xAxis.OnChange += new Action(yAxis_OnChange);

      this.Curves = new CurveCollection();
      this.SpecialCurves = new List<SpecialCurve>();

      this.MouseMove += FunctionPlotter_MouseMove;
      this.MouseDown += FunctionPlotter_MouseDown;
      this.MouseUp += FunctionPlotter_MouseUp;
      this.KeyDown += FunctionPlotter_KeyDown;
      axisopt = new SimpleAxisOptimizer();
      this.CurveDrawMode = CurveDrawMode.SingleLines;
    }

    private void FunctionPlotter_KeyDown(object sender, KeyEventArgs e) {
      switch (e.KeyCode) {
        // C recentres the view: both offsets return to zero, both zooms to 10 pixels per unit, and
        // Invalidate plus Update repaints synchronously.
        case Keys.C:
          Offx = Offy = 0;
          xAxis.Zoom = 10;
          yAxis.Zoom = 10;
          this.Invalidate();
          this.Update();
          break;
      }

    }

    /// <summary>
    /// Steps a zoom factor by a tenth of its decade, changing the mantissa in [1, 10) by inc/10.
    /// Example: 10 with inc 1 gives 11, 9 with inc -1 gives 8.9, and inc 0 leaves the value
    /// unchanged.
    /// </summary>
    private double ComputeChange(double or, int inc) {
      int lg = (int)Math.Floor(Math.Log10(or));

      double m = Math.Pow(10, lg);

      or /= m; or += inc / 10D;

      if (or == 0) { or = 1; lg--; }

      or *= m;

      return or;
    }

    private void yAxis_OnChange() { InvUpd(); }

    ///<summary>Zeichnungsoffset - x</summary>
    public double OffsetX {
      get { return Offx; }
      // InvUpd<T> returns the assigned value, so storing and repainting fit into one expression.
      set { this.InvUpd(Offx = value); }
    }


    ///<summary>Zeichnungsoffset - y</summary>
    public double OffsetY {
      get { return Offy; }
      set { this.InvUpd(Offy = value); }
    }

    ///<summary>Optimierer für die Achsen</summary>
    [DefaultValue(typeof(SimpleAxisOptimizer))] //Default->new SimpleAxisOptimizer()
    public AxisOptimizers AxisOptimizer {
      get { return axisopt; }
      // Null is rejected because OnPaint calls the optimizer unconditionally.
      set { if (value == null) throw new ArgumentNullException("AxisOptimizer"); this.InvUpd(axisopt = value); }
    }

    ///<summary>Zeichnet diese Klasse.</summary>
    protected override void OnPaint(PaintEventArgs e) {
      painting = true;
      base.OnPaint(e);


      // Clears the whole control to white before the axes and curves are drawn over it.
      e.Graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width, this.Height));

      // Must run before Curves.Draw, which uses each axis Interval as its sampling step.
      AxisOptimizer.Optimize(xAxis, true);
      AxisOptimizer.Optimize(yAxis, false);

      yAxis.Paint(this, e.Graphics, this.Size, Offx, Offy, false, ValueConverterY);
      xAxis.Paint(this, e.Graphics, this.Size, Offy, Offx, true, ValueConverterX);

      Curves.Draw(this, e.Graphics, this.xAxis, this.yAxis, Size, Offx, Offy, CurveDrawMode);

      // Drawn from a copy, and each special curve gets a fresh DrawParameters because
      // SpecialCurve.Draw writes its Mode into it.
      SpecialCurve[] SpecialArray = this.SpecialCurves.ToArray();
      for (int i = 0; i < SpecialArray.Length; i++) {
        SpecialArray[i].Draw(new SpecialCurveContent.DrawParameters() {
          Graphics = e.Graphics,
          OffsetX = this.Offx,
          OffsetY = this.Offy,
          TargetSize = this.Size,
          X = XAxis,
          Y = YAxis
        });
      }
      painting = false;
    }


    ///<summary>Ermittelt einen Punkt neue x-Achse und y-Achse.</summary>
    ///<param name="x">Param x</param>
    ///<param name="y">Param y</param>
    ///<returns></returns>
    public PointF GetPoint(double x, double y) { //Berechnet aus x und y gezeichnete Koordinaten
      // Maps plot coordinates to pixels with the control centre as origin. Values are subtracted,
      // so the sign flips in CurveCollection decide the on-screen direction. Example: Width 400, x
      // Zoom 10 and x 5 give pixel 150.
      return new PointF(this.Width / 2 - (float)(x * xAxis.Zoom), this.Height / 2 - (float)(y * yAxis.Zoom));
    }
    ///<summary>Ruft das YAxis-Objekt ab oder legt es fest.</summary>
    public AxisDescription YAxis { //y-Achse
      get { return yAxis; }
      // Moves the change subscription from the old axis to the new one, so only the current axis
      // triggers repaints; null is rejected.
      set { if (value == null) throw new ArgumentNullException(); yAxis.OnChange -= yAxis_OnChange; yAxis = value; yAxis.OnChange += yAxis_OnChange; InvUpd(); }
    }
    /// <summary>Die x-Achse des Koordinatensystems</summary>
    [Description("Die x-Achse des Koordinatensystems")]
    [Localizable(true)]
    [Browsable(true)]
    public AxisDescription XAxis { //x-Achse
      get { return xAxis; }
      // Same subscription swap as YAxis.
      set { if (value == null) throw new ArgumentNullException(); xAxis.OnChange -= yAxis_OnChange; xAxis = value; xAxis.OnChange += yAxis_OnChange; InvUpd(); }
    }
    ///<summary>Ruft die Standartkurve dieses Controls ab, oder legt sie fest.</summary>
    public SimpleCurve StandartCurve {
      get { return standartCurve; }
      set {
        // Removes the previous standard curve before adding the new one, so replacing it does not
        // leave the old curve plotted.
        if (standartCurve != null)
          Curves.Remove(standartCurve);
        // A null value only clears the standard curve.
        if ((standartCurve = value) != null)
          Curves.Add(standartCurve);
      }
    }

    ///<summary>Ruft die Auflistung der Zeichnungsobjekte ab.</summary>
    public CurveCollection Curves { get; private set; }
    ///<summary>Ruft die Sonderlinien ab. Benutzung: FunctionPlotter.SpecialCurves.Add(new SpecialCurve(content1, content2, ...contentN);</summary>
    public List<SpecialCurve> SpecialCurves { get; private set; } //uses own classes




    ///<summary>Optimierer für die Achse - verhindert das starke Verschieben der Zeichnung beim verändern des Zooms.</summary>
    public class AxisOptimizers {
      ///<summary>Optimiert das Axis-Objekt.</summary>
      ///<param name="axis">Das Axis-Objekt</param>
      ///<param name="horz">Horizontal? Nicht benutzt.</param>
      public virtual void Optimize(AxisDescription axis, bool horz) { }
    }
    ///<summary>Einfacher Optimierer, führt die Automatikanpassung.</summary>
    public class SimpleAxisOptimizer : AxisOptimizers {
      ///<summary>Optimiert das Axisobjekt.</summary>
      ///<param name="axis"></param>
      ///<param name="horz"></param>
      ///<example>Kein Beispiel: Überschreibt die Methode mit anderer Optimierungsmethode.</example>
      public override void Optimize(AxisDescription axis, bool horz) {
        // Snaps Zoom to a mantissa of 1 or 2 times a power of two and a power of ten, then sets
        // Interval so ticks fall about 20 pixels apart; Zoom itself is left unchanged. Example:
        // Zoom 37 gives lg 10, mantissa 3.7 and powa 2; 1.85 rounds to 2, the snapped zoom is 40,
        // and Interval becomes 0.5 units, about 18.5 pixels.
        double
          zoom = axis.Zoom,
          lg = Math.Pow(10, Math.Floor(Math.Log10(zoom)));
        zoom /= lg;
        double
          powa = Math.Pow(2, Math.Floor(Math.Log(zoom, 2)));
        zoom /= powa;
        zoom = Math.Round(zoom);
        zoom *= lg * powa;
        axis.Interval = 20 / zoom;
      }
    }

    private T InvUpd<T>(T obj) { InvUpd(); return obj; }

    /// <summary>
    /// Skips while painting to avoid a nested repaint; otherwise Invalidate plus Update repaints
    /// immediately rather than waiting for the message queue.
    /// </summary>
    private void InvUpd() { if (painting) return; this.Invalidate(); this.Update(); }

    private void FunctionPlotter_MouseUp(object sender, MouseEventArgs e) {
    }

    private void FunctionPlotter_MouseDown(object sender, MouseEventArgs e) {
      // Drag origin for the first MouseMove.
      lp = e.Location;
    }

    private void FunctionPlotter_MouseMove(object sender, MouseEventArgs e) {
      {//Compute differents; set lastpoint
        // Moves without a pressed button are ignored and leave lp unchanged.
        if (e.Button == MouseButtons.None) return;
        Size sz = new Size((e.X - lp.X), (e.Y - lp.Y));
        lp = e.Location;
        switch (e.Button) {

          case MouseButtons.Left:
            // Subtracting the pixel delta divided by Zoom makes the drawing follow the mouse.
            // Dragging right by 10 pixels at Zoom 10 lowers Offx by 1, which moves the content 10
            // pixels to the right.
            Offx -= sz.Width / xAxis.Zoom;
            Offy -= sz.Height / yAxis.Zoom;
            break;
          case MouseButtons.Right:
            // Only the sign of the delta is used, so each right-button move event changes each
            // axis by one step regardless of distance; moving right or down zooms in.
            xAxis.Zoom = ComputeChange(xAxis.Zoom, Math.Sign(sz.Width));
            yAxis.Zoom = ComputeChange(yAxis.Zoom, Math.Sign(sz.Height));
            break;
          default: break;
        }
      }
      InvUpd();
    }

    /// <summary>
    /// Hooked up in InitializeComponent; repaints on every resize because the origin sits at the
    /// control centre.
    /// </summary>
    private void FunctionPlotter_Resize(object sender, EventArgs e) { InvUpd(); }

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    #region Component Designer generated code

    private void InitializeComponent() {
      this.SuspendLayout();
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.DoubleBuffered = true;
      this.Name = "FunctionPlotter";
      this.Size = new System.Drawing.Size(451, 456);
      this.Resize += new EventHandler(FunctionPlotter_Resize);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
