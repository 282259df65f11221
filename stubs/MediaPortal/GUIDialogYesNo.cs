// Stand-in for MediaPortal: the yes/no dialog; it prints its heading and lines and reads y or n from
// standard input (anything else cancels, which is no).
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    public class GUIDialogYesNo : GUIWindow
    {
        private string _heading = "";
        private string[] _lines = new string[5];
        private bool _confirmed;

        public override int GetID
        {
            get { return (int)Window.WINDOW_DIALOG_YES_NO; }
            set { }
        }

        public bool IsConfirmed
        {
            get { return _confirmed; }
        }

        public void Reset()
        {
            _heading = "";
            _lines = new string[5];
            _confirmed = false;
        }

        public void SetHeading(string heading)
        {
            _heading = heading;
        }

        public void SetLine(int line, string text)
        {
            _lines[line] = text;
        }

        /// <summary>
        /// Which answer has the focus; an answer is still read.
        /// </summary>
        public void SetDefaultToYes(bool yes)
        {
        }

        public void DoModal(int parentId)
        {
            Console.WriteLine("[yes/no] {0}", _heading);
            foreach (string line in _lines)
            {
                if (line != null) Console.WriteLine("  {0}", line);
            }
            string answer = Console.ReadLine();
            _confirmed = answer != null && answer.Trim().ToLower().StartsWith("y");
        }
    }
}
