// Stand-in for MediaPortal: a control of a skin, with the id it has there.
namespace MediaPortal.GUI.Library
{
    public class GUIControl
    {
        private int _id;
        private string _label = "";
        private bool _visible = true;
        private bool _disabled;

        public int GetID
        {
            get { return _id; }
        }
        /// <summary>
        /// Text of the control; a label's text may name #properties.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }

        public GUIControl(int id)
        {
            _id = id;
        }
    }
}
