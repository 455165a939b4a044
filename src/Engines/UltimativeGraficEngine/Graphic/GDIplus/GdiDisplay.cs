/*
 * Shows the GDI+ backend's output in a Windows Forms window built from the display options. When
 * the form is closing, DisplayClosed is raised. Drawing goes through GetGraphics onto the form's
 * buffer, and Render presents that buffer. Reading or setting Size, and the close in Dispose, are
 * marshalled onto the form's thread with Invoke when they are called from another thread.
 */
using System;
using System.Drawing;
using UseFullFunctions.Engines.UltimativeGraficEngine.Graphic;
using UseFullFunctions.Maths.Vector;
using System.Windows.Forms;

namespace UseFullFunctions.Engines.UltimativeGraficEngine.Graphic.GDIplus
{
    public class GdiDisplay : Display
    {
        internal DisplayForm Form;

        public GdiDisplay(GraphicsManager manager, DisplayOptions options) : base(manager, options)
        {
            Form = new DisplayForm(options);
            Form.FormClosing += (s, e) => this.DoDisplayClosed();
        }

        public override Vector2 Size
        {
            get
            {
                try
                {
                    // Any failure, such as a form that is already gone, yields a zero vector
                    // instead of an exception.
                    return Form.InvokeRequired ? (Vector2)Form.Invoke(new Func<Vector2>(() => (Vector2)Form.ClientSize)) : (Vector2)Form.ClientSize;
                }
                catch
                {
                    return default(Vector2);
                }
            }
            set
            {
                // In full-screen mode the requested size is ignored.
                if (!Options.FullScreen)
                    if (Form.InvokeRequired)
                        Form.Invoke(new Action<System.Drawing.Size>(s => Form.ClientSize = s), (System.Drawing.Size)value);
                    else
                        Form.ClientSize = (System.Drawing.Size)value;
            }
        }

        public override Graphics GetGraphics()
        {
            // Each call wraps the same buffer graphics in a new GdiGraphics, which gets its own
            // Transform and Clip.
            return new GdiGraphics(Manager, Form.Buffer.Graphics);
        }

        public override void Render()
        {
            Form.Buffer.Render();
        }

        protected override bool SupportGraphicsId(string id)
        {
            return id == "GDI+";
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Form.InvokeRequired)
                Form.Invoke((Action)Form.Close);
            else
                Form.Close();
        }

        public override void RunApplication()
        {
            // Blocks the calling thread in the form's message loop until the form closes.
            Application.Run(Form);
        }

        public override void UpdateBuffer()
        {
            Form.UpdateBuffer();
        }
    }
}
