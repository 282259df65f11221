// Stand-in for MediaPortal: the #properties that skin labels show.
using System.Collections.Generic;

namespace MediaPortal.GUI.Library
{
    public static class GUIPropertyManager
    {
        private static Dictionary<string, string> _properties = new Dictionary<string, string>();

        public static void SetProperty(string tag, string tagvalue)
        {
            lock (_properties)
            {
                _properties[tag] = tagvalue;
            }
        }

        /// <summary>
        /// The value, or "" for a property never set.
        /// </summary>
        public static string GetProperty(string tag)
        {
            lock (_properties)
            {
                string value;
                return _properties.TryGetValue(tag, out value) ? value : "";
            }
        }
    }
}
