/*
 * A Windows Forms window for the GDI+ engine. The constructor takes the title, icon, frame and
 * size from DisplayOptions, allocates one BufferedGraphics for the window, and wires up the input
 * and resize handlers. Key, mouse and resize events are forwarded to MainGraphic.Active.
 * UpdateBuffer replaces the buffer whenever the client size differs from the size it was last made
 * for.
 */
using System;
using System.Drawing;
using System.ComponentModel;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
	internal class DisplayForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		public BufferedGraphics Buffer;
		private Size OldSize;
		public DisplayForm(DisplayOptions dp)
		{
			InitializeComponent();

			this.Text = dp.Title;
			// Any failure while loading the icon is swallowed, so the window still opens with the
			// default icon.
			try
			{
				if (System.IO.File.Exists(dp.IconPath))
					this.Icon = new Icon(dp.IconPath);
			}
			catch
			{
			}

			// Without Border the window has no frame; with it, SizeAble chooses a resizable frame
			// over a fixed single one.
			if (dp.Border)
				this.FormBorderStyle = dp.SizeAble ? System.Windows.Forms.FormBorderStyle.Sizable : System.Windows.Forms.FormBorderStyle.FixedSingle;
			else
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

			// FullScreen uses the primary screen's bounds and ignores dp.Size.
			if (dp.FullScreen)
				this.Bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			else
				this.Size = dp.Size;


			this.DoubleBuffered = true;
			// The buffer covers Width and Height, the whole window including its frame, not just
			// the client area.
			this.Buffer = BufferedGraphicsManager.Current.Allocate(this.CreateGraphics(), new Rectangle(0, 0, this.Width, this.Height));

			// OldSize records the client size this buffer was made for; UpdateBuffer compares
			// against it.
			this.OldSize = this.ClientSize;
			this.MaximizeBox = dp.SizeAble;

			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DisplayForm_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DisplayForm_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DisplayForm_MouseMove);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DisplayForm_KeyDown);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DisplayForm_KeyUp);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DisplayForm_KeyPress);
			this.Resize += new EventHandler(this.DisplayForm_Resize);
		}

		private void DisplayForm_Resize(object sender, EventArgs e)
		{
			MainGraphic.Active.DoResize(this.ClientSize);
		}

		public void UpdateBuffer()
		{
			// The buffer is reallocated only after the client size changes, and the old one is
			// disposed first to free its graphics memory.
			if (this.ClientSize != this.OldSize)
			{
				if (this.Buffer != null)
					this.Buffer.Dispose();
				this.Buffer = BufferedGraphicsManager.Current.Allocate(this.CreateGraphics(), new Rectangle(0, 0, this.Width, this.Height));
				this.OldSize = this.ClientSize;
			}
		}

		private void DisplayForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			MainGraphic.Active.KeyManagment.DoKPress(e.KeyChar);
		}

		private void DisplayForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// KeyData carries modifier flags as well, and the cast keeps that raw value unchanged.
			MainGraphic.Active.KeyManagment.DoKUp((Keyboard.Keys)e.KeyData);
		}

		private void DisplayForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			MainGraphic.Active.KeyManagment.DoKDown((Keyboard.Keys)e.KeyData);
		}

		private void DisplayForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Mouse input is dropped while MainGraphic.ActiveKey is null.
			if (MainGraphic.ActiveKey != null)
			{
				// The event kind is OR-ed with the button flag; a left press, for example, gives
				// MouseEvents.Down | MouseEvents.Left.
				MainGraphic.Active.MouseEvent(MouseEvents.Move | this.GetFromEventArgs(e), e.Location);
			}
		}

		private void DisplayForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (MainGraphic.ActiveKey != null)
			{
				MainGraphic.Active.MouseEvent(MouseEvents.Up | this.GetFromEventArgs(e), e.Location);
			}
		}

		private void DisplayForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (MainGraphic.ActiveKey != null)
			{
				MainGraphic.Active.MouseEvent(MouseEvents.Down | this.GetFromEventArgs(e), e.Location);
			}
		}

		/// <summary>
		/// Only a single Left, Middle or Right button maps to a flag; other buttons, or several
		/// pressed at once, give None.
		/// </summary>
		private MouseEvents GetFromEventArgs(System.Windows.Forms.MouseEventArgs e)
		{
			switch (e.Button)
			{
				case System.Windows.Forms.MouseButtons.Left: return MouseEvents.Left;
				case System.Windows.Forms.MouseButtons.Middle: return MouseEvents.Middle;
				case System.Windows.Forms.MouseButtons.Right: return MouseEvents.Right;
			}
			return MouseEvents.None;
		}

		/// <summary>
		/// Die Verwendung aller ausgeführten Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "DisplayForm";
		}
	}
}
