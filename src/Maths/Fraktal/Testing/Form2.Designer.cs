namespace UseFullFunctions.Maths.Fraktal.Testing {
	partial class Form2 {
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.button1 = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ladenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.speichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zuletztGeöffnetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.kopierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.einfügenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ausschneidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.übertragenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.panel1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.listBox1);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 374);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(662, 82);
			this.panel1.TabIndex = 0;
			// 
			// listBox1
			// 
			this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(0, 0);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(587, 82);
			this.listBox1.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.Dock = System.Windows.Forms.DockStyle.Right;
			this.button1.Location = new System.Drawing.Point(587, 0);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 82);
			this.button1.TabIndex = 0;
			this.button1.Text = "Übertragen";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 371);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(662, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// richTextBox1
			// 
			this.richTextBox1.ContextMenuStrip = this.contextMenuStrip1;
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Font = new System.Drawing.Font("Consolas", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(662, 371);
			this.richTextBox1.TabIndex = 2;
			this.richTextBox1.Text = "";
			this.richTextBox1.SelectionChanged += new System.EventHandler(this.richTextBox1_SelectionChanged);
			this.richTextBox1.TextChanged += new System.EventHandler(this.richTextBox1_TextChanged);
			this.richTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richTextBox1_KeyDown);
			this.richTextBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.richTextBox1_KeyPress);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ladenToolStripMenuItem,
            this.speichernToolStripMenuItem,
            this.zuletztGeöffnetToolStripMenuItem,
            this.toolStripSeparator1,
            this.kopierenToolStripMenuItem,
            this.einfügenToolStripMenuItem,
            this.ausschneidenToolStripMenuItem,
            this.toolStripSeparator2,
            this.übertragenToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(159, 192);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// ladenToolStripMenuItem
			// 
			this.ladenToolStripMenuItem.Name = "ladenToolStripMenuItem";
			this.ladenToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.ladenToolStripMenuItem.Text = "Laden";
			this.ladenToolStripMenuItem.Click += new System.EventHandler(this.ladenToolStripMenuItem_Click);
			// 
			// speichernToolStripMenuItem
			// 
			this.speichernToolStripMenuItem.Name = "speichernToolStripMenuItem";
			this.speichernToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.speichernToolStripMenuItem.Text = "Speichern";
			this.speichernToolStripMenuItem.Click += new System.EventHandler(this.speichernToolStripMenuItem_Click);
			// 
			// zuletztGeöffnetToolStripMenuItem
			// 
			this.zuletztGeöffnetToolStripMenuItem.Name = "zuletztGeöffnetToolStripMenuItem";
			this.zuletztGeöffnetToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.zuletztGeöffnetToolStripMenuItem.Text = "Zuletzt geöffnet";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(155, 6);
			// 
			// kopierenToolStripMenuItem
			// 
			this.kopierenToolStripMenuItem.Name = "kopierenToolStripMenuItem";
			this.kopierenToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.kopierenToolStripMenuItem.Text = "Kopieren";
			this.kopierenToolStripMenuItem.Click += new System.EventHandler(this.kopierenToolStripMenuItem_Click);
			// 
			// einfügenToolStripMenuItem
			// 
			this.einfügenToolStripMenuItem.Name = "einfügenToolStripMenuItem";
			this.einfügenToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.einfügenToolStripMenuItem.Text = "Einfügen";
			this.einfügenToolStripMenuItem.Click += new System.EventHandler(this.einfügenToolStripMenuItem_Click);
			// 
			// ausschneidenToolStripMenuItem
			// 
			this.ausschneidenToolStripMenuItem.Name = "ausschneidenToolStripMenuItem";
			this.ausschneidenToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.ausschneidenToolStripMenuItem.Text = "Ausschneiden";
			this.ausschneidenToolStripMenuItem.Click += new System.EventHandler(this.ausschneidenToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(155, 6);
			// 
			// übertragenToolStripMenuItem
			// 
			this.übertragenToolStripMenuItem.Name = "übertragenToolStripMenuItem";
			this.übertragenToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
			this.übertragenToolStripMenuItem.Text = "Übertragen";
			this.übertragenToolStripMenuItem.Click += new System.EventHandler(this.button1_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.DefaultExt = "*.fraktal";
			this.openFileDialog1.Filter = "Fraktal-Datein (*.fraktal)|*.fraktal|Textdatein (*.txt)|*.txt|Alle Datein (*.*)|*" +
    ".*";
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "*.fraktal";
			this.saveFileDialog1.Filter = "Fraktal-Datein (*.fraktal)|*.fraktal|Textdatein (*.txt)|*.txt|Alle Datein (*.*)|*" +
    ".*";
			// 
			// Form2
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(662, 456);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Name = "Form2";
			this.Text = "Code Editor";
			this.panel1.ResumeLayout(false);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem ladenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem speichernToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem zuletztGeöffnetToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem kopierenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem einfügenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ausschneidenToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem übertragenToolStripMenuItem;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
	}
}
