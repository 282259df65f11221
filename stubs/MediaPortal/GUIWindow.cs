// Stand-in for MediaPortal: a window of the host. Load reads a skin file (a window element whose controls
// element holds control elements with a type, an id and a label) and binds each field of the
// window that carries SkinControlAttribute to the control of that id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MediaPortal.GUI.Library
{
    public class GUIWindow
    {
        /// <summary>
        /// Ids of the host's dialogs and of the plug-in's windows.
        /// </summary>
        public enum Window
        {
            WINDOW_INVALID = -1,
            WINDOW_DIALOG_PROGRESS = 101,
            WINDOW_VIRTUAL_KEYBOARD = 1002,
            WINDOW_DIALOG_MENU = 2012,
            WINDOW_MENU = 2012,
            WINDOW_DIALOG_YES_NO = 2100,
            WINDOW_DIALOG_NOTIFY = 2108,
            WINDOW_MYTORRENTS_ALLTORRENTS = 5679,
            WINDOW_MYTORRENTS_ACTIVETORRENTS = 5680,
            WINDOW_MYTORRENTS_DETAILS = 5681,
            WINDOW_MYTORRENTS_SEARCH = 5682,
            WINDOW_MYTORRENTS_RSS = 5683,
            WINDOW_MYTORRENTS_LOG = 5684,
            WINDOW_MYTORRENTS_WATCHLIST = 5685
        }

        private int _windowId = (int)Window.WINDOW_INVALID;
        private string _skinFile;
        private List<GUIControl> _controls = new List<GUIControl>();
        /// <summary>
        /// The parameter the window was activated with, or null.
        /// </summary>
        protected string _loadParameter;

        public virtual int GetID
        {
            get { return _windowId; }
            set { _windowId = value; }
        }

        /// <summary>
        /// The controls of the loaded skin.
        /// </summary>
        public List<GUIControl> Controls
        {
            get { return _controls; }
        }

        public virtual bool Init()
        {
            return true;
        }

        public virtual void DeInit()
        {
        }

        /// <summary>
        /// Loads the skin file of that name from GUIGraphicsContext.Skin; a folder before the name
        /// (with / or \) is passed over.
        /// </summary>
        public bool Load(string skinFileName)
        {
            string name = skinFileName.Substring(Math.Max(skinFileName.LastIndexOf('\\'), skinFileName.LastIndexOf('/')) + 1);
            string path = Path.Combine(GUIGraphicsContext.Skin, name);
            if (!File.Exists(path)) return false;
            XmlDocument skin = new XmlDocument();
            skin.Load(path);
            List<GUIControl> controls = new List<GUIControl>();
            foreach (XmlNode node in skin.SelectNodes("window/controls/control"))
            {
                int id = int.Parse(node.SelectSingleNode("id").InnerText);
                string type = node.SelectSingleNode("type").InnerText;
                GUIControl control = type == "button" ? new GUIButtonControl(id) : type == "listcontrol" ? new GUIListControl(id) : (GUIControl)new GUILabelControl(id);
                XmlNode label = node.SelectSingleNode("label");
                control.Label = label == null ? "" : label.InnerText;
                controls.Add(control);
            }
            for (Type type = GetType(); type != typeof(GUIWindow); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    SkinControlAttribute attribute = (SkinControlAttribute)Attribute.GetCustomAttribute(field, typeof(SkinControlAttribute));
                    GUIControl control = attribute == null ? null : controls.Find(c => c.GetID == attribute.ID);
                    if (control != null && field.FieldType.IsInstanceOfType(control))
                    {
                        field.SetValue(this, control);
                    }
                }
            }
            _controls = controls;
            _skinFile = skinFileName;
            return true;
        }

        /// <summary>
        /// Loads the skin file of the last Load again.
        /// </summary>
        public bool LoadSkin()
        {
            return _skinFile != null && Load(_skinFile);
        }

        public void Restore()
        {
        }

        public GUIControl GetControl(int id)
        {
            return _controls.Find(c => c.GetID == id);
        }

        protected virtual void OnPageLoad()
        {
        }

        protected virtual void OnPageDestroy(int new_windowId)
        {
        }

        protected virtual void OnShowContextMenu()
        {
        }

        protected virtual void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
        }

        /// <summary>
        /// ACTION_PREVIOUS_MENU goes back to the previous window.
        /// </summary>
        public virtual void OnAction(Action action)
        {
            if (action.wID == Action.ActionType.ACTION_PREVIOUS_MENU)
            {
                GUIWindowManager.ShowPreviousWindow();
            }
        }

        internal void PageLoad(string parameter)
        {
            _loadParameter = parameter;
            OnPageLoad();
        }

        internal void PageDestroy(int newWindowId)
        {
            OnPageDestroy(newWindowId);
        }

        internal void ShowContextMenu()
        {
            OnShowContextMenu();
        }

        internal void Click(GUIControl control)
        {
            OnClicked(control.GetID, control, Action.ActionType.ACTION_SELECT_ITEM);
        }
    }
}
