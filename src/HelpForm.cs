/*
 * Shows a read-only monospace text box filling a window titled Hilfe.
 */
using System.Windows.Forms;

namespace Jalvonor.Encrypt.Attachment
{
	public partial class HelpForm : Form
	{
		public HelpForm()
		{
			InitializeComponent();
		}
	}
}
