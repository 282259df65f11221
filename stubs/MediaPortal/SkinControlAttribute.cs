// Stand-in for MediaPortal: marks a window's field that GUIWindow.Load binds to the skin's control of that id.
using System;

namespace MediaPortal.GUI.Library
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SkinControlAttribute : Attribute
    {
        private int _id;

        public int ID
        {
            get { return _id; }
        }

        public SkinControlAttribute(int id)
        {
            _id = id;
        }
    }
}
