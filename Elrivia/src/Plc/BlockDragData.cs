using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// What a drag from the block library carries: the library entry and where in its graphic it
    /// was grabbed.
    /// </summary>
    public class BlockDragData
    {
        public BlockDragData( BlockLibraryEntry entry, Point grabPosition )
        {
            this.Entry = entry;
            this.GrabPosition = grabPosition;
        }

        public BlockLibraryEntry Entry { get; }

        /// <summary>
        /// The grab point in canvas units, relative to the graphic's origin.
        /// </summary>
        public Point GrabPosition { get; }
    }
}
