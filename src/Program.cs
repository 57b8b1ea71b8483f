/*
 * Loads the log4net configuration, then runs Crypto.Instance's Perform only when ParseArguments
 * accepts the command line.
 */
using System;
using log4net;
using log4net.Config;

namespace Jalvonor.Encrypt.Attachment
{
	internal static class Program
	{
		public static readonly ILog Log = LogManager.GetLogger(typeof(Program));

		[STAThread]
		private static void Main(string[] args)
		{
			XmlConfigurator.Configure();
			if (Crypto.Instance.ParseArguments(args))
				Crypto.Instance.Perform();
		}
	}
}
