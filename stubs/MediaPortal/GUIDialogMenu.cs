// Stand-in for MediaPortal: the menu dialog; it prints its heading and numbered entries and reads the
// number of the chosen one from standard input (anything else cancels).
using System;
using System.Collections.Generic;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    public class GUIDialogMenu : GUIWindow
    {
        private string _heading = "";
        private List<string> _entries = new List<string>();
        private int _selected = -1;

        public override int GetID
        {
            get { return (int)Window.WINDOW_DIALOG_MENU; }
            set { }
        }

        /// <summary>
        /// Index of the chosen entry, or -1.
        /// </summary>
        public int SelectedLabel
        {
            get { return _selected; }
        }

        /// <summary>
        /// Text of the chosen entry, or null.
        /// </summary>
        public string SelectedLabelText
        {
            get { return _selected < 0 ? null : _entries[_selected]; }
        }

        public void Reset()
        {
            _heading = "";
            _entries.Clear();
            _selected = -1;
        }

        public void SetHeading(string heading)
        {
            _heading = heading;
        }

        public void Add(string entry)
        {
            _entries.Add(entry);
        }

        public void DoModal(int parentId)
        {
            Console.WriteLine("[menu] {0}", _heading);
            for (int i = 0; i < _entries.Count; i++)
            {
                Console.WriteLine("  {0}. {1}", i + 1, _entries[i]);
            }
            int chosen;
            _selected = int.TryParse(Console.ReadLine(), out chosen) && chosen >= 1 && chosen <= _entries.Count ? chosen - 1 : -1;
        }
    }
}
