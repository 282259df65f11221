// Stand-in for MediaPortal: a list of a skin. The plug-in's timers fill it from other threads, so it locks.
using System.Collections.Generic;

namespace MediaPortal.GUI.Library
{
    public class GUIListControl : GUIControl
    {
        private List<GUIListItem> _items = new List<GUIListItem>();
        private int _selected;

        /// <summary>
        /// A copy of the rows.
        /// </summary>
        public List<GUIListItem> ListItems
        {
            get
            {
                lock (_items)
                {
                    return new List<GUIListItem>(_items);
                }
            }
        }

        /// <summary>
        /// Setting it keeps it within the rows.
        /// </summary>
        public int SelectedListItemIndex
        {
            get { return _selected; }
            set
            {
                lock (_items)
                {
                    _selected = value >= _items.Count ? _items.Count - 1 : value;
                    if (_selected < 0) _selected = 0;
                }
            }
        }

        /// <summary>
        /// The selected row, or null for an empty list.
        /// </summary>
        public GUIListItem SelectedListItem
        {
            get
            {
                lock (_items)
                {
                    return _selected < _items.Count ? _items[_selected] : null;
                }
            }
        }

        public GUIListControl(int id)
            : base(id)
        {
        }

        public void Add(GUIListItem item)
        {
            lock (_items)
            {
                _items.Add(item);
            }
        }

        public void Clear()
        {
            lock (_items)
            {
                _items.Clear();
            }
        }
    }
}
