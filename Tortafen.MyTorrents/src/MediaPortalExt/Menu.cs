using System.Collections.Generic;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;

namespace Tortafen.MediaPortalExt
{
    /// <summary>
    /// A menu dialog of IMenuItems.
    /// </summary>
    public class Menu
    {
        private List<IMenuItem> _menuItems = new List<IMenuItem>();

        public List<IMenuItem> MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Shows the entries in the menu dialog.
        /// </summary>
        /// <returns>The chosen item, or null when none was chosen</returns>
        public IMenuItem Show(string heading)
        {
            GUIDialogMenu dlg = (GUIDialogMenu)GUIWindowManager.GetWindow((int)GUIWindow.Window.WINDOW_DIALOG_MENU);
            if (dlg == null) return null;
            dlg.Reset();
            dlg.SetHeading(heading);
            foreach (IMenuItem item in _menuItems)
            {
                dlg.Add(item.Label);
            }
            dlg.DoModal(GUIWindowManager.ActiveWindow);
            return dlg.SelectedLabel < 0 ? null : _menuItems[dlg.SelectedLabel];
        }
    }
}
