using System.Collections.Generic;

namespace Tortafen.MyTorrents
{
    /// <summary>
    /// Icon of each key of MyTorrents.xml's config/iconmapping.
    /// </summary>
    public class IconMapping : Dictionary<string, string>
    {
    }
}
