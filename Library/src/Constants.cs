/*
 * Gathers fixed app-wide values: version and user-agent text, service base URLs, a release
 * channel, folder paths built from OS-known folders, machine details read from environment
 * variables, and a US English culture.
 */
using System;
using System.Globalization;
using System.IO;

namespace Library
{
	/// <summary>
	/// Constants class
	/// </summary>
	public static class Constants
	{
		public const string Version = "500";
		/// <summary>
		/// Built at compile time from Version, giving "Mitanix Desktop 500 (gzip)".
		/// </summary>
		public const string UserAgent = "Mitanix Desktop " + Version + " (gzip)";

		public const string Api = "https://api.mitanix.example";
		public const string Api2 = "https://api2.mitanix.example";
		public const string Www = "https://www.mitanix.example";
		public const string Track = "https://zebra.mitanix.example";

		public const string ReleaseChannel = "prod";

		/// <summary>
		/// Read once when the class is first used, so the paths below do not follow later changes.
		/// </summary>
		public static readonly string LocalDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		public static readonly string MitanixDir = Path.Combine(LocalDir, "Mitanix");
		public static readonly string TempDir = Path.Combine(LocalDir, "Temp");
		public static readonly string LockFileName = Path.Combine(MitanixDir, ".lock");
		public static readonly string ProgramFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
		public static readonly string MitanixProgramFiles = Path.Combine(ProgramFilesPath, "Mitanix");

		/// <summary>
		/// These are null when the variable is not set.
		/// </summary>
		public static readonly string ComputerName = Environment.GetEnvironmentVariable("COMPUTERNAME");
		public static readonly string Cpu = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");

		/// <summary>
		/// A fixed culture keeps formatting the same whatever the user's regional settings.
		/// </summary>
		public static readonly CultureInfo EnUS = CultureInfo.CreateSpecificCulture("en-US");

		public const int DefaultBackoff = 1000;		
	}
}
