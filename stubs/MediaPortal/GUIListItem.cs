// Stand-in for MediaPortal: a row of a list control.
namespace MediaPortal.GUI.Library
{
    public class GUIListItem
    {
        private string _label = "";
        private string _label2 = "";
        private string _iconImage = "";
        private object _albumInfoTag;

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }
        public string Label2
        {
            get { return _label2; }
            set { _label2 = value; }
        }
        public string IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; }
        }
        /// <summary>
        /// Any object the plug-in keeps with the row.
        /// </summary>
        public object AlbumInfoTag
        {
            get { return _albumInfoTag; }
            set { _albumInfoTag = value; }
        }

        public GUIListItem()
        {
        }

        public GUIListItem(string label)
        {
            _label = label;
        }
    }
}
