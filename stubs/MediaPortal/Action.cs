// Stand-in for MediaPortal: an action sent to a window.
namespace MediaPortal.GUI.Library
{
    public class Action
    {
        /// <summary>
        /// This stub's ActionType has only three values; MediaPortal's enum has many more actions.
        /// </summary>
        public enum ActionType
        {
            ACTION_INVALID = 0,
            ACTION_SELECT_ITEM = 7,
            ACTION_PREVIOUS_MENU = 10
        }

        private ActionType _wID;

        public ActionType wID
        {
            get { return _wID; }
            set { _wID = value; }
        }

        public Action(ActionType type)
        {
            _wID = type;
        }
    }
}
