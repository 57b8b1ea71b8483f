/*
 * Borderless, centered window without a taskbar entry that shows a fixed progress text.
 */
using System.Windows.Forms;

namespace Jalvonor.Encrypt.Attachment
{
	public partial class Splash : Form
	{
		public Splash()
		{
			InitializeComponent();
		}
	}
}
