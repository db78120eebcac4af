/*
 * A shell context-menu extension offered for all files. It builds a "Mitanix" submenu from a
 * per-user device list kept in the registry. Clicking a device first POSTs the selected file path
 * and the device's "iden" to a local HTTP endpoint. If that request fails, it launches the
 * executable whose path is stored in the same registry key, passing the same two values as
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SharpShell.Attributes;
using SharpShell.SharpContextMenu;
using System.Diagnostics;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Drawing;

namespace talvalix {
	[ComVisible(true)]
	[COMServerAssociation(AssociationType.AllFiles)]
	public class TalvaLix : SharpContextMenu {
		protected override bool CanShowMenu () {
			return true;
		}
		
		/// <summary>
		/// Shows no Mitanix entry at all when the stored device list is absent or unreadable.
		/// </summary>
		protected override ContextMenuStrip CreateMenu() {
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripMenuItem mitaNixSubMenu = new ToolStripMenuItem {
				Text = "Mitanix",
				Image = Properties.Resources.icon16
			};

			
			List<Dict> devices = null;
			try {
				// OpenSubKey opens Software writable and CreateSubKey creates Mitanix if it is
				// absent. A missing "talvalix" value makes GetValue return null, so ToString
				// throws and the catch returns a menu with no items.
				using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true))
				using (var appKey = key.CreateSubKey("Mitanix")) {
					// The per-user "talvalix" value holds a JSON array of device objects; each device
					// is read for "name", an optional "image64" icon and "iden".
					var jsonDevices = appKey.GetValue("talvalix").ToString();
					JavaScriptSerializer serializer = new JavaScriptSerializer();
					devices = serializer.Deserialize<List<Dict>>(jsonDevices);
				}
			} catch (Exception) {
				return menu;
			}
						
			foreach(Dict device in devices) {
				// A device named "-" becomes a separator. A device with no "name" reads as ""
				// through the Dict indexer and shows as an item with empty text.
				if(device["name"].ToString().Equals("-")) {
					mitaNixSubMenu.DropDownItems.Add(new ToolStripSeparator());
					continue;
				}
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Text = device["name"].ToString();
				if(device.ContainsKey("image64")) {
					try {
						// An image that cannot be decoded is ignored, and the item is shown
						// without an icon.
						item.Image = Base64ToImage(device["image64"].ToString());
					} catch {
						
					}
				}
				// The foreach variable is fresh on each iteration, so every item's handler targets
				// its own device.
				item.Click += (object sender, EventArgs args) => {
					PickTarget(device);
				};
				mitaNixSubMenu.DropDownItems.Add(item);
			}
			
			menu.Items.Add(mitaNixSubMenu);
			return menu;
		}

		public Image Base64ToImage (string base64String) {
			byte[] imageBytes = Convert.FromBase64String(base64String);
			MemoryStream mStream = new MemoryStream(imageBytes, 0, imageBytes.Length);
			mStream.Write(imageBytes, 0, imageBytes.Length);
			return Image.FromStream(mStream, true);
		}
		
		private void PickTarget (Dict target) {
			string path = "";
			// Only the last selected path is kept. With several files selected, only one is sent;
			// with none, path stays "".
			foreach (var filePath in SelectedItemPaths) {
				path = filePath;
			}

			// The running app is tried first, and a new process is started only when the POST
			// fails.
			if(!callApp(path, target)) {
				startApp(path, target);
			}
		}
		
		private bool callApp (string filePath, Dict target) {
			Dict data = new Dict();
			data["file"] = filePath;
			data["target_iden"] = target["iden"];
			try {
				HttpWebRequest req = (HttpWebRequest) WebRequest.Create("http://localhost:20807/files");
				req.ContentType = "application/json";
				req.Accept = "application/json";
				req.UserAgent = "talvalix";
				req.Method = "POST";
				// With a one-second timeout, an absent listener falls back quickly. GetResponse
				// also throws on error statuses, so any non-success status returns false.
				req.Timeout = 1000;

				using (var streamWriter = new StreamWriter(req.GetRequestStream()))
				{
				    streamWriter.Write(data.ToJson());
				}
				
				// The response body is ignored; only reaching this line counts as success.
				req.GetResponse().Close();
				return true;
			} catch (Exception) {
				return false;
			}
		
		}
		
		private void startApp (string filePath, Dict target) {
			var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true);
			var appKey = key.CreateSubKey("Mitanix");
			string exe = appKey.GetValue("exe_path").ToString();

			Process process = new Process();
			process.StartInfo.FileName = exe;
			// For iden abc and file C:\a b.txt this gives ` --iden abc --file "C:\a b.txt"`. The
			// quotes keep a path with spaces as one argument, while iden is passed unquoted.
			process.StartInfo.Arguments = " --iden " + target["iden"] + " --file \"" + filePath + "\"";
			process.Start();
		}
	}
}
