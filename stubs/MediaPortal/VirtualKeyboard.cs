// Stand-in for MediaPortal: the keyboard dialog for typed text; it reads a line from standard input (an
// empty line cancels).
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    public class VirtualKeyboard : GUIWindow
    {
        private string _text = "";
        private bool _confirmed;

        public override int GetID
        {
            get { return (int)Window.WINDOW_VIRTUAL_KEYBOARD; }
            set { }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool IsConfirmed
        {
            get { return _confirmed; }
        }

        public void Reset()
        {
            _text = "";
            _confirmed = false;
        }

        public void DoModal(int parentId)
        {
            Console.WriteLine("[keyboard] {0}", _text);
            string line = Console.ReadLine();
            _confirmed = !string.IsNullOrEmpty(line);
            if (_confirmed) _text = line;
        }
    }
}
