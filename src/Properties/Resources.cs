using System.Drawing;

namespace UseFullFunctions.Properties
{
	/// <summary>
	/// Images embedded in the assembly
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The "eye" a password TextBox shows (a blank placeholder image); a new Bitmap on each call
		/// </summary>
		internal static Bitmap eye
		{
			get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("UseFullFunctions.Properties.eye.png")); }
		}
	}
}
