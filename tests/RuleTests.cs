/*
 * Each test checks, through the built program, how input that is turned down or cancelled ends.
 */
using Xunit;

namespace Jalvonor.Encrypt.Attachment.Tests
{
	// The rules and error paths that the jobs rest on, related cases grouped.
	public class RuleTests : ProgramRun
	{
		[Fact]
		public void HelpForP7mFirstAndNoneWhenQuiet()
		{
			// A .p7m as first argument opens the help window; with -q, -h shows no usage text.
			Start("brief.p7m", "alice@epost.de");
			User("Hilfe", "");
			Assert.Contains("Aufruf:", Finish(1));

			Assert.DoesNotContain("Aufruf:", Run("-q", "-h", "alice@epost.de"));
		}

		[Fact]
		public void MailWindowNoIsReportedAsUserAbort()
		{
			Start("-q", "alice@epost.de", Write("a.txt"));
			// -q keeps the mail window; Tab Return answers No, which counts as a user abort and
			// writes nothing.
			User("Neue E-Mail", "key Tab Return");
			Assert.Contains("wurde vom Benutzer abgebrochen", Finish());
			Assert.Empty(Outbox());
		}

		[Fact]
		public void AddressDialogReportsAndAsksAgainUntilCancel()
		{
			Start("-q", Write("a.txt"));
			// Every rejected entry reopens the dialog: two addresses joined by a semicolon are
			// invalid, nobody is completed but has no certificate, and Escape ends the run.
			User("E-POSTBRIEF verschl", "type --args 1 a@epost.de;b@epost.de key Return");
			User("E-POSTBRIEF verschl", "type --args 1 nobody key Return");
			User("E-POSTBRIEF verschl", "key Escape");
			var log = Finish();
			Assert.Contains("a@epost.de;b@epost.de\nist keine gültige E-POSTBRIEF Adresse", log);
			Assert.Contains("'nobody@epost.de'\nkonnte kein gültiges Zertifikat gefunden werden", log);
			Assert.Empty(Outbox());
		}

		[Fact]
		public void BatchEndsWithoutAddressOutsideTheDomainsOrWithoutCertificate()
		{
			var file = Write("a.txt");
			// In batch mode a missing address, a domain outside the configured ones and a missing
			// certificate each end the run.
			Assert.Contains("Sie haben keine E-POSTBRIEF Adresse eingegeben", Run("-a", file));
			Assert.Contains("x@gmail.com\nist keine gültige E-POSTBRIEF Adresse", Run("-a", "x@gmail.com", file));
			Assert.Contains("'nobody@epost.de'\nkonnte kein gültiges Zertifikat gefunden werden", Run("-a", "nobody@epost.de", file));
			Assert.Empty(Outbox());
		}

		[Fact]
		public void ChainErrorsAskOrAbort()
		{
			var file = Write("a.txt");
			// A missing root, and a time-invalid certificate in the test domain, each ask first
			// and abort on No; erin's time-invalid certificate in the normal domain aborts without
			// a question.
			Start("-a", "bob@epost.de", file);
			User("Kein Root-Zertifikat", "key Tab Return");
			Assert.Contains("wird abgebrochen", Finish());

			Start("-a", "carol@test.epost.de", file);
			User("Zertifikatsfehler", "key Tab Return");
			var log = Finish();
			Assert.Contains("NotTimeValid", log);
			Assert.Contains("wird abgebrochen", log);

			log = Run("-a", "erin@epost.de", file);
			Assert.Contains("NotTimeValid", log);
			Assert.DoesNotContain("Zertifikatsfehler", log);
			Assert.Contains("wird abgebrochen", log);
			Assert.Empty(Outbox());
		}
	}
}
