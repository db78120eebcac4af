using System.Drawing;

namespace Properties {
    /// <summary>
    /// The extension's embedded images. icon16 is a blank placeholder until the menu icon's art
    /// is supplied.
    /// </summary>
    internal static class Resources {
        internal static Bitmap icon16 {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("icon16.png")); }
        }
    }
}
