/*
 * One setting entry: a Name, an integer Type code, a string Value and an untyped access field. All
 * are plain stored properties with no checks.
 */
using System;

namespace Tortafen.UTorrentEngine
{
    public class UTorrentSettings
    {
        private string _name;
        /// <summary>
        /// Kept as a raw int; no meaning is mapped to it here.
        /// </summary>
        private int _type;
        private string _value;
        private object _access;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public object access
        {
            get { return _access; }
            set { _access = value; }
        }
    }
}
