// Stand-in for MediaPortal: a label of a skin.
namespace MediaPortal.GUI.Library
{
    public class GUILabelControl : GUIControl
    {
        public GUILabelControl(int id)
            : base(id)
        {
        }
    }
}
