using System.Drawing;

namespace UseFullFunctions.Engines.UltimativeGraficEngine
{
	/// <summary>
	/// The DefaultStyleProfile Contain the standard-style for the GraphicalUserInterface
	/// </summary>
	public static class DefaultStyleProfile
	{
		/// <summary>
		/// Default Style for an Container
		/// </summary>
		public static CellGround CellGround = new CellGround();
		/// <summary>
		/// Default Style for an Button
		/// </summary>
		public static CellGround ButtonGround = new CellGround();
		/// <summary>
		/// Default Style for an ToogleButtons thats are activate
		/// </summary>
		public static CellGround ToogleButtonGroundSelect = new CellGround();
		/// <summary>
		/// Default Style for an ToogleButtons thats are not active
		/// </summary>
		public static CellGround ToogleButtonGroundUnselect = new CellGround(){ StyleParameter=Color.LightGray, Style=CellGroundStyle.SingleColor};
		/// <summary>
		/// Default Style for SwitchButton
		/// </summary>
		public static CellGround SwitchButtonGround = new CellGround();
		/// <summary>
		/// Default Style for Progressbar
		/// </summary>
		public static CellGround ProgressBarGround = new CellGround();
		/// <summary>
		/// Default Style for Progressbars-Bar
		/// </summary>
		public static CellGround ProgressBarStyleGround = new CellGround() { StyleParameter = Color.Green, Style = CellGroundStyle.SingleColor };
		/// <summary>
		/// Default Style for the ListBar
		/// </summary>
		public static CellGround ListBar = new CellGround() { StyleParameter = Color.DarkGray, Style = CellGroundStyle.SingleColor };
		/// <summary>
		/// Default Style for the ListBar which is currently hide
		/// </summary>
		public static CellGround ListHide = new CellGround() { StyleParameter = Color.LightGray, Style = CellGroundStyle.SingleColor };
		/// <summary>
		/// Default Style for the Box Background
		/// </summary>
		public static CellGround BoxGround = new CellGround() { StyleParameter = Color.Gray, Style = CellGroundStyle.SingleColor };
		/// <summary>
		/// Default Style for the Box Header
		/// </summary>
		public static CellGround BoxTitelGround = new CellGround() { Style = CellGroundStyle.SingleColor, StyleParameter = Color.Blue };
		/// <summary>
		/// Default Style for the TextEdit Background (non-selected)
		/// </summary>
		public static CellGround TextEditGroundNormal = new CellGround() { Style = CellGroundStyle.SingleColor, StyleParameter = Color.LightGray };
		/// <summary>
		/// Default Style for the TextEdit Background (selected)
		/// </summary>
		public static CellGround TextEditGroundEdit = new CellGround() { Style = CellGroundStyle.SingleColor, StyleParameter = Color.White };
		
		/// <summary>
		/// Default Style for ButtonPanels (non-selected)
		/// </summary>
		public static CellGround ButtonPanelGroundNormal = new CellGround() { Style = CellGroundStyle.None, StyleParameter = null };
		/// <summary>
		/// Default Style for ButtonPanels (selected)
		/// </summary>
		public static CellGround ButtonPanelGroundSelect = new CellGround() { Style = CellGroundStyle.SingleColor, StyleParameter = Color.LightGreen };

		/// <summary>
		/// Default Style for the Buttonborder of Alle Buttons
		/// </summary>
		public static BorderStyle ButtonBorder = new BorderStyle();
		/// <summary>
		/// Default Style for the Border of the TextEdit
		/// </summary>
		public static BorderStyle TextEditBorder = new BorderStyle();

		/// <summary>
		/// Default Style for the Font of Buttons
		/// </summary>
		public static FontStyle ButtonFont = new FontStyle(MainGraphic.Manager.CreateFont(Graphic.Font.FontGenerics.SansSerif, 12), Color.Black);
		/// <summary>
		/// Default Style for the Font of Labels
		/// </summary>
		public static FontStyle LabelFont = new FontStyle(MainGraphic.Manager.CreateFont(Graphic.Font.FontGenerics.SansSerif, 12), Color.Black)
		{
			HorizontalAlligment = HorizontalAlligment.Left,
			VerticalAlligment = VerticalAlligment.Top
		};
		/// <summary>
		/// Default Style for Font of TrackBars
		/// </summary>
		public static FontStyle TrackBarFont = FontStyle.GenericSansSerif(8.0f, Color.Black);
		/// <summary>
		/// Default Style for the Font of Box Headers
		/// </summary>
		public static FontStyle BoxTitelFont = FontStyle.GenericSansSerif(14.0f, Color.Black);
		/// <summary>
		/// Default Style for the Font of TextEdits
		/// </summary>
		public static FontStyle TextEditFont = FontStyle.GenericSansSerif(12.0f, Color.Black);

		/// <summary>
		/// Default Style for the Switch of SwitchButtons
		/// </summary>
		public static SwipeStyle SwitchButtonSwipeStyle = new SwipeStyle();
	}
}
