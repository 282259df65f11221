// Stand-in for MediaPortal: a button of a skin.
namespace MediaPortal.GUI.Library
{
    public class GUIButtonControl : GUIControl
    {
        public GUIButtonControl(int id)
            : base(id)
        {
        }
    }
}
