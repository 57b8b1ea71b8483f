namespace Jalvonor.Encrypt.Attachment.Properties {
	
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
		
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public static Settings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("MIIBxjCCAS+gAwIBAgIUAflv8EXHtQPO+4OLZzHzx8V5vFIwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJU3R1YiBSb290MCAXDTI2MDEwMTAwMDAwMFoYDzIwNzYwMTAxMDAwMDAwWjAUMRIwEAYDVQQDDAlTdHViIFJvb3QwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAOcjnYLqKW3BJ23wnC6v7pGnZGNGJ/4jBeDaax0V5H/Tba6A5sLb2TYoKQpu74XG0Lk10QbFCHhAJs5dnDykNMDiXWmI86R6hchjLp8/8xC8sd2jU8lc4ZYIYaXvn3QmUkUx7cklrH4L7zbAf7gWork0O7Ic720MleV8EGFO1hGzAgMBAAGjEzARMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAGf/U1UqQSxksF7+0jBfHfvdQOoVLHtm3tS2XT/j9l/++w3gzyYBe2KjuMB2qkMpYiIDZphAzoD6mvStzUNpaaouj07aUkwu61PE1jrnbVgMsCpg0pCBVLJwnAv7/LUMvWpzed8rh4RxykSJodJCmgj814n4ttTPqKhXZDf3Dzy0=")]
		public string RootCert {
			get {
				return ((string)(this["RootCert"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("MIIBxDCCAS2gAwIBAgIUMZneLJ06f2beDgJvXuMX7t9FOQAwDQYJKoZIhvcNAQELBQAwFDESMBAGA1UEAwwJU3R1YiBSb290MCAXDTI2MDEwMTAwMDAwMFoYDzIwNzYwMTAxMDAwMDAwWjASMRAwDgYDVQQDDAdTdHViIENBMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDL8JriOVG2nD3XWEigq20PRbs4dIwzpXckEdCX0vjYLCn8TyKPsPP/JXONJ5S+dZHIApsQiNCsQvn38E2J/EO+FsV1ROJ0+uAV2vpSMyadSiAkO8BF9oMp7V7lTUoPJa1xSihtH+6dhxLQW1Fp966rG7E8kpB2gX8meNCKHzlaLwIDAQABoxMwETAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAFF3vZscN9EGo+MYNZIJ8J1KXFUtMXdHIJBBt8pYlwPBvimDs6tXwdWNaflNrcK26tOEFXJyLlXTgJlKqZOHaSyI+cyn4uEJ9Bvk/wDn8GcSLZNPJUrgsH0f0gWDkae3r2H9HrWYuEsaJbobyX892iAYtxfOLG+Xnlg72xcd/ZDr")]
		public string Cacert {
			get {
				return ((string)(this["Cacert"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("MIIB0DCCATmgAwIBAgIUHYMUJYbg1fh5rfy0UtRF7JAcxKowDQYJKoZIhvcNAQELBQAwGTEXMBUGA1UEAwwOU3R1YiBUZXN0IFJvb3QwIBcNMjYwMTAxMDAwMDAwWhgPMjA3NjAxMDEwMDAwMDBaMBkxFzAVBgNVBAMMDlN0dWIgVGVzdCBSb290MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDnQMpM0rWCoT/keHDI0O3ofK9DGR+rUnSQdMV5fbAkh4loifQPDb9C+PeLGLF9/ZLec1OHpVQac1/xLwi/w4zhU18qiZwXCoBA7wUDkAEfGPj5buKflj8pD40hqCcqW7L6/v2SyBrfKKV31ZC4vo6J9LxPb/fSS4hZoEP8QTHnYQIDAQABoxMwETAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAKWjIJnyxQVz/rOAxaMlBssWWtildOeG15eo6/lnDyZ6jWjNeuvAxwKAuETU60N/dUaEobHHxex55uzSwN2FFuljbqpqUnTxqr+fND6x9RNTuQgmsGCUJyJfjZY69hT4XslBRN/APppf1lAK7Amn/lpprJgmK0g/206aNkoMQn8L")]
		public string RootCertTest {
			get {
				return ((string)(this["RootCertTest"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute(".p7m")]
		public string CryptoEnding {
			get {
				return ((string)(this["CryptoEnding"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute(".mime")]
		public string MimeEnding {
			get {
				return ((string)(this["MimeEnding"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool AppendCryptoEnding {
			get {
				return ((bool)(this["AppendCryptoEnding"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool Check2Points {
			get {
				return ((bool)(this["Check2Points"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool Check40Chars {
			get {
				return ((bool)(this["Check40Chars"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("@epost.de")]
		public string StandardEPOSTDomain {
			get {
				return ((string)(this["StandardEPOSTDomain"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("@epost.de")]
		public string EPOSTDomains {
			get {
				return ((string)(this["EPOSTDomains"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("@test.epost.de")]
		public string EPOSTTestDomains {
			get {
				return ((string)(this["EPOSTTestDomains"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool AllowManualOverrideForSignatureCheckingForTestDomains {
			get {
				return ((bool)(this["AllowManualOverrideForSignatureCheckingForTestDomains"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("^[a-z0-9._%+-]+@[a-z0-9.-]+\\.[a-z]{2,}$")]
		public string mailRegexp {
			get {
				return ((string)(this["mailRegexp"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("SELECT zertifikat FROM zertifikate WHERE adresse = ?")]
		public string select {
			get {
				return ((string)(this["select"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool sqldebug {
			get {
				return ((bool)(this["sqldebug"]));
			}
		}
		
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool mimedebug {
			get {
				return ((bool)(this["mimedebug"]));
			}
		}
	}
}
