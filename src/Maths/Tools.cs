using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace UseFullFunctions.Maths {
  public static class Tools {
    public static class GraphicTools {
      public enum WorldTransformationType {
        Linear = 0,
        Square = 1,
        InfintyTransformation = 2,
      }
    }

    ///<summary>Computes the containment of a Point in a RectangleF.</summary>
    ///<param name="p">this Point</param>
    ///<param name="r">The RectangleF</param>
    ///<returns>true, if the rectangle contains the Point.</returns>
    public static bool Inner(this Point p, RectangleF r) {
      // Both edges are inclusive, unlike Rectangle.Contains, which excludes Right and Bottom.
      return r.Left <= p.X && r.Right >= p.X && r.Top <= p.Y && r.Bottom >= p.Y;
    }

    ///<summary>Computes the containment of a PointF in a RectangleF.</summary>
    ///<param name="p">this PointF</param>
    ///<param name="r">The RectangleF</param>
    ///<returns>true, if the rectangle contains the PointF.</returns>
    public static bool Inner(this PointF p, RectangleF r) {
      return r.Left <= p.X && r.Right >= p.X && r.Top <= p.Y && r.Bottom >= p.Y;
    }
    ///<summary>Computes the containment of a Point in a Rectangle.</summary>
    ///<param name="p">this Point</param>
    ///<param name="r">The Rectangle</param>
    ///<returns>true, if the rectangle contains the Point.</returns>
    public static bool Inner(this Point p, Rectangle r) {
      return r.Left <= p.X && r.Right >= p.X && r.Top <= p.Y && r.Bottom >= p.Y;
    }

    ///<summary>Computes the containment of a PointF in a Rectangle.</summary>
    ///<param name="p">this PointF</param>
    ///<param name="r">The Rectangle</param>
    ///<returns>true, if the rectangle contains the PointF.</returns>
    public static bool Inner(this PointF p, Rectangle r) {
      return r.Left <= p.X && r.Right >= p.X && r.Top <= p.Y && r.Bottom >= p.Y;
    }

    ///<summary>Computes a shared color.</summary>
    ///<param name="c0">this color</param>
    ///<param name="other">Other color</param>
    ///<param name="weight">Weight 0..1 (0..100%).</param>
    ///<returns>Color ("averaged")</returns>
    public static Color Combine(this Color c0, Color other, float weight) {
      // Weight is clamped to 0..1; 0 returns c0, 1 returns other. Each channel is truncated, so 0
      // and 255 blended at 0.5 give 127.
      weight = Math.Min(1, Math.Max(0, weight));
      float first = 1 - weight, secound = weight;
      return Color.FromArgb((int)(c0.A * first + other.A * secound), (int)(c0.R * first + other.R * secound), (int)(c0.G * first + other.G * secound), (int)(c0.B * first + other.B * secound));
    }
    ///<summary>Computes a shared color. Weigt = 0.5</summary>
    ///<param name="c0">this color</param>
    ///<param name="other">Other color</param>
    ///<returns>Color (average)</returns>
    public static Color Combine(this Color c0, Color other) { return c0.Combine(other, 0.5f); }


    ///<summary>Rotates the Graphic Object.</summary>
    ///<param name="g">Gra</param>
    ///<param name="angle">Angle</param>
    public static void RotateX(this Graphics g, float angle) { g.ScaleTransform(1, (float)Math.Cos(angle * Math.PI / 180)); }

    ///<summary>Rotates the Graphic Object.</summary>
    ///<param name="g">Gra</param>
    ///<param name="angle">Angle</param>
    public static void RotateY(this Graphics g, float angle) { g.ScaleTransform((float)Math.Cos(angle * Math.PI / 180), 1); }

    ///<summary>Rotates the Graphic Object.</summary>
    ///<param name="g">Gra</param>
    ///<param name="angle">Angle</param>
    public static void RotateZ(this Graphics g, float angle) { g.RotateTransform(angle); }

    ///<summary>Rotates the Graphic Object. (X, Y, Z)</summary>
    ///<param name="g">Gra</param>
    ///<param name="angleX">AngleX</param>
    ///<param name="angleY">AngleY</param>
    ///<param name="angleZ">AngleZ</param>
    public static void Rotate(this Graphics g, float angleX, float angleY, float angleZ) { g.ScaleTransform((float)Math.Cos(angleY * Math.PI / 180), (float)Math.Cos(angleX * Math.PI / 180)); g.RotateTransform(angleZ); }

    ///<summary>Computes a scale factor.</summary>
    ///<param name="g">this Graphics</param>
    ///<param name="distance">Distance between 0 and unit</param>
    ///<param name="unit">maximum distance</param>
    ///<param name="transformation">WorldTransformationType</param>
    ///<returns>A scale factor.</returns>
    public static float GetScaleFactor(this Graphics g, float distance, float unit = 1, GraphicTools.WorldTransformationType transformation = GraphicTools.WorldTransformationType.Linear) {
      //distance/unit==1 => infinity!!!
      if (unit <= 0) throw new ArgumentOutOfRangeException("unit", unit, "Unit must be higher then 0.");
      switch (transformation) {
        default:
          throw new NotSupportedException("Not supported transformation type.");

        case GraphicTools.WorldTransformationType.InfintyTransformation:
          // The result grows without bound as distance nears unit; with distance 0.5 and unit 1 it
          // is 2.
          if (distance >= unit) throw new ArgumentOutOfRangeException("distance", distance, "Distance must be lower then unit.");

          return 1 / (1 - distance / unit);

        case GraphicTools.WorldTransformationType.Square:
          // distance 0.5, unit 1 gives 0.25.
          if (distance < 0 || distance > unit) throw new ArgumentOutOfRangeException("distance", distance, "Distance must between 0 and unit.");

          return distance / unit * (distance / unit);

        case GraphicTools.WorldTransformationType.Linear:
          if (distance < 0 || distance > unit) throw new ArgumentOutOfRangeException("distance", distance, "Distance must between 0 and unit.");

          return distance / unit;
      }
    }

    ///<summary>Sets the scene like moving inside screen, or outside.</summary>
    ///<param name="g">this Graphics</param>
    ///<param name="hotspot">Hotspot</param>
    ///<param name="goIn">True: go inside (moving object...)</param>
    public static void MakeHotSpot(this Graphics g, PointF hotspot, bool goIn) {
      // Negating the hotspot makes goIn false undo a prior goIn true translation.
      if (!goIn) hotspot = new PointF(-hotspot.X, -hotspot.Y);
      g.TranslateTransform(hotspot.X, hotspot.Y);

    }
  }
}
