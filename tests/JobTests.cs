/*
 * Each test starts the built program as a user would, answers its windows with User in the order
 * they appear, then checks the log from Finish or Run and the outbox, which holds one file per
 * mail. xUnit builds a new instance per test, so each test gets its own empty Dir.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Xunit;

namespace Jalvonor.Encrypt.Attachment.Tests
{
	// One test a job that the program offers its users, each through the built program as a user
	// starts it.
	public class JobTests : ProgramRun
	{
		[Fact]
		public void HelpWithoutArguments()
		{
			Start();
			User("Hilfe", "");
			// Nothing closes the help window, so Finish(1) kills the program after one second and
			// returns the log.
			Assert.Contains("Aufruf:", Finish(1));
		}

		[Fact]
		public void SendShowsTheMailWindowAndReportsTheHandOver()
		{
			Start("-s=Betreff", "alice@epost.de", Write("a.txt"), Write("b.txt"));
			// Return takes the default Yes and then confirms the hand-over message; a.txt is sent
			// as a.p7m in the same folder.
			User("Neue E-Mail", "key Return");
			User("Versand angesto", "key Return");
			Finish();
			var mail = Assert.Single(Outbox());
			Assert.Contains("Attachment: " + Path.Combine(Dir, "a.p7m"), mail);
			Assert.Contains("Attachment: " + Path.Combine(Dir, "b.p7m"), mail);
		}

		[Fact]
		public void DirectSendWithoutTheMailWindow()
		{
			// -d leaves out the mail window, so only the hand-over message is answered.
			Start("-d", "alice@epost.de", Write("a.txt"));
			User("Versand angesto", "key Return");
			Finish();
			Assert.Contains("To: alice@epost.de", Assert.Single(Outbox()));
		}

		[Fact]
		public void AddressDialogGetsTheStandardDomain()
		{
			Start("-q", "-d", Write("a.txt"));
			User("E-POSTBRIEF verschl", "type --args 1 alice key Return");
			Finish();
			Assert.Contains("To: alice@epost.de", Assert.Single(Outbox()));
		}

		// Batch mode: no dialog, the .p7m decrypts with alice's key to the MIME message.
		[Fact]
		public void BatchEncryptsForTheRecipientAndHandsTheMailOver()
		{
			var file = Write("brief.txt", "Sehr geehrte Damen und Herren");

			// No window is answered; the two characters backslash and n in the body argument must
			// reach the mail as a line break.
			var log = Run("-a", "-s=Rechnung", "-b=Zeile1\\nZeile2", "alice@epost.de", file);

			var p7m = Path.Combine(Dir, "brief.p7m");
			// The file is CMS enveloped data under AES-256-CBC whose single recipient is opened by
			// alice's key, yielding MIME text that names the original file and holds its bytes in
			// Base64.
			var enveloped = new CmsEnvelopedData(File.ReadAllBytes(p7m));
			Assert.Equal(CmsEnvelopedGenerator.Aes256Cbc, enveloped.EncryptionAlgOid);
			var key = PrivateKeyFactory.CreateKey(File.ReadAllBytes(Path.Combine(Root, "stubs/pki/alice.key")));
			var mime = Encoding.ASCII.GetString(enveloped.GetRecipientInfos().GetRecipients().Single().GetContent(key));
			Assert.Contains("multipart/mixed", mime);
			Assert.Contains("filename=brief.txt", mime);
			Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("Sehr geehrte Damen und Herren")), mime);
			var mail = Assert.Single(Outbox());
			Assert.Contains("To: alice@epost.de", mail);
			Assert.Contains("Subject: Rechnung", mail);
			Assert.Contains("Attachment: " + p7m, mail);
			Assert.Contains("Zeile1\nZeile2", mail);
			Assert.Contains("an das E-Mail Programm übergeben", log);
		}

		[Fact]
		public void ForceAndQuietOverwriteWithoutAsking()
		{
			var p7m = Write("a.p7m", "alt");
			// -fq joins -f and -q: the old a.p7m is replaced without a question.
			Run("-fq", "-d", "alice@epost.de", Write("a.txt"));
			Assert.NotEqual("alt", File.ReadAllText(p7m));
			Assert.Single(Outbox());
		}

		[Fact]
		public void InputChecksRejectFilesAndSendTheRest()
		{
			// 36 x's plus .txt make a 40-character name, which passes; 37 make 41 and fail, so
			// only the name is measured, not the path.
			var forty = Write(new string('x', 36) + ".txt");
			// The address may stand between files; each bad file is reported and skipped while the
			// rest goes out.
			var log = Run("-q", "-d", Write("a.b.txt"), Write(new string('x', 37) + ".txt"), Path.Combine(Dir, "fehlt.txt"), "alice@epost.de", forty);
			Assert.Contains("enthält mehr als einen Punkt", log);
			Assert.Contains("ist länger als 40 Zeichen", log);
			Assert.Contains("fehlt.txt\nexistiert nicht", log);
			var mail = Assert.Single(Outbox());
			Assert.Single(mail.Split('\n'), l => l.StartsWith("Attachment: "));
			Assert.Contains(Path.ChangeExtension(forty, ".p7m"), mail);

			Assert.Contains("Es wurden keine Dateien zum Versand übergeben", Run("-q", "alice@epost.de", Path.Combine(Dir, "fehlt.txt")));
		}

		[Fact]
		public void UntrustedRootGoesOnAfterYesOnlyWhenConfigured()
		{
			Start("-a", "dave@test.epost.de", Write("a.txt"));
			// A test-domain address with an untrusted root gets a question whose Yes lets the mail
			// go out.
			User("Kein vertrauensw", "key Return");
			Finish();
			Assert.Contains("To: dave@test.epost.de", Assert.Single(Outbox()));

			// frank's certificate is self-signed: its root is none of the configured ones.
			var log = Run("-a", "frank@epost.de", Write("b.txt"));
			// Outside the test domains the same case aborts without a question, leaving only
			// dave's mail.
			Assert.Contains("UntrustedRoot", log);
			Assert.Contains("wird abgebrochen", log);
			Assert.Single(Outbox());
		}

		[Fact]
		public void ExistingP7mYesOverwritesNoKeepsCancelAborts()
		{
			var p7m = Write("a.p7m", "alt");
			var file = Write("a.txt");
			Start("-q", "-d", "alice@epost.de", file);
			User("Datei bereits vorhanden", "key Return");
			Finish();
			Assert.NotEqual("alt", File.ReadAllText(p7m));

			File.WriteAllText(p7m, "alt");
			Start("-q", "-d", "alice@epost.de", file);
			// Tab Return answers No: the old file is kept but still attached, so both mails name
			// it.
			User("Datei bereits vorhanden", "key Tab Return");
			Finish();
			Assert.Equal("alt", File.ReadAllText(p7m));
			Assert.Equal(2, Outbox().Count(m => m.Contains("Attachment: " + p7m)));

			Start("-q", "-d", "alice@epost.de", file);
			// Escape cancels: the run reports a failure and writes no third mail.
			User("Datei bereits vorhanden", "key Escape");
			Assert.Contains("Fehler beim Verarbeiten der Datei", Finish());
			Assert.Equal(2, Outbox().Length);
		}

		[Fact]
		public void MapiTestAttachesTheOriginalFiles()
		{
			var file = Write("a.txt");
			// -mt needs no address and attaches the original file; a window titled Mapi shows the
			// return code, 0 for success.
			Start("-mt", file);
			User("Neue E-Mail", "key Return");
			User("Mapi", "key Return");
			Assert.Contains("Mapi retval: 0", Finish());
			Assert.Contains("Attachment: " + file, Assert.Single(Outbox()));
		}

		[Fact]
		public void SettingsAppendEndingWriteMimeAndShowSql()
		{
			// A private copy of the build, so editing its config affects no other test.
			var folder = Directory.CreateDirectory(Path.Combine(Dir, "programm")).FullName;
			foreach (var built in Directory.GetFiles(Path.GetDirectoryName(Program)))
				File.Copy(built, Path.Combine(folder, Path.GetFileName(built)));
			Program = Path.Combine(folder, "Verschluesselung.exe");
			const string section = "Jalvonor.Encrypt.Attachment.Properties.Settings";
			// Registers the settings section and sets AppendCryptoEnding, mimedebug and sqldebug
			// to True.
			var settings = string.Concat(new[] {"AppendCryptoEnding", "mimedebug", "sqldebug"}.Select(n => "<setting name=\"" + n + "\" serializeAs=\"String\"><value>True</value></setting>"));
			var config = Program + ".config";
			File.WriteAllText(config, File.ReadAllText(config)
				.Replace("</configSections>", "<sectionGroup name=\"applicationSettings\"><section name=\"" + section + "\" type=\"System.Configuration.ClientSettingsSection, System\" /></sectionGroup></configSections>")
				.Replace("</configuration>", "<applicationSettings><" + section + ">" + settings + "</" + section + "></applicationSettings></configuration>"));

			var file = Write("a.txt");
			Run("-a", "alice@epost.de", file);
			// AppendCryptoEnding keeps the old extension, and mimedebug writes the MIME text to
			// a.txt.mime.
			Assert.True(File.Exists(file + ".p7m"));
			Assert.Contains("filename=a.txt", File.ReadAllText(file + ".mime"));

			// With sqldebug, an address without a certificate logs the select text as an error
			// with a stack trace.
			var log = Run("-a", "nobody@epost.de", file);
			Assert.Contains("ERROR SELECT zertifikat FROM zertifikate WHERE adresse = ?", log);
			Assert.Contains("at Jalvonor.Encrypt.Attachment.Crypto.GetCertificateFromEpostBriefAdresseBc", log);
		}
	}
}
