using Microsoft.Win32;
using System;
using System.Windows;

namespace Library
{
	/// <summary>
	/// Set/Get/Delete Registry Values
	/// </summary>
	public static class RegistryDir
	{
		/// <summary>
		/// Turn off autostart
		/// </summary>
		public static void AutostartOff()
		{
			try
			{
				// DeleteValue throws when the value is absent or the key could not be opened; both
				// mean autostart is already off.
				getAutostartKey().DeleteValue("Mitanix");
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Turn on autostart
		/// </summary>
		public static void AutostartOn()
		{
			// Reads the stored updater path; if it is null the entry becomes a quoted empty path.
			string updaterPath = Get("UpdaterPath");
			getAutostartKey().SetValue("Mitanix", "\"" + updaterPath + "\" -show false");
		}

		public static RegistryKey getAutostartKey()
		{
			// Opened writable; returns null if the Run key is missing, so callers' method calls
			// would then throw.
			return Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
		}

		#region Context Menu

		/// <summary>
		/// Creates the ctx menu.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public static void SetCtxMenu(string key, string value)
		{
			GetCtxMenu().SetValue(key, value);
		}

		/// <summary>
		/// Gets the ctx menu.
		/// </summary>
		/// <returns>RegistryKey.</returns>
		public static RegistryKey GetCtxMenu()
		{
			// Applies to every file type in Explorer; writing under ClassesRoot can fail without
			// the needed rights. CreateSubKey makes the key on first use and otherwise opens it.
			return Registry.ClassesRoot.CreateSubKey(@"*\shell\Mitanix");
		}

		/// <summary>
		/// Deletes the ctx menu.
		/// </summary>
		/// <param name="key">The key.</param>
		public static void DeleteCtxMenu(string key)
		{
			try
			{
				GetCtxMenu().DeleteValue(key);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates the context menu sub key.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="command">The command.</param>
		/// <param name="iconLocation">The icon location.</param>
		public static void CreateCtxSubKey(string device, string command, string iconLocation)
		{
			CreateCtxSubKey(device, command);
			// Reuses the device subkey made by the two-argument overload, adding only its icon.
			GetCtxShell().CreateSubKey(device).SetValue("icon", iconLocation);
		}

		/// <summary>
		/// Creates the context menu sub key.
		/// </summary>
		/// <param name="device">The device.</param>
		/// <param name="command">The command.</param>
		public static void CreateCtxSubKey(string device, string command)
		{
			RegistryKey subKey = GetCtxShell().CreateSubKey(device);
			// A null name sets the default value, which Explorer shows as the menu label.
			subKey.SetValue(null, device);
			// The default value of "command" is the command line Explorer runs for this entry.
			subKey.CreateSubKey("command").SetValue(null, command);
		}

		/// <summary>
		/// Gets the ctx shell.
		/// </summary>
		/// <returns>RegistryKey.</returns>
		public static RegistryKey GetCtxShell()
		{
			// CreateSubKey opens the key if it already exists, so repeated calls are harmless.
			return GetCtxMenu().CreateSubKey("shell");
		}

		/// <summary>
		/// Deletes the ctx shell.
		/// </summary>
		public static void DeleteCtxShell()
		{
			try
			{
				// Removes every device entry at once; a missing tree is ignored.
				GetCtxMenu().DeleteSubKeyTree("shell");
			}
			catch (Exception)
			{
			}
		}

		#endregion Context Menu

		/// <summary>
		/// Sets the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public static void Set(string key, string value)
		{
			using (var appKey = Get())
			{
				appKey.SetValue(key, value);
			}
		}

		/// <summary>
		/// Gets the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>System.String.</returns>
		public static string Get(string key)
		{
			using (var appKey = Get())
			{
				var value = appKey.GetValue(key);
				// Missing values come back as null rather than throwing, so callers must check.
				if (value == null)
				{
					return null;
				}

				return value.ToString();
			}
		}

		/// <summary>
		/// Gets the application's registry key.
		/// </summary>
		/// <returns>RegistryKey.</returns>
		public static RegistryKey Get()
		{
			// CreateSubKey creates the app key on first use and otherwise opens it writable. The
			// Software key is closed on return; the caller closes the app key.
			using (var software = Registry.CurrentUser.OpenSubKey("Software", true))
			{
				return software.CreateSubKey("Mitanix");
			}
		}

		/// <summary>
		/// Deletes the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		public static void Delete(string key)
		{
			try
			{
				Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("Mitanix").DeleteValue(key);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Gets the operating system version.
		/// </summary>
		public static string GetWindowsVersion()
		{
			// Throws if the key or value is missing.
			return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion").GetValue("CurrentVersion").ToString();
		}

		/// <summary>
		/// Gets the operating system full name.
		/// </summary>
		public static string GetWindowsPlatform()
		{
			using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
			{
				return key.GetValue("ProductName").ToString();
			}
		}
    }
}
