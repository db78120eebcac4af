using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Library
{
	public static class SystemUtils
	{
		#region Browser

		/// <summary>
		/// Opens the browser.
		/// </summary>
		/// <param name="url">The URL.</param>
		public static void OpenBrowser(string url)
		{
			// Only strings starting with "http" are opened, so other schemes and paths are
			// ignored; a null url throws.
			if (url.StartsWith("http"))
			{
				Process.Start(url);
			}
		}

		/// <summary>
		/// Runs the on UI thread.
		/// </summary>
		/// <param name="action">The action.</param>
		public static void RunOnUiThread(Action action)
		{
			// Queued rather than run inline, so the caller returns before the action runs.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
		}

		/// <summary>
		/// Get the user's download folder, or the Downloads folder in their profile
		/// </summary>
		/// <returns>string</returns>
		public static string GetDownloadsFolder()
		{
			try
			{
				using (var key = Registry.CurrentUser
					.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders", true))
				{
					return key.GetValue("{374DE290-123F-4565-9164-39C4925E467B}").ToString();
				}
			}
			catch (System.Exception e)
			{
				Console.WriteLine("Unable to get Downloads folder from registry");
				Console.WriteLine(e.Message);
			}
			// Used whenever the registry read fails; the folder is not checked for existence.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
		}

		/// <summary>
		/// Gets the full name of the operating system.
		/// </summary>
		public static string GetOsName()
		{
			// Kept when the registry lookup throws, so this never returns null.
			string osFullName = "Windows";
			try
			{
				osFullName = RegistryDir.GetWindowsPlatform();
			}
			catch (Exception) { }

			return osFullName;
		}

		#endregion Browser
	}
}
