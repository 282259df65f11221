// Stand-in for MediaPortal: the progress dialog; it prints its percentage.
using System;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    public class GUIDialogProgress : GUIWindow
    {
        private int _percentage;

        public override int GetID
        {
            get { return (int)Window.WINDOW_DIALOG_PROGRESS; }
            set { }
        }

        public int Percentage
        {
            get { return _percentage; }
        }

        public void SetPercentage(int percentage)
        {
            _percentage = percentage;
        }

        /// <summary>
        /// Does nothing in this stub; in MediaPortal it shows or hides the dialog's progress bar.
        /// </summary>
        public void ShowProgressBar(bool show)
        {
        }

        /// <summary>
        /// Only prints the percentage here; MediaPortal's Progress redraws the dialog.
        /// </summary>
        public void Progress()
        {
            Console.WriteLine("[progress] {0}%", _percentage);
        }
    }
}
