/*
 * Exception type for this reader, carrying no message or inner exception.
 */
using System;

namespace Tortafen.RSSReader
{
    public class RSSException : Exception
    {
        public RSSException()
            : base()
        {
        }
    }
}
