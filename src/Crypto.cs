/*
 * Encrypts files named on the command line for a single recipient address and hands the encrypted
 * copies to the mail client through MAPI. One shared instance holds everything: ParseArguments
 * must run first to fill the flags, subject, body, address and file list, and Perform then uses
 * them. Perform looks up the recipient's certificate in an ODBC database, opening an address
 * dialog while none is found, and checks its chain against three configured certificates. It then
 * wraps each file in a MIME message, encrypts it as CMS enveloped data with AES-256-CBC, writes it
 * beside the original and attaches the results. User messages go through InformUser, and a splash
 * form runs on a pool thread during encryption.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Mapi;
using MIME;
using Jalvonor.Encrypt.Attachment.Properties;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Jalvonor.Encrypt.Attachment
{
	/// <summary>
	/// ParseArguments resets only the file list, so flags set by one call stay set for any later
	/// call on the same instance.
	/// </summary>
	public class Crypto
	{
		#region Attributes

		/// <summary>
		/// Created on first access through Instance.
		/// </summary>
		private static Crypto _instance;
		/// <summary>
		/// DER bytes of the three configured certificates. They serve as the extra chain store and
		/// as the only roots the user may accept when the chain ends in an untrusted root.
		/// </summary>
		private readonly List<byte[]> _additionalCertificates;
		private string _body = "";
		/// <summary>
		/// Suppresses InformUser dialogs and the splash. It does not suppress AskYesNoQuestion or
		/// the overwrite prompt, which depends on _force.
		/// </summary>
		private bool _quiet;
		private bool _force;
		/// <summary>
		/// Also makes Perform stop instead of opening the address dialog when no certificate is
		/// found.
		/// </summary>
		private bool _absolutBatchMode;
		/// <summary>
		/// Makes Perform send the unencrypted files through MAPI and report the raw return code.
		/// </summary>
		private bool _mapiTest;
		/// <summary>
		/// Files that passed the existence and name checks, in command-line order, stored exactly
		/// as typed.
		/// </summary>
		private List<string> _fileNamesListToEncrypt;
		/// <summary>
		/// Null until an address is given. CheckEPostbriefAddressAndGetCertificate sets it back to
		/// null when it holds several addresses.
		/// </summary>
		private string _epostAddress;
		/// <summary>
		/// Loop condition for the splash thread; HideSplashScreen clears it.
		/// </summary>
		private bool _showSplash;
		/// <summary>
		/// Signalled whenever no splash is open. It starts signalled, so HideSplashScreen returns
		/// at once when no splash was ever shown, for example in quiet mode or after an early
		/// error.
		/// </summary>
		private readonly ManualResetEvent _splashClosed = new ManualResetEvent(true);
		private bool _directSend;
		private string _subject = "";

		#endregion

		private Crypto()
		{
			// A malformed Base64 setting makes Convert.FromBase64String throw a FormatException,
			// so the first access to Instance fails.
			_additionalCertificates = new List<byte[]>
				{
					Convert.FromBase64String(Settings.Default.RootCert),
					Convert.FromBase64String(Settings.Default.Cacert),
					Convert.FromBase64String(Settings.Default.RootCertTest)
				};
		}

		public static Crypto Instance
		{
			get { return _instance ?? (_instance = new Crypto()); }
		}

		#region parsing commandline arguments

		/// <summary>
		/// Returns false only when help is requested or shown; it returns true even if no file was
		/// accepted, and Perform then reports the empty list. Each argument is tried in a fixed
		/// order: mail address, switches, help, file path. Anything matching the mail pattern is
		/// therefore never taken as a file, and a later valid address replaces an earlier one.
		/// </summary>
		public bool ParseArguments(string[] args)
		{
			_fileNamesListToEncrypt = new List<string>();

			// A first argument ending in the crypto ending is an already encrypted file, and it
			// leads to help instead of processing.
			if (args.Length == 0 || args[0].ToLower().EndsWith(Settings.Default.CryptoEnding))
			{
				ShowHelp();
				return false;
			}

			foreach (string s in args)
			{
				// An address outside the allowed domains is reported but not stored, so
				// _epostAddress keeps its earlier value or stays null.
				if (IsValidMailAddress(s))
				{
					if (HasValidEPostbriefDomain(s))
					{
						_epostAddress = s;
						Program.Log.Debug("E-POSTBRIEF Adresse: " + _epostAddress);
					}
					else
					{
						InformUser(s + "\nist keine gültige E-POSTBRIEF Adresse!", "Ungültige E-POSTBRIEF Adresse",
							MessageBoxIcon.Error);
					}
				}
				else if (s.ToLower().StartsWith("-s=") || s.ToLower().StartsWith("/s=") || s.ToLower().StartsWith("s="))
				{
					// Everything after the first '=' is kept, so "-s=a=b" gives the subject "a=b".
					_subject = s.Substring(s.IndexOf("=", StringComparison.Ordinal) + 1);
					Program.Log.Debug("Subject: " + _subject);
				}
				else if (s.ToLower().StartsWith("-b=") || s.ToLower().StartsWith("/b=") || s.ToLower().StartsWith("b="))
				{
					_body = s.Substring(s.IndexOf("=", StringComparison.Ordinal) + 1);
					// Turns the two typed characters backslash and n into a newline:
					// "Zeile1\nZeile2" becomes two lines.
					_body = _body.Replace("\\n", "\n");
					Program.Log.Debug("Body: " + _body);
				}
				else if (s.ToLower().Equals("-d") || s.ToLower().Equals("/d") || s.ToLower().Equals("d"))
				{
					_directSend = true;
					Program.Log.Debug("Direct Send: true");
				}
				else if (s.ToLower().Equals("-a") || s.ToLower().Equals("/a") || s.ToLower().Equals("a"))
				{
					// Batch mode switches on quiet, force and direct send at once, whatever order
					// the switches come in.
					_absolutBatchMode = true;
					_quiet = true;
					_force = true;
					_directSend = true;
					Program.Log.Debug("Absolute BatchMode: true");
					Program.Log.Debug("Absolute BatchMode includes quiet, force, direct send.");
				}
				else if (s.ToLower().Equals("-q") || s.ToLower().Equals("/q") || s.ToLower().Equals("q"))
				{
					_quiet = true;
					Program.Log.Debug("Quiet: true");
				}
				else if (s.ToLower().Equals("-f") || s.ToLower().Equals("/f") || s.ToLower().Equals("f"))
				{
					_force = true;
					Program.Log.Debug("Force: true");
				}
				else if (s.ToLower().Equals("-fq") || s.ToLower().Equals("-qf") || s.ToLower().Equals("fq") ||
				         s.ToLower().Equals("qf"))
				{
					_force = true;
					_quiet = true;
					Program.Log.Debug("Quiet and Force: true");
				}
				else if (s.ToLower().Equals("-mt") || s.ToLower().Equals("/mt") || s.ToLower().Equals("mt") ||
				         s.ToLower().Equals("mt"))
				{
					_mapiTest = true;
					Program.Log.Debug("Mapi Test: true");
				}
				else
				{
					// "?" is compared without lower-casing. A help switch ends parsing at once, so
					// later arguments are ignored. If an earlier argument set quiet, no help is
					// shown, but false is still returned.
					if (s.Equals("?") || s.ToLower().Equals("-h") || s.ToLower().Equals("/h") || s.ToLower().Equals("-help") ||
					    s.ToLower().Equals("/help") || s.ToLower().Equals("--help"))
					{
						if (!_quiet)
							ShowHelp();
						return false;
					}

					try
					{
						var fi = new FileInfo(s);
						if (fi.Exists)
						{
							// Counts the dots in the file name itself. "a.b.pdf" splits into three
							// pieces, giving two dots, and is rejected when Check2Points is set.
							int numPoints = fi.Name.Split('.').Length - 1;

							if (Settings.Default.Check2Points && numPoints > 1)
							{
								InformUser("Der Name der Datei\n" + fi.FullName + "\nenthält mehr als einen Punkt.\n" +
								           "Es ist nur ein Punkt erlaubt.\nDie Datei wird nicht verschlüsselt und versendet.",
									"Dateiname enthält mehr als einen Punkt!", MessageBoxIcon.Error);
								continue;
							}

							// Only the name is measured, not the directory part of the path.
							if (Settings.Default.Check40Chars && fi.Name.Length > 40)
							{
								InformUser("Der Name der Datei\n" + fi.FullName + "\nist länger als 40 Zeichen.\n" +
								           "Es sind maximal 40 Zeichen erlaubt.\nDie Datei wird nicht verschlüsselt und versendet.",
									"Dateiname länger als 40 Zeichen!", MessageBoxIcon.Error);
								continue;
							}

							// The argument is stored as typed, so a relative path is resolved
							// again against the current directory when the file is encrypted.
							_fileNamesListToEncrypt.Add(s);
						}
						else
						{
							InformUser("Die Datei\n" + fi.FullName + "\nexistiert nicht.", "Datei existiert nicht!", MessageBoxIcon.Error);
						}
					}
					catch (Exception ex)
					{
						// Invalid characters or an over-long path make FileInfo throw. Such an
						// argument is reported and skipped, and parsing goes on.
						InformUser("Mit der Datei\n" + s + "\ngibt es Probleme:\n" + ex.Message, "Dateiprobleme!",
							MessageBoxIcon.Error);
					}
				}
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Every catch hides the splash before its message, because HideSplashScreen waits for the
		/// splash thread to close its form before another window opens.
		/// </summary>
		public void Perform()
		{
			try
			{
				// This check comes before the MAPI test, so the test also needs at least one
				// accepted file.
				if ((_fileNamesListToEncrypt == null) || (_fileNamesListToEncrypt.Count == 0))
				{
					InformUser("Es wurden keine Dateien zum Versand übergeben.\nEs findet kein Versand statt!",
						"Keine Dateien zum Versenden", MessageBoxIcon.Error);
					return;
				}

				if (_mapiTest)
				{
					Program.Log.Debug("Es wird der Mapi-Test ausgeführt.");
					MapiCallTest();
					return;
				}

				// A null address yields no message here unless batch mode is on, so an interactive
				// run goes straight to the address dialog.
				var x509Certificate = CheckEPostbriefAddressAndGetCertificate(_epostAddress);

				if (_absolutBatchMode && (x509Certificate == null))
				{
					InformUser(
						"Für die von Ihnen (wenn überhaupt) angegebene E-POSTBRIEF Adresse konnte kein gültiges Zertifikat gefunden werden!\nDie Verarbeitung für diese Adresse wird abgebrochen!",
						"Ungültige E-POSTBRIEF Adresse", MessageBoxIcon.Error);
					return;
				}

				// Repeats until a certificate is found or the dialog is cancelled. Any other
				// dialog result just shows the form again.
				while (x509Certificate == null)
				{
					var mainForm = new MainForm();

					switch (mainForm.ShowDialog())
					{
						case DialogResult.OK:
							_epostAddress = mainForm.EPostBriefAdresse;
							// IndexOf returns -1 when there is no '@' and 0 when the input starts
							// with it, so both get the standard domain appended. For example,
							// "max" becomes "max" followed by StandardEPOSTDomain. Empty input is
							// left as it is and fails the domain check.
							if ((_epostAddress.Length > 0) && (_epostAddress.IndexOf('@') < 1))
							{
								_epostAddress += Settings.Default.StandardEPOSTDomain;
							}

							x509Certificate = CheckEPostbriefAddressAndGetCertificate(_epostAddress);
							break;
						case DialogResult.Cancel:
							return;
					}
				}

				// Only addresses in the test domains, and only when the setting allows it, may
				// override arbitrary chain errors.
				var allowOverrideForTestDomains = HasValidEPostbriefTestDomain(_epostAddress) &&
				                                  Settings.Default.AllowManualOverrideForSignatureCheckingForTestDomains;

				if (!ValidateCertificateSignature(x509Certificate, allowOverrideForTestDomains))
				{
					InformUser("Der Versand zur E-POSTBRIEF Adresse\n'" + _epostAddress + "'\nwird abgebrochen!", "Versand abgebrochen",
						MessageBoxIcon.Error);
					return;
				}

				ShowSplashScreen();

				// All files are encrypted before anything is attached. Cancelling an overwrite
				// prompt throws an IOException, caught below, so nothing is sent.
				var paths = EncryptMessageBc(_fileNamesListToEncrypt, x509Certificate);

				var mapi = new Mapi.Mapi();
				mapi.Reset();
				mapi.AddRecip(_epostAddress, null, false);

				foreach (var file in paths)
				{
					Program.Log.Info("Die Datei " + file + " wird als Attachment angehängt.");
					mapi.Attach(file);
				}

				if (!string.IsNullOrEmpty(_subject))
				{
					Program.Log.Info("Es wurde folgendes Betreff übergeben: " + _subject);
				}

				if (!string.IsNullOrEmpty(_body))
				{
					Program.Log.Info("Es wurde folgender Text übergeben: " + _body);
				}

				// The splash is closed before the mail program opens its window.
				HideSplashScreen();
				// MAPI return code; 0 means the message was handed over.
				int retval;
				if (_directSend)
				{
					Program.Log.Debug("Es wird direkt ohne Anzeige des E-Mail-Client-Fensters versendet.");
					retval = mapi.SendQuiet(_subject, _body);
				}
				else
				{
					Program.Log.Debug("Es wird das E-Mail-Client-Fenster agenzeigt.");
					retval = mapi.Send(_subject, _body);
				}

				// Indexed by return code: entry 0 is success, entries 1 to 26 name specific
				// failures, and entry 27 is the generic fallback.
				var messages = new[]
					{
						"Der E-POSTBRIEF wurde zum Versand an die Adresse '{0}' an das E-Mail Programm übergeben!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde vom Benutzer abgebrochen!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde mit einem Fehler abgebrochen!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde aufgrund eines Login Fehlers abgebrochen!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Der Speicherplatz ist voll!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Es ist nicht genügend Arbeitsspeicher vorhanden!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Blk zu klein!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Blk zu klein! Seltsamer Fehler!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Zu viele offen Sitzungen!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Zu viele Dateien!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Zu viele Empfänger!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Mindestens ein Anhang wurde nicht gefunden!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Mindestens ein Anhang konnte nicht geöffnet werden!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Mindestens ein Anhang konnte nicht geschrieben werden!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Unbekannter Empfänger!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Fehlerhafter Empfängertyp",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Keine Nachricht vorhanden!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Ungültige Nachricht!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Text der E-Mail zu lang!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Ungültuge Sitzung!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Typ nicht unterstützt!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Mehrdeutiger Empfänger!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Nachricht wird bereits benutzt!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Netzwerkfehler!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Ungültige Felder!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Ungültige Empfänger",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Merkmal nicht unterstützt!",
						"Der Versand an die E-POSTBRIEF Adresse '{0}' wurde abgebrochen! Unbekannte Fehler"
					};

				// For example, a return code of 3 shows entry 3, while 30 shows entry 27.
				if (retval == 0)
				{
					InformUser(string.Format(messages[retval], _epostAddress), "Versand angestoßen", MessageBoxIcon.None);
				}
				else if (retval < 27)
				{
					InformUser(string.Format(messages[retval], _epostAddress), "Abbruch beim Versenden", MessageBoxIcon.Warning);
				}
				else
				{
					InformUser(string.Format(messages[27], _epostAddress), "Abbruch beim Versenden", MessageBoxIcon.Warning);
				}
			}
			catch (FileNotFoundException ex)
			{
				// FileNotFoundException and PathTooLongException derive from IOException, so their
				// catches must come before it or they would never be reached.
				HideSplashScreen();
				InformUser("Die angegebene Datei\n" + ex.FileName + "\nkonnte nicht gefunden werden!", "Datei nicht vorhanden",
					MessageBoxIcon.Error);
			}
			catch (PathTooLongException ex)
			{
				HideSplashScreen();
				InformUser("Der Pfad der angegebene Datei ist zu lang!\n" + ex.Message, "Pfad zu lang.", MessageBoxIcon.Error);
			}
			catch (IOException ex)
			{
				// This also catches the IOException thrown when the overwrite prompt is cancelled;
				// its message is the name of the encrypted file.
				HideSplashScreen();
				InformUser("Es ist ein Fehler beim Verarbeiten der Datei aufgetreten:\n" + ex.Message + "\nDer Vorgang wurde abgebrochen.",
					"Dateiverarbeitungsfehler", MessageBoxIcon.Error);
			}
			catch (Exception ex)
			{
				HideSplashScreen();
				InformUser(ex.Message + " Zur angegebenen Adresse\n" + "'" + _epostAddress + "'\nkonnte keine Verschlüsselung stattfinden!",
					"Keine Verschlüsselung möglich", MessageBoxIcon.Error);

				try
				{
					// The indexer throws SettingsPropertyNotFoundException when the setting does
					// not exist, so an absent setting counts as switched off.
					if ((bool)Settings.Default["sqldebug"])
					{
						InformUser(ex.StackTrace, "SQL Debug: " + ex.Message, MessageBoxIcon.Error);
					}
				}
				catch (SettingsPropertyNotFoundException)
				{
					// continue
				}
			}
		}

		private static bool HasValidDomain(string toBeChecked, string domains)
		{
			if (toBeChecked == null)
				return false;
			toBeChecked = toBeChecked.ToLower();

			var validDomains = domains.Split(';');
			return validDomains.Aggregate(false, (current, t) => current || toBeChecked.EndsWith(t));
		}

		private static bool HasValidEPostbriefProdDomain(string toBeChecked)
		{
			return HasValidDomain(toBeChecked, Settings.Default.EPOSTDomains);
		}

		private static bool HasValidEPostbriefTestDomain(string toBeChecked)
		{
			return HasValidDomain(toBeChecked, Settings.Default.EPOSTTestDomains);
		}

		private static bool HasValidEPostbriefDomain(string toBeChecked)
		{
			return HasValidEPostbriefProdDomain(toBeChecked) || HasValidEPostbriefTestDomain(toBeChecked);
		}

		/// <summary>
		/// The pattern is compiled from the settings on every call. An invalid pattern is reported
		/// and the address is treated as invalid. The input is lower-cased before matching.
		/// </summary>
		private bool IsValidMailAddress(string toBeChecked)
		{
			if (toBeChecked == null)
				return false;
			toBeChecked = toBeChecked.ToLower();

			Regex rex;
			try
			{
				rex = new Regex(Settings.Default.mailRegexp);
			}
			catch (Exception)
			{
				InformUser("Konfiguration der Adressprüfung fehlerhaft!\nBitte kontaktieren Sie Ihren Administrator",
					"Konfiguration fehlerhaft", MessageBoxIcon.Error);
				return false;
			}
			return rex.IsMatch(toBeChecked);
		}

		/// <summary>
		/// ToList makes every file be encrypted now and in order, not later while the attach loop
		/// enumerates. This way all overwrite prompts and writes finish before MAPI starts.
		/// </summary>
		private IEnumerable<string> EncryptMessageBc(ICollection<string> paths, X509Certificate certificate)
		{
			Program.Log.Debug("Anzahl der zu verschlüsselnden Dateien: " + paths.Count);

			return paths.Select(path => EncryptMessageBc(path, certificate)).ToList();
		}

		/// <summary>
		/// Builds a MIME message with one attachment part, serialises it to text and encrypts that
		/// text for the certificate. The result is written under the derived name, and that name is
		/// returned. If the user answers No, the existing file is kept, and its name is still
		/// returned and attached.
		/// </summary>
		private string EncryptMessageBc(string fullFileName, X509Certificate certificate)
		{
			Program.Log.Debug("Eingabedatei: " + fullFileName);
			Program.Log.Debug("Seriennummer des Zertifikats: " + certificate.SerialNumber);

			var fi = new FileInfo(fullFileName);

			// Content-Type: multipart/mixed;boundary="----=_Part_0_<Zeitstempel>"
			var mimeMessage = new MimeMessage();
			// Timestamp with 17 digits, down to milliseconds. It serves as both the Message-ID and
			// the boundary suffix.
			var date = DateTime.Now.ToString("yyyyMMddHHmmssfff");
			mimeMessage.SetParameter("Message-ID", "Message-ID", date);
			mimeMessage.Setversion();
			mimeMessage.SetContentType("multipart/mixed");
			mimeMessage.SetBoundary("----=_Part_0_" + date);

			var part = mimeMessage.CreatePart();
			part.ReadFromFile(fi.FullName);
			part.SetDisposition("attachment;filename=" + fi.Name, null);

			StringBuilder sb = new StringBuilder();
			mimeMessage.StoreBody(sb);

			try
			{
				// prüfe ob MIME-Debugging aktiviert ist
				if ((bool)Settings.Default["mimedebug"])
				{
					// Debug copy of the unencrypted MIME text, written beside the input with
					// MimeEnding appended.
					File.WriteAllText(fi.FullName + Settings.Default.MimeEnding, sb.ToString());
				}
			}
			catch (SettingsPropertyNotFoundException)
			{
				// continue
			}

			//der Inhalt der Nachricht der zu verschlüsseln ist. (MIME-Datei in Bytes umgewandelt)
			var content = new ASCIIEncoding().GetBytes(sb.ToString());

			// Bouncy Castle creates a content key for AES-256-CBC and wraps it with the
			// recipient's public key. GetEncoded returns the DER CMS structure that becomes the
			// file's content.
			var gen = new CmsEnvelopedDataGenerator();
			gen.AddKeyTransRecipient(certificate);
			var ed = gen.Generate(new CmsProcessableByteArray(content), CmsEnvelopedDataGenerator.Aes256Cbc);
			var encryptedContent = ed.GetEncoded();

			var cryptoFileName = CreateCryptoFileName(fi.FullName);
			//Wenn die Datei bereits vorhanden ist, soll dies der Benutzer entsprechend mitgeteilt werden, sofern nicht force gesetzt ist.
			if (File.Exists(cryptoFileName) && !_force)
			{
				// Yes overwrites, No keeps the old file, and Cancel throws to abort the whole run.
				// The splash is hidden so the prompt is not drawn while the splash thread is still
				// running.
				var message = "Die verschlüsselte Datei " + cryptoFileName + " existiert bereits. Soll sie überschrieben werden?";
				Program.Log.Info(message);
				HideSplashScreen();
				var result = MessageBox.Show(message, "Datei bereits vorhanden", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				switch (result)
				{
					case DialogResult.Yes:
						Program.Log.Info("Ja");
						File.WriteAllBytes(cryptoFileName, encryptedContent);
						Program.Log.Debug("Ausgabedatei: " + cryptoFileName);
						break;
					case DialogResult.No:
						Program.Log.Info("Nein");
						break;
					case DialogResult.Cancel:
						Program.Log.Info("Abbruch");
						throw new IOException(cryptoFileName);
				}
				// Not reached on Cancel. Perform's catch then calls HideSplashScreen, which
				// returns at once because the event is already set.
				ShowSplashScreen();
			}
			else
			{
				//Datei schreiben
				File.WriteAllBytes(cryptoFileName, encryptedContent);
			}
			return cryptoFileName;
		}

		/// <summary>
		/// With AppendCryptoEnding, "C:\a\doc.pdf" becomes "C:\a\doc.pdf" plus the ending.
		/// Otherwise the four characters of ".pdf" are cut off first, giving "C:\a\doc" plus the
		/// ending. In that second mode, "doc.pdf" and "doc.txt" map to the same file.
		/// </summary>
		private static string CreateCryptoFileName(string fullFileName)
		{
			var fi = new FileInfo(fullFileName);

			// is the flag set: crypt files get original filename plus .p7m file ending
			if (Settings.Default.AppendCryptoEnding)
			{
				return fullFileName + Settings.Default.CryptoEnding;
			}

			// crypt files get original filename but original extension is replaced with .p7m (Settings.Default.CryptoEnding)
			return fullFileName.Substring(0, fullFileName.Length - fi.Extension.Length) + Settings.Default.CryptoEnding;
		}

		/// <summary>
		/// Converts the Bouncy Castle certificate to .NET through its DER encoding and builds a
		/// chain with the configured certificates as the extra store. Because AllFlags makes Build
		/// ignore verification errors, the code looks at ChainStatus. An empty status list means
		/// true. A single untrusted root from the configured set, or a single partial chain, leads
		/// to a question. Any other status is shown, and the run is refused unless overriding is
		/// allowed.
		/// </summary>
		private bool ValidateCertificateSignature(X509Certificate certificate, bool overrideCertificateError)
		{
			var ch = new X509Chain();

			foreach (var x509 in _additionalCertificates.Select(x => new X509Certificate2(x)))
			{
				ch.ChainPolicy.ExtraStore.Add(x509);
			}

			// No revocation lookups are made.
			ch.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			ch.ChainPolicy.VerificationFlags = X509VerificationFlags.AllFlags;

			var certificateToBeChecked = new X509Certificate2(certificate.GetEncoded());
			var isValid = ch.Build(certificateToBeChecked);
			if ((ch.ChainStatus.Length == 0) && isValid)
				return true;

			// The last element is the topmost certificate reached: the root, or the highest one
			// found when the chain is partial.
			X509Certificate2 rootCert = ch.ChainElements[ch.ChainElements.Count - 1].Certificate;

			// An untrusted root alone is put to the user for every domain only when it is one of the
			// configured certificates; any other root is a certificate error below.
			// AskYesNoQuestion ignores quiet, so this prompt also appears in batch mode.
			if ((ch.ChainStatus.Length == 1) && ch.ChainStatus[0].Status.Equals(X509ChainStatusFlags.UntrustedRoot) &&
			    _additionalCertificates.Any(x => x.SequenceEqual(rootCert.RawData)))
			{
				var question = new StringBuilder("Das Root-Zertifikat").Append(Environment.NewLine).Append(rootCert.Issuer).Append(Environment.NewLine).Append("mit dem Fingerabdruck")
					.Append(Environment.NewLine).Append(rootCert.Thumbprint).Append(Environment.NewLine).Append("des öffentlichen Schlüssel des Empfängers wurde nicht in den vertrauenswürdigen Stammzertifikaten gefunden!").Append(Environment.NewLine).Append("Möchten Sie dennoch verschlüsseln und versenden?");
				return AskYesNoQuestion(question.ToString(), "Kein vertrauenswürdiges Root-Zertifikat");
			}

			if ((ch.ChainStatus.Length == 1) && ch.ChainStatus[0].Status.Equals(X509ChainStatusFlags.PartialChain))
			{
				// This question is asked for every domain, whatever the override flag says.
				var question = new StringBuilder("Das Root-Zertifikat").Append(Environment.NewLine).Append(certificate.IssuerDN).Append(Environment.NewLine).Append("des öffentlichen Schlüssel des Empfängers konnte nicht gefunden werden!").Append(Environment.NewLine).Append("Möchten Sie dennoch verschlüsseln und versenden?");
				return AskYesNoQuestion(question.ToString(), "Kein Root-Zertifikat");
			}

			if (ch.ChainStatus.Length > 0)
			{
				// One message per status, titled for example "Fehler 2/3: NotTimeValid". In quiet
				// mode they are only logged.
				for (int index = 0; index < ch.ChainStatus.Length; index++)
				{
					InformUser(ch.ChainStatus[index].StatusInformation,
						string.Format("Fehler {0}/{1}: {2}", index + 1, ch.ChainStatus.Length, ch.ChainStatus[index].Status), MessageBoxIcon.Error);
				}

				if (overrideCertificateError)
				{
					var question = new StringBuilder("Es sind Zertifikatsfehler für das folgende Terztifikat vorhanden:").Append(Environment.NewLine).Append(certificate.IssuerDN).Append(Environment.NewLine).Append("Möchten Sie dennoch verschlüsseln und versenden?");
					return AskYesNoQuestion(question.ToString(), "Zertifikatsfehler");
				}

				return false;
			}

			// Reached only when ChainStatus is empty but Build returned false.
			return isValid;
		}

		/// <summary>
		/// Reads the Base64 certificate stored for the lower-cased address, using the statement
		/// from the settings. OdbcCommand binds parameters by position, so the statement's single
		/// placeholder receives the address whatever the parameter's name. Failures inside the
		/// command block leave the result null; a failure to open the connection propagates to
		/// Perform.
		/// </summary>
		private X509Certificate GetCertificateFromEpostBriefAdresseBc(string ePostBriefAdresse)
		{
			X509Certificate result = null;
			var connectionString = ConfigurationManager.ConnectionStrings["Jalvonor.Encrypt.Attachment.Properties.Settings.e2eConnection"].ConnectionString;
			var selectStatement = Settings.Default.select;

			// The password keys are removed only from this copy, which is used for logging; the
			// connection uses the original string.
			var connectionStringForLog = new OdbcConnectionStringBuilder(connectionString);
			connectionStringForLog.Remove("pwd");
			connectionStringForLog.Remove("password");
			Program.Log.Debug("ConnectionsString: " + connectionStringForLog.ConnectionString);
			Program.Log.Debug("SelectString: " + selectStatement);

			using (var odbcConnection = new OdbcConnection(connectionString))
			{
				odbcConnection.Open();
				using (var odbcCommand = new OdbcCommand(selectStatement, odbcConnection))
				{
					try
					{
						//Befehl zusammenstellen
						odbcCommand.Parameters.AddWithValue("@var", ePostBriefAdresse.ToLower());
						// ExecuteScalar returns the first column of the first row. When no row
						// exists it returns null, and ToString then throws into the catch, so the
						// result stays null.
						var base64Certificate = odbcCommand.ExecuteScalar().ToString();

						var parser = new X509CertificateParser();
						result = parser.ReadCertificate(Convert.FromBase64String(base64Certificate));
						if (result != null)
						{
							Program.Log.Debug("Zertifikat gefuden: Seriennummer: " + result.SerialNumber);
						}
						else
						{
							Program.Log.Debug("Es konnte kein Zertifikat gefunden werden");
						}
					}
					catch (Exception ex)
					{
						try
						{
							// prüfe ob SQL-Debugging aktiv ist
							if ((bool)Settings.Default["sqldebug"])
							{
								// wenn ja, dann zeige detaillierte Informationen
								InformUser(ex.StackTrace, "SQL Debug: " + ex.Message, MessageBoxIcon.Error);
								// Shows the statement text only, not the bound address.
								InformUser(odbcCommand.CommandText, "SQL Debug: SQL Command", MessageBoxIcon.Error);
							}
						}
						catch (SettingsPropertyNotFoundException)
						{
							// continue
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the certificate or null, telling the user the reason for a null. Domain and
		/// pattern are checked before the separator check. Both callers pass _epostAddress, so the
		/// branches that read the field see the same value as the parameter.
		/// </summary>
		private X509Certificate CheckEPostbriefAddressAndGetCertificate(string address)
		{
			X509Certificate x509Certificate = null;
			// A missing address is silent unless batch mode is on, so interactive runs go on to
			// the dialog without a message.
			if (address == null)
			{
				if (_absolutBatchMode)
				{
					InformUser("Sie haben keine E-POSTBRIEF Adresse eingegeben!", "Keine E-POSTBRIEF Adresse",
						MessageBoxIcon.Error);
				}
			}
			else if (!HasValidEPostbriefDomain(address) || !IsValidMailAddress(address))
			{
				InformUser(
					address + "\nist keine gültige E-POSTBRIEF Adresse!" +
					"\nBitte geben Sie die Adresse erneut ein.", "Ungültige E-POSTBRIEF Adresse",
					MessageBoxIcon.Error);
			}
			else if (_epostAddress.Contains(";") || _epostAddress.Contains(",") || _epostAddress.Contains(" "))
			{
				InformUser(
					"Es scheint so, als hätten Sie mehrere E-POSTBRIEF Adressen angegeben:\n" + "'" + address +
					"'\n" + "Sie können nur an eine E-POSTBRIEF Adresse gleichzeitig versenden!",
					"Zu viele E-POSTBRIEF Adressen", MessageBoxIcon.Error);
				_epostAddress = null;
			}
			else
			{
				x509Certificate = GetCertificateFromEpostBriefAdresseBc(_epostAddress);
				if (x509Certificate == null)
				{
					InformUser(
						"Zur angegebenen E-POSTBRIEF Adresse\n" + "'" + _epostAddress + "'\n" +
						"konnte kein gültiges Zertifikat gefunden werden!", "Kein Zertifikat", MessageBoxIcon.Error);
				}
			}
			return x509Certificate;
		}

		/// <summary>
		/// Sends the original, unencrypted files with the client window shown, then reports the
		/// return code. No certificate lookup is made, and the address may still be null.
		/// </summary>
		private void MapiCallTest()
		{
			Program.Log.Debug("Starte Mapi-Test");
			var mapi = new Mapi.Mapi();
			mapi.Reset();

			Program.Log.Debug("An Mapi wird folgende Adresse übergeben: " + _epostAddress);
			mapi.AddRecip(_epostAddress, null, false);

			foreach (var fileToEncrypt in _fileNamesListToEncrypt)
			{
				Program.Log.Debug("File: " + fileToEncrypt);
				mapi.Attach(fileToEncrypt);
			}

			int retval = mapi.Send(_subject, _body);
			InformUser("Mapi retval: " + retval, "Mapi", MessageBoxIcon.Error);
			Program.Log.Debug("Beende Mapi-Test");
		}

		/// <summary>
		/// Blocks until the splash thread has closed its form. Calling it again returns at once
		/// because the event stays set.
		/// </summary>
		private void HideSplashScreen()
		{
			if (!_quiet && !_absolutBatchMode)
			{
				Program.Log.Debug("Splashscreen soll geschlossen werden");
			}
			_showSplash = false;
			// Mono's drawing is not thread-safe: the next window waits until the splash is closed.
			_splashClosed.WaitOne();
		}

		/// <summary>
		/// In quiet or batch mode it returns before resetting the event, so HideSplashScreen never
		/// waits there. The reset happens before queueing, so a Hide that follows immediately waits
		/// for this splash.
		/// </summary>
		private void ShowSplashScreen()
		{
			if (_quiet || _absolutBatchMode) return;

			_showSplash = true;
			_splashClosed.Reset();
			Program.Log.Debug("Splashscreen wird angezeigt");

			// The splash runs on a pool thread that pumps its own messages until the flag is
			// cleared. Hiding clears the flag and waits until this thread has closed the form.
			ThreadPool.QueueUserWorkItem(x =>
				{
					using (var s = new Splash())
					{
						s.Show();

						// Busy loop that keeps the splash painted and responsive until the flag is
						// cleared.
						while (_showSplash)
						{
							Application.DoEvents();
						}

						Program.Log.Debug("Splashscreen wird geschlossen");
						s.Close();
					}
					// Set only after the form is closed and disposed, which releases the thread
					// waiting in HideSplashScreen.
					_splashClosed.Set();
				});
		}

		/// <summary>
		/// Logs the usage text as a warning and shows it in a modal HelpForm. The method does not
		/// look at quiet, so the path in ParseArguments for no arguments shows it even in quiet
		/// mode.
		/// </summary>
		private static void ShowHelp()
		{
			var sb = new StringBuilder("Aufruf:").Append(Environment.NewLine).Append(@"[Pfad\]Verschluesselung.exe [-h] [-f] [-q] [-a] [-s=""<subject>""] [-b=""<body>""] [E-POSTBRIEF Adresse] Dateiname [weitere Dateinamen...]")
				.Append(Environment.NewLine).Append(Environment.NewLine).Append(@"-h help:                  Zeigt diese Hilfemeldung an.").Append(Environment.NewLine).Append(@"-f force:                 Überspringt die Abfrage nach bereits vorhandenen verschlüsselten Dateien und verschlüsselt")
				.Append(Environment.NewLine).Append(@"                          und überschreibt die eventuell vorhandene Datei mit dem zur E-POSTBRIEF Adresse").Append(Environment.NewLine).Append(@"                          passenden Schlüssel.").Append(Environment.NewLine).Append(@"-q quiet:                 Unterdrückt auftretenden Fehlermeldungen. Die einzige Abfrage, die angezeigt wird,")
				.Append(Environment.NewLine).Append(@"                          ist die nach der E-POSTBRIEF Adresse, falls keine als Argument mitgegeben wurde.").Append(Environment.NewLine).Append(@"-a absoluter Batchmodus:  Die angegebenen Dateien werden verschlüsselt und an den angegebenen Empfänger verschickt")
				.Append(Environment.NewLine).Append(@"                          (der zwingend angegeben sein muss").Append(Environment.NewLine).Append(@"-s=""<subject>"" subject:   Hier kann der Betreff des E-POSTBRIEFs angegeben werden.")
				.Append(Environment.NewLine).Append(@"-b=""<body>"" body:         Hier kann der Text der E-Mail angegeben werden. Zeilenumbrüche werden mit '\n' markiert.").Append(Environment.NewLine).Append(@"                          Es ist nur Text möglich, kein html oder rtf.")
				.Append(Environment.NewLine).Append(@"[E-POSTBRIEF Adresse]     optionale Angabe einer E-POSTBRIEF Adresse, die dazu führt,").Append(Environment.NewLine).Append(@"                          dass nicht mehr nach einer E-POSTBRIEF Adresse gefragt wird.").Append(Environment.NewLine)
				.Append(@"Dateiname                 Angabe des Namens einer Datei, die mit dem zur EPostbriefadresse passenden").Append(Environment.NewLine).Append(@"                          öffentlichen Schlüssel verschlüsselt werden soll und als Attachment an den E-POSTBRIEF").Append(Environment.NewLine).Append(@"                          angehängt werden soll. Die verschlüsselte Datei wird im gleichen Verzeichnis mit der")
				.Append(Environment.NewLine).Append(@"                          Endung .p7m erzeugt.").Append(Environment.NewLine).Append(@"[Dateinamen...]           optional weitere Namen von zu verschlüsselnden und anzuhängenden Dateien.");

			var frm = new HelpForm {richTextBox1 = {Text = sb.ToString()}};
			Program.Log.Warn(sb);
			frm.ShowDialog();
		}

		/// <summary>
		/// Static, so quiet does not suppress it. It logs the question and the answer, and only Yes
		/// counts as consent.
		/// </summary>
		private static bool AskYesNoQuestion(string message, string caption)
		{
			Program.Log.Info(caption + ": " + message);
			var result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			Program.Log.Info("Antwort: " + result);
			return result == DialogResult.Yes;
		}

		/// <summary>
		/// Quiet hides only the dialog; the message is always logged.
		/// </summary>
		public void InformUser(string message, string caption, MessageBoxIcon icon)
		{
			//Ausgabe auf der Konsole nur, wenn quiet kein Argument war.
			if (!_quiet)
			{
				//Ausgabeform
				MessageBox.Show(message, caption, MessageBoxButtons.OK, icon);
			}

			// MessageBoxIcon.Error has the same value as Stop, so error messages are logged at
			// error level. Warning goes to warn, and Information and None go to info.
			switch (icon)
			{
				case MessageBoxIcon.Stop:
					Program.Log.Error(message);
					break;
				case MessageBoxIcon.Warning:
					Program.Log.Warn(message);
					break;
				case MessageBoxIcon.Information:
					Program.Log.Info(message);
					break;
				default:
					Program.Log.Info(message);
					break;
			}
		}
	}
}
