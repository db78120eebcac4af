/*
 * Adds a "Mitanix" submenu to the shell context menu for any file, built from a JSON array read
 * through Library.RegistryDir.Get("ContextMenu"). Each array entry becomes either a separator or a
 * clickable item with an optional base64 icon. A click sends the first selected file and the
 * entry's iden to a local HTTP service. Only if that request fails does it launch the executable
 * whose path is also stored in the registry. Failures are caught and dropped.
 */
using Newtonsoft.Json.Linq;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace ContextMenu {
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFiles)]
    public class TalvaLix : SharpContextMenu {
        /// <summary>
        /// Returns true for any selection, so the submenu is offered on every file; CreateMenu
        /// decides whether it gets any items.
        /// </summary>
        protected override bool CanShowMenu() {
            return true;
        }

        protected override ContextMenuStrip CreateMenu() {
            var menu = new ContextMenuStrip();
            var flyout = new ToolStripMenuItem {
                Text = "Mitanix",
                Image = Properties.Resources.icon16
            };
            // If the stored JSON is malformed or an element is not an object, the exception lands
            // here. The flyout is then left out entirely, even if some items were already added,
            // so an empty menu is returned.
            try {
                addTargets(flyout);
                menu.Items.Add(flyout);
            } catch (Exception) {
            }
            return menu;
        }

        private void addTargets(ToolStripMenuItem flyout) {
            // A missing value means no items: the flyout is still added, but empty.
            var targetsJson = Library.RegistryDir.Get("ContextMenu");
            if (targetsJson != null) {
                var targets = JArray.Parse(targetsJson);
                foreach (JObject entry in targets) {
                    var name = entry.Value<string>("name") ?? "";
                    // An entry named "-" becomes a separator; an entry with no name gets an empty
                    // caption.
                    if (name == "-") {
                        flyout.DropDownItems.Add(new ToolStripSeparator());
                    } else {
                        var deviceItem = new ToolStripMenuItem {
                            Text = name
                        };
                        var image64 = entry.Value<string>("image64");
                        if (!string.IsNullOrEmpty(image64)) {
                            // An unreadable image is skipped; the item is listed without it.
                            try {
                                deviceItem.Image = base64ToImage(image64);
                            } catch (Exception) {
                            }
                        }
                        deviceItem.Click += (sender, args) => {
                            try {
                                // Only the first selected path is used; with several files
                                // selected, the rest are ignored.
                                var filePath = SelectedItemPaths.First();                                
                                // The app is started with the file only when the service could not
                                // be reached or answered with an error.
                                if (!callApp(filePath, entry)) {
                                    startApp(filePath, entry);
                                }
                            } catch (Exception) {
                            }
                        };
                        flyout.DropDownItems.Add(deviceItem);
                    }
                }
            }
        }

        private static bool callApp(String filePath, JObject target) {
            try {
                JObject json = new JObject();
                json.Add("file", filePath);
                json.Add("target_iden", target.Value<string>("iden"));
                var httpWebRequest = (HttpWebRequest) WebRequest.Create("http://localhost:20807/files");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Accept = "application/json";
                httpWebRequest.Method = "POST";
                // A one-second limit keeps a click from hanging the shell when nothing listens on
                // the port.
                httpWebRequest.Timeout = 1000;
                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream())) {
                    streamWriter.Write(json.ToString(Newtonsoft.Json.Formatting.None));
                }
                // GetResponse throws on a non-success status, which also sends the caller on to
                // startApp.
                WebResponse response = httpWebRequest.GetResponse();
                // Closed, so the connection goes back to the pool: an open response holds one of the
                // two that a host process has, and the third click would time out.
                response.Close();
                return true;
            } catch (Exception) {
            }
            return false;
        }

        private static void startApp(String filePath, JObject target) {
            var exePath = Library.RegistryDir.Get("ExePath");
            // For example, iden abc and file C:\a b.txt give the arguments -target_iden "abc"
            // -file "C:\a b.txt". A null ExePath makes Start throw, and the click handler swallows
            // that.
            var process = new Process {
                StartInfo = {
                    FileName = exePath,
                    Arguments = " -target_iden " + quoteArgument(target.Value<string>("iden") ?? "") + " -file " + quoteArgument(filePath)
                }
            };
            process.Start();
        }

        private static string quoteArgument(string value) {
            var escaped = (value ?? "").Replace("\"", "\\\"");
            // Trailing backslashes are counted and doubled so the closing quote is not read as
            // escaped: C:\dir\ becomes "C:\dir\\". An embedded quote becomes \", so a"b gives
            // "a\"b".
            var trailing = escaped.Length - escaped.TrimEnd('\\').Length;
            return "\"" + escaped + new string('\\', trailing) + "\"";
        }

        private static Image base64ToImage(string base64String) {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // Not disposed: the image may read from this stream for as long as the image lives.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }
    }
}
