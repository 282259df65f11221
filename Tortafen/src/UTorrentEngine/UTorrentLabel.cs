namespace Tortafen.UTorrentEngine
{
    /// <summary>
    /// A label of the client and the number of torrents that carry it.
    /// </summary>
    public class UTorrentLabel
    {
        private string _name;
        private int _count;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }
    }
}
