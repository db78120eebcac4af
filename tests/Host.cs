using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using SharpShell.SharpContextMenu;
using Xunit;

// Tests that share HKCU\Software\Mitanix or port 20807 run in this collection, one at a time.
[CollectionDefinition("registry and port 20807")]
public class SharedState {
}

/// <summary>
/// Does the parts of the hosts: the file browser asks a handler for its menu and clicks in it; the
/// desktop app listens on port 20807, or is a program that records how it was started.
/// </summary>
static class Host {
    public static readonly string Targets = "[{\"name\":\"Phone\",\"iden\":\"p\",\"image64\":\"" + Image64() + "\"},"
        + "{\"name\":\"-\"},{\"name\":\"Laptop\",\"iden\":\"l\"}]";

    public static ToolStripMenuItem Flyout(SharpContextMenu handler, params string[] paths) {
        return (ToolStripMenuItem) Assert.Single(handler.ShowMenu(paths).Items);
    }

    /// <summary>Clicks the item the given number of times; gives the body and agent of each post.</summary>
    public static List<string[]> ClickWhileListening(ToolStripItem item, int clicks) {
        var received = new List<string[]>();
        using (var listener = new HttpListener()) {
            listener.Prefixes.Add("http://localhost:20807/files/");
            listener.Start();
            for (int i = 0; i < clicks; i++) {
                var serving = listener.GetContextAsync().ContinueWith(context => {
                    var request = context.Result.Request;
                    using (var reader = new StreamReader(request.InputStream)) {
                        var post = new[] { reader.ReadToEnd(), request.UserAgent };
                        context.Result.Response.Close();
                        return post;
                    }
                });
                item.PerformClick();
                Assert.True(serving.Wait(5000), "click " + i + " did not reach the listener");
                received.Add(serving.Result);
            }
        }
        return received;
    }

    /// <summary>
    /// Stores a script that records its arguments as the program in the given value, clicks the
    /// item with nothing listening, and gives the arguments that the script was started with.
    /// </summary>
    public static string[] ClickWithNothingListening(ToolStripItem item, string exeValue) {
        var script = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.args\"\n");
        Process.Start("chmod", "+x " + script).WaitForExit();
        Library.RegistryDir.Set(exeValue, script);
        item.PerformClick();
        for (int wait = 0; wait < 100 && !File.Exists(script + ".args"); wait++) {
            Thread.Sleep(100);
        }
        return File.ReadAllLines(script + ".args");
    }

    private static string Image64() {
        using (var image = new Bitmap(1, 1))
        using (var stream = new MemoryStream()) {
            image.Save(stream, ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
    }
}
