// Stand-in for the Mitanix desktop app, which is not part of this project. Given a targets file, it
// stores the targets and its own path where the shell extension reads them, then takes the files
// that the menu posts to http://localhost:20807/files and prints each body until it is stopped.
// Started with other arguments, as the menu starts the app when the post fails, it prints them.
using System;
using System.IO;
using System.Net;

namespace DesktopApp {
    public static class Program {
        public static void Main(string[] args) {
            if (args.Length != 1) {
                Console.WriteLine("started with: [" + string.Join("] [", args) + "]");
                return;
            }
            var targets = File.ReadAllText(args[0]);
            var self = typeof(Program).Assembly.Location;
            Library.RegistryDir.Set("ContextMenu", targets);
            Library.RegistryDir.Set("talvalix", targets);
            Library.RegistryDir.Set("ExePath", self);
            Library.RegistryDir.Set("exe_path", self);
            // Mono's registry writes its file a few seconds later; the menus read it at once.
            Library.RegistryDir.Get().Flush();

            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:20807/files/");
            listener.Start();
            Console.WriteLine("listening on http://localhost:20807/files");
            while (true) {
                var context = listener.GetContext();
                using (var reader = new StreamReader(context.Request.InputStream)) {
                    Console.WriteLine("received: " + reader.ReadToEnd());
                }
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
