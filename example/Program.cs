// Does the file browser's part for the shell extension: hands the selected files to each handler
// that is registered for all files, prints each menu, and clicks the named target in each.
// Usage: Example.exe [--click TARGET] FILE...
using System;
using System.Linq;
using System.Windows.Forms;
using SharpShell.SharpContextMenu;

namespace Example {
    public static class Program {
        public static void Main(string[] args) {
            var click = args.Length > 1 && args[0] == "--click" ? args[1] : null;
            var paths = click == null ? args : args.Skip(2).ToArray();
            var handlers = new SharpContextMenu[] { new ContextMenu.TalvaLix(), new talvalix.TalvaLix() };
            foreach (var handler in handlers) {
                Console.WriteLine(handler.GetType().FullName + ":");
                var menu = handler.ShowMenu(paths);
                Print(menu.Items, "  ");
                var target = menu.Items.OfType<ToolStripMenuItem>()
                    .SelectMany(flyout => flyout.DropDownItems.OfType<ToolStripMenuItem>())
                    .FirstOrDefault(item => item.Text == click);
                if (target != null) {
                    Console.WriteLine("  clicking " + click);
                    target.PerformClick();
                }
            }
        }

        private static void Print(ToolStripItemCollection items, string indent) {
            foreach (ToolStripItem item in items) {
                Console.WriteLine(indent + (item is ToolStripSeparator ? "----" : item.Text) + (item.Image != null ? " [image]" : ""));
                if (item is ToolStripMenuItem flyout) {
                    Print(flyout.DropDownItems, indent + "  ");
                }
            }
        }
    }
}
