/*
 * Dialog asking for one address; EPostBriefAdresse returns the typed text unchanged.
 */
using System.Windows.Forms;

namespace Jalvonor.Encrypt.Attachment
{
	public partial class MainForm : Form
	{
		public MainForm()
		{
			InitializeComponent();
		}

		public string EPostBriefAdresse
		{
			get { return textBoxAdresse.Text; }
		}
	}
}
