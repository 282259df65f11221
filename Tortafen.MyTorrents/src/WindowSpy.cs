using MediaPortal.GUI.Library;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Writes each window the host activates to the log.
    /// </summary>
    public class WindowSpy
    {
        public void Start()
        {
            GUIWindowManager.OnActivateWindow += new GUIWindowManager.WindowActivationHandler(WindowActivated);
        }

        private void WindowActivated(int windowId)
        {
            Log.Instance().Print(string.Format("Window {0} activated", windowId));
        }
    }
}
