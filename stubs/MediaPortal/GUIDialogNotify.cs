// Stand-in for MediaPortal: the notify dialog; it prints its heading and text and asks nothing.
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    public class GUIDialogNotify : GUIWindow
    {
        private string _heading = "";
        private string _text = "";

        public override int GetID
        {
            get { return (int)Window.WINDOW_DIALOG_NOTIFY; }
            set { }
        }

        public void Reset()
        {
            _heading = "";
            _text = "";
        }

        public void SetHeading(string heading)
        {
            _heading = heading;
        }

        public void SetText(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Writes one console line and returns at once; MediaPortal's DoModal shows the dialog on
        /// screen and blocks until it closes.
        /// </summary>
        public void DoModal(int parentId)
        {
            Console.WriteLine("[notify] {0}: {1}", _heading, _text);
        }
    }
}
