namespace Tortafen.MediaPortalExt
{
    /// <summary>
    /// An entry of a Menu and what it does.
    /// </summary>
    public interface IMenuItem
    {
        /// <summary>
        /// Text of the entry in the menu dialog.
        /// </summary>
        string Label { get; }

        void Act();
    }
}
