// Stand-in for MediaPortal: the host's windows, the active one and the way back.
using System.Collections.Generic;

namespace MediaPortal.GUI.Library
{
    public static class GUIWindowManager
    {
        public delegate void WindowActivationHandler(int windowId);

        /// <summary>
        /// Raised when a window becomes the active one, before its page loads.
        /// </summary>
        public static event WindowActivationHandler OnActivateWindow;

        private static Dictionary<int, GUIWindow> _windows = new Dictionary<int, GUIWindow>();
        private static Stack<int> _previous = new Stack<int>();
        private static int _activeWindow = (int)GUIWindow.Window.WINDOW_INVALID;

        public static int ActiveWindow
        {
            get { return _activeWindow; }
        }

        public static void Add(ref GUIWindow window)
        {
            _windows[window.GetID] = window;
        }

        /// <summary>
        /// The window of that id, or null when none was added.
        /// </summary>
        public static GUIWindow GetWindow(int windowId)
        {
            GUIWindow window;
            return _windows.TryGetValue(windowId, out window) ? window : null;
        }

        public static void ActivateWindow(int windowId)
        {
            ActivateWindow(windowId, null);
        }

        /// <summary>
        /// Ends the page of the active window, remembers it for ShowPreviousWindow and loads the
        /// page of the new one with the parameter.
        /// </summary>
        public static void ActivateWindow(int windowId, string loadParameter)
        {
            Activate(windowId, loadParameter, true);
        }

        public static void ShowPreviousWindow()
        {
            if (_previous.Count > 0)
            {
                Activate(_previous.Pop(), null, false);
            }
        }

        private static void Activate(int windowId, string loadParameter, bool remember)
        {
            GUIWindow window = GetWindow(windowId);
            if (window == null) return;
            GUIWindow active = GetWindow(_activeWindow);
            if (active != null)
            {
                active.PageDestroy(windowId);
                if (remember) _previous.Push(_activeWindow);
            }
            _activeWindow = windowId;
            if (OnActivateWindow != null)
            {
                OnActivateWindow(windowId);
            }
            window.PageLoad(loadParameter);
        }

        /// <summary>
        /// Forgets every window, as a new start of the host.
        /// </summary>
        internal static void Reset()
        {
            _windows.Clear();
            _previous.Clear();
            _activeWindow = (int)GUIWindow.Window.WINDOW_INVALID;
            OnActivateWindow = null;
        }
    }
}
