/*
 * Edits fractal code and rechecks it on every text change: the parser's error messages replace the
 * list below the editor. Ctrl+Enter, the button and the context-menu entry all go through
 * button1_Click, which raises PresentNewText with the whole text and asks for confirmation first
 * if any errors are listed. Loading or saving moves that path to the front of Last and rebuilds
 * the recent-files submenu, whose entries reload their file the same way. The title bar shows the
 * caret's column and line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace UseFullFunctions.Maths.Fraktal.Testing {
	public partial class Form2 : Form {
		private FraktalParser parser = new FraktalParser();
		/// <summary>
		/// Recent file paths, newest first; each use removes the path before inserting it at index
		/// 0, so a path appears only once.
		/// </summary>
		private List<string> Last = new List<string>();

		public Form2() {
			InitializeComponent();
		}

		private void richTextBox1_KeyDown(object sender, KeyEventArgs e) {
			// Ctrl+Enter sends the code through the button so the error confirmation still
			// applies; KeyPress separately swallows the newline this key produces.
			if(e.Control && e.KeyCode == Keys.Return) {
				button1.PerformClick();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Subscribers receive the full editor text; when nobody has subscribed, sending does
		/// nothing.
		/// </summary>
		public event Action<string> PresentNewText;
		private void richTextBox1_TextChanged(object sender, EventArgs e) {
			string[] errors = parser.FindeErrors(richTextBox1.Text);
			listBox1.Items.Clear();
			listBox1.Items.AddRange(errors);
		}
		private void button1_Click(object sender, EventArgs e) {
			// An empty error list short-circuits past the dialog; otherwise sending needs an
			// explicit Yes, as No is the default button.
			if(listBox1.Items.Count == 0 || MessageBox.Show("Bei Ihren Code sind Fehler vorhanden. Soll dennoch der Code übertragen werden?", "Fehler sind vorhanden", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
				if(PresentNewText != null) PresentNewText(richTextBox1.Text);
			}
		}

		private void richTextBox1_SelectionChanged(object sender, EventArgs e) {
			var line = richTextBox1.GetLineFromCharIndex(richTextBox1.SelectionStart);
			var chr = richTextBox1.SelectionStart - richTextBox1.GetFirstCharIndexFromLine(line);

			Text = string.Format("({0}|{1}) Code Editor", chr, line);
		}

		private void richTextBox1_KeyPress(object sender, KeyPressEventArgs e) {
			// With Ctrl held the Return key arrives as '\n'; clearing it keeps Ctrl+Enter from
			// also inserting a line break.
			if(Control.ModifierKeys.HasFlag(Keys.Control) && e.KeyChar == '\n') {
				e.Handled = true;
				e.KeyChar = '\0';
			}
		}
		private void contextMenuStrip1_Opening(object sender, CancelEventArgs e) {
			zuletztGeöffnetToolStripMenuItem.Enabled = !(zuletztGeöffnetToolStripMenuItem.DropDownItems.Count == 0);
		}

		private void UpdateLast() {
			var items = zuletztGeöffnetToolStripMenuItem.DropDownItems;
			items.Clear();
			// Each item shows only the file name, while Tag carries the full path that n_Click
			// reads back.
			items.AddRange((Last.ConvertAll<ToolStripMenuItem>((string s) => {
				ToolStripMenuItem m = new ToolStripMenuItem();
				m.Text = new FileInfo(s).Name;
				m.Tag = s;
				m.ToolTipText = s;
				m.Click += n_Click;
				return m;
			})).ToArray());
		}

		private void n_Click(object sender, EventArgs e) {
			string s = (sender as ToolStripMenuItem).Tag as string;
			richTextBox1.LoadFile(s, RichTextBoxStreamType.PlainText);
			Last.Remove(s);
			Last.Insert(0, s);
			UpdateLast();
		}

		private void ladenToolStripMenuItem_Click(object sender, EventArgs e) {
			if(openFileDialog1.ShowDialog() == DialogResult.OK) {
				richTextBox1.LoadFile(openFileDialog1.FileName, RichTextBoxStreamType.PlainText);
				Last.Remove(openFileDialog1.FileName);
				Last.Insert(0, openFileDialog1.FileName);
				UpdateLast();
			}
		}

		private void speichernToolStripMenuItem_Click(object sender, EventArgs e) {
			if(saveFileDialog1.ShowDialog() == DialogResult.OK) {
				richTextBox1.SaveFile(saveFileDialog1.FileName, RichTextBoxStreamType.PlainText);
				Last.Remove(saveFileDialog1.FileName);
				Last.Insert(0, saveFileDialog1.FileName);
				UpdateLast();
			}
		}

		private void kopierenToolStripMenuItem_Click(object sender, EventArgs e) {
			richTextBox1.Copy();
		}

		private void einfügenToolStripMenuItem_Click(object sender, EventArgs e) {
			richTextBox1.Paste();
		}

		private void ausschneidenToolStripMenuItem_Click(object sender, EventArgs e) {
			richTextBox1.Cut();
		}
	}
}
