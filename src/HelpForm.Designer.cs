namespace Jalvonor.Encrypt.Attachment
{
	partial class HelpForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9F);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.WordWrap = false;
			// 
			// HelpForm
			// 
			this.ClientSize = new System.Drawing.Size(960, 400);
			this.Controls.Add(this.richTextBox1);
			this.Name = "HelpForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Hilfe";
			this.ResumeLayout(false);
		}

		public System.Windows.Forms.RichTextBox richTextBox1;
	}
}
