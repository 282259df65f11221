using System;
using System.Collections.Generic;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// The plug-in's log that the log window shows, each line with its time.
    /// </summary>
    public class Log
    {
        private static Log _instance = new Log();

        private List<string> _lines = new List<string>();

        public static Log Instance()
        {
            return _instance;
        }

        /// <summary>
        /// A copy of the lines, oldest first.
        /// </summary>
        public List<string> Lines
        {
            get
            {
                lock (_lines)
                {
                    return new List<string>(_lines);
                }
            }
        }

        public void Print(string message)
        {
            lock (_lines)
            {
                _lines.Add(string.Format("{0:HH:mm:ss} {1}", DateTime.Now, message));
            }
        }

        public void Print(Exception ex)
        {
            Print(string.Format("{0}: {1}", ex.GetType().Name, ex.Message));
        }

        public void Clear()
        {
            lock (_lines)
            {
                _lines.Clear();
            }
        }
    }
}
