/*
 * Named list of UTorrentLabel items that adds no members to List.
 */
using System.Collections.Generic;

namespace Tortafen.UTorrentEngine
{
    public class UTorrentLabelList : List<UTorrentLabel>
    {
    }
}
