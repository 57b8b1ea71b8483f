namespace Jalvonor.Encrypt.Attachment
{
	partial class MainForm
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
			this.labelAdresse = new System.Windows.Forms.Label();
			this.textBoxAdresse = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonAbbrechen = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelAdresse
			// 
			this.labelAdresse.AutoSize = true;
			this.labelAdresse.Location = new System.Drawing.Point(12, 15);
			this.labelAdresse.Name = "labelAdresse";
			this.labelAdresse.Text = "E-POSTBRIEF Adresse des Empfängers:";
			// 
			// textBoxAdresse
			// 
			this.textBoxAdresse.Location = new System.Drawing.Point(12, 40);
			this.textBoxAdresse.Name = "textBoxAdresse";
			this.textBoxAdresse.Size = new System.Drawing.Size(360, 20);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(216, 75);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.Text = "OK";
			// 
			// buttonAbbrechen
			// 
			this.buttonAbbrechen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAbbrechen.Location = new System.Drawing.Point(297, 75);
			this.buttonAbbrechen.Name = "buttonAbbrechen";
			this.buttonAbbrechen.Size = new System.Drawing.Size(75, 23);
			this.buttonAbbrechen.Text = "Abbrechen";
			// 
			// MainForm
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonAbbrechen;
			this.ClientSize = new System.Drawing.Size(384, 110);
			this.Controls.Add(this.labelAdresse);
			this.Controls.Add(this.textBoxAdresse);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonAbbrechen);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "E-POSTBRIEF verschlüsseln";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label labelAdresse;
		private System.Windows.Forms.TextBox textBoxAdresse;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonAbbrechen;
	}
}
