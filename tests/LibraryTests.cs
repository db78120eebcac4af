/*
 * Exercises RegistryDir and SystemUtils against the live current-user, classes-root and
 * local-machine hives, plus two Constants values. Tests create the keys they need, since Mono's
 * fresh registry lacks them. Several tests repeat a delete to show that removing a value or key
 * that is already gone does not throw. The class is in the shared collection, so it never runs
 * alongside the menu tests that rewrite the same keys.
 */
using System;
using System.IO;
using Library;
using Microsoft.Win32;
using Xunit;

[Collection("registry and port 20807")]
public class LibraryTests {
    /// <summary>
    /// These are the key and value name that GetDownloadsFolder reads first; the downloads test
    /// writes and then clears this value to steer which source the method returns.
    /// </summary>
    private const string ShellFolders = @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
    private const string Downloads = "{374DE290-123F-4565-9164-39C4925E467B}";

    [Fact]
    public void SettingsAreStoredReadAndDeleted() {
        RegistryDir.Set("Token", "abc");
        Assert.Equal("abc", RegistryDir.Get("Token"));
        RegistryDir.Delete("Token");
        Assert.Null(RegistryDir.Get("Token"));
        // Deleting the value a second time, when it is already gone, must not throw.
        RegistryDir.Delete("Token");
    }

    [Fact]
    public void AutostartRunsTheUpdaterUntilTurnedOff() {
        // Windows always has the Run key; Mono's fresh registry doesn't.
        Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
        RegistryDir.Set("UpdaterPath", "/opt/mitanix/updater.exe");
        RegistryDir.AutostartOn();
        // The stored updater path is wrapped in quotes, so a path with spaces stays one argument,
        // and the -show false switch follows it.
        Assert.Equal("\"/opt/mitanix/updater.exe\" -show false", RegistryDir.getAutostartKey().GetValue("Mitanix"));
        RegistryDir.AutostartOff();
        Assert.Null(RegistryDir.getAutostartKey().GetValue("Mitanix"));
        // A second AutostartOff, with the value already removed, must not throw.
        RegistryDir.AutostartOff();
    }

    [Fact]
    public void ContextMenuKeysAreCreatedOnAFreshRegistryAndDeleted() {
        // Removing the whole menu tree first, without failing if it is absent, makes SetCtxMenu
        // and CreateCtxSubKey prove that they create any missing keys themselves.
        Registry.ClassesRoot.DeleteSubKeyTree(@"*\shell\Mitanix", false);
        RegistryDir.SetCtxMenu("MUIVerb", "Mitanix");
        // The asserts below read back what this creates: shell\Phone with the label as its default
        // value and an icon value, and shell\Phone\command with the command line as its default
        // value.
        RegistryDir.CreateCtxSubKey("Phone", "send.exe %1", "phone.ico");
        var menu = Registry.ClassesRoot.OpenSubKey(@"*\shell\Mitanix");
        Assert.Equal("Mitanix", menu.GetValue("MUIVerb"));
        Assert.Equal("Phone", menu.OpenSubKey(@"shell\Phone").GetValue(null));
        Assert.Equal("send.exe %1", menu.OpenSubKey(@"shell\Phone\command").GetValue(null));
        Assert.Equal("phone.ico", menu.OpenSubKey(@"shell\Phone").GetValue("icon"));
        Assert.Equal(new[] { "Phone" }, RegistryDir.GetCtxShell().GetSubKeyNames(), StringComparer.OrdinalIgnoreCase);

        // Each delete runs twice, and the repeated call meets a value or shell key that is already
        // gone. Afterwards the menu key itself still exists, but with no value and no subkeys.
        RegistryDir.DeleteCtxMenu("MUIVerb");
        RegistryDir.DeleteCtxMenu("MUIVerb");
        RegistryDir.DeleteCtxShell();
        RegistryDir.DeleteCtxShell();
        Assert.Null(RegistryDir.GetCtxMenu().GetValue("MUIVerb"));
        Assert.Empty(RegistryDir.GetCtxMenu().GetSubKeyNames());
        // The leftover menu key is removed so the next run again starts from a missing tree.
        Registry.ClassesRoot.DeleteSubKeyTree(@"*\shell\Mitanix");
    }

    [Fact]
    public void SystemNamesComeFromTheRegistryAndTheOsNameFallsBack() {
        // CreateSubKey opens the key and creates it on a fresh registry. Both values are set and
        // then deleted through the same handle, so GetOsName can be seen both with and without
        // ProductName.
        var current = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
        current.SetValue("CurrentVersion", "6.3");
        current.SetValue("ProductName", "Windows 10 Pro");
        Assert.Equal("6.3", RegistryDir.GetWindowsVersion());
        Assert.Equal("Windows 10 Pro", RegistryDir.GetWindowsPlatform());
        Assert.Equal("Windows 10 Pro", SystemUtils.GetOsName());
        current.DeleteValue("CurrentVersion");
        current.DeleteValue("ProductName");
        // With ProductName gone, GetOsName falls back to the plain word Windows.
        Assert.Equal("Windows", SystemUtils.GetOsName());
    }

    [Fact]
    public void DownloadsFolderComesFromTheShellFolderElseTheProfile() {
        // Each change goes through a handle of its own: in Mono's registry, a handle left open
        // stops seeing the key's store once another writable handle to it is closed.
        using (var folders = Registry.CurrentUser.CreateSubKey(ShellFolders)) {
            folders.SetValue(Downloads, "/data/downloads");
        }
        Assert.Equal("/data/downloads", SystemUtils.GetDownloadsFolder());
        // Clearing the value forces the second call onto the fallback: Downloads under the user
        // profile, together with a printed message.
        using (var folders = Registry.CurrentUser.CreateSubKey(ShellFolders)) {
            folders.DeleteValue(Downloads);
        }
        // Console output is captured, and the finally block restores it even when the assert
        // fails, so the fallback's message can be checked.
        var printed = new StringWriter();
        var console = Console.Out;
        Console.SetOut(printed);
        try {
            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Assert.Equal(Path.Combine(profile, "Downloads"), SystemUtils.GetDownloadsFolder());
        } finally {
            Console.SetOut(console);
        }
        Assert.StartsWith("Unable to get Downloads folder from registry", printed.ToString());
    }

    [Fact]
    public void OpenBrowserIgnoresWhatIsNotHttp() {
        // A mailto address passes only if the call returns without throwing.
        SystemUtils.OpenBrowser("mailto:someone@localhost");
    }

    [Fact]
    public void ConstantsAreDerivedFromTheVersionAndTheUsersFolder() {
        // The exact user agent text and the lock file path under local application data are fixed
        // here, so any change to either fails this test.
        Assert.Equal("Mitanix Desktop 500 (gzip)", Constants.UserAgent);
        var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        Assert.Equal(Path.Combine(local, "Mitanix", ".lock"), Constants.LockFileName);
    }
}
