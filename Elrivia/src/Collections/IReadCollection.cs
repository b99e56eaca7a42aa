using System.Collections.Generic;

namespace Elrivia.Collections
{
    /// <summary>
    /// Called when an item has been added to a collection
    /// </summary>
    /// <param name="item">the item added</param>
    public delegate void AddedEventHandler<ItemType>(ItemType item);

    /// <summary>
    /// Called when an item has been removed from a collection
    /// </summary>
    /// <param name="item">the item removed</param>
    public delegate void RemovedEventHandler<ItemType>(ItemType item);

    /// <summary>
    /// A collection that can be read and observed but not changed
    /// </summary>
    /// <typeparam name="ItemType">the type of the items in the collection</typeparam>
    public interface IReadCollection<ItemType> : IEnumerable<ItemType>
    {
        #region Collection IO

        /// <summary>
        /// Raised when an item is added to the collection
        /// </summary>
        event AddedEventHandler<ItemType> Added;

        /// <summary>
        /// Raised when an item is removed from the collection
        /// </summary>
        event RemovedEventHandler<ItemType> Removed;

        #endregion

        /// <summary>
        /// The number of items in the collection
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The item at an index
        /// </summary>
        ItemType this[int index] { get; }

        /// <summary>
        /// True if the item is stored in the collection
        /// </summary>
        bool Includes(ItemType item);

        /// <summary>
        /// The index of an item
        /// </summary>
        int IndexOf(ItemType item);
    }
}
