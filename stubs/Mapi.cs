// Stand-in for the mail program reached over Simple MAPI, which can't be had here. Send shows the
// mail in a Yes/No window as the mail program's window would; SendQuiet writes it as one file into
// the folder named by the environment variable MAPI_OUTBOX (else ./outbox). Both return Simple MAPI
// codes: 0 success, 1 user abort, 11 attachment not found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Mapi
{
	public class Mapi
	{
		private readonly List<string> _recipients = new List<string>();
		private readonly List<string> _attachments = new List<string>();

		public void Reset()
		{
			_recipients.Clear();
			_attachments.Clear();
		}

		public void AddRecip(string name, string address, bool cc)
		{
			if (name != null)
				_recipients.Add((cc ? "Cc: " : "To: ") + name + (address == null ? "" : " <" + address + ">"));
		}

		public void Attach(string path)
		{
			_attachments.Add(path);
		}

		public int Send(string subject, string body)
		{
			var answer = MessageBox.Show(Mail(subject, body), "Neue E-Mail: " + subject, MessageBoxButtons.YesNo);
			return answer == DialogResult.Yes ? SendQuiet(subject, body) : 1;
		}

		public int SendQuiet(string subject, string body)
		{
			if (_attachments.Any(a => !File.Exists(a)))
				return 11;
			var outbox = Environment.GetEnvironmentVariable("MAPI_OUTBOX") ?? "outbox";
			Directory.CreateDirectory(outbox);
			File.WriteAllText(Path.Combine(outbox, Guid.NewGuid() + ".txt"), Mail(subject, body));
			return 0;
		}

		private string Mail(string subject, string body)
		{
			var lines = _recipients.Concat(new[] {"Subject: " + subject}).Concat(_attachments.Select(a => "Attachment: " + a));
			return string.Join(Environment.NewLine, lines) + Environment.NewLine + Environment.NewLine + body;
		}
	}
}
