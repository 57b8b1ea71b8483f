using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Xunit;

namespace Jalvonor.Encrypt.Attachment.Tests
{
	public class JobTests : ProgramRun
	{
		[Fact]
		public void BatchEncryptsForTheRecipientAndHandsTheMailOver()
		{
			var file = Write("brief.txt", "Sehr geehrte Damen und Herren");

			var log = Run("-a", "-s=Rechnung", "-b=Zeile1\\nZeile2", "alice@epost.de", file);

			var p7m = Path.Combine(Dir, "brief.p7m");
			var enveloped = new CmsEnvelopedData(File.ReadAllBytes(p7m));
			Assert.Equal(CmsEnvelopedGenerator.Aes256Cbc, enveloped.EncryptionAlgOid);
			var key = PrivateKeyFactory.CreateKey(File.ReadAllBytes(Path.Combine(Root, "stubs/pki/alice.key")));
			var mime = Encoding.ASCII.GetString(enveloped.GetRecipientInfos().GetRecipients().Single().GetContent(key));
			Assert.Contains("multipart/mixed", mime);
			Assert.Contains("filename=brief.txt", mime);
			Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("Sehr geehrte Damen und Herren")), mime);
			var mail = Outbox();
			Assert.Contains("To: alice@epost.de", mail);
			Assert.Contains("Subject: Rechnung", mail);
			Assert.Contains("Attachment: " + p7m, mail);
			Assert.Contains("Zeile1\nZeile2", mail);
			Assert.Contains("an das E-Mail Programm übergeben", log);
		}
	}
}
