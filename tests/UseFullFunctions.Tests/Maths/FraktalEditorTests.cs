/*
 * Drives the fraktal editor form as a user would. Setting the text box's contents refills the
 * panel's list box with the parser's error messages for that text, and clicking the panel's button
 * raises PresentNewText with the current text.
 */
using System.Linq;
using System.Windows.Forms;
using UseFullFunctions.Maths.Fraktal;
using UseFullFunctions.Maths.Fraktal.Testing;
using Xunit;

namespace UseFullFunctions.Tests.Maths
{
	public class FraktalEditorTests
	{
		[Fact]
		public void TypingListsErrorsAndButtonSendsText()
		{
			using (var form = new Form2())
			{
				form.Show();
				var box = form.Controls.OfType<RichTextBox>().Single();
				var panel = form.Controls.OfType<Panel>().Single();
				var list = panel.Controls.OfType<ListBox>().Single();
				string sent = null;
				form.PresentNewText += t => sent = t;

				box.Text = FraktalTests.Broken;
				Assert.Equal(new FraktalParser().FindeErrors(FraktalTests.Broken), list.Items.Cast<string>());
				box.Text = FraktalTests.Koch;
				Assert.Empty(list.Items);
				panel.Controls.OfType<Button>().Single().PerformClick();
				Assert.Equal(FraktalTests.Koch, sent);
			}
		}
	}
}
