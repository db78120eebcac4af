// Stand-in for the SharpShell library, which no package registry here serves: only the members
// that the shell extension uses. No COM and no registration; the file browser that loads the
// extension is a host, and ShowMenu does its part (hands over the selection, asks for the menu).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SharpShell.Attributes {
    public enum AssociationType {
        AllFiles
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute {
        public COMServerAssociationAttribute(AssociationType associationType) {
        }
    }
}

namespace SharpShell.SharpContextMenu {
    public abstract class SharpContextMenu {
        protected IEnumerable<string> SelectedItemPaths { get; private set; } = Enumerable.Empty<string>();

        protected abstract bool CanShowMenu();

        protected abstract ContextMenuStrip CreateMenu();

        /// <summary>
        /// What the file browser does on a right-click: hands over the selected paths and asks for
        /// the menu, or gets null when the handler shows none for them.
        /// </summary>
        public ContextMenuStrip ShowMenu(IEnumerable<string> selectedItemPaths) {
            SelectedItemPaths = selectedItemPaths.ToList();
            return CanShowMenu() ? CreateMenu() : null;
        }
    }
}
