namespace Elrivia.Collections
{
    /// <summary>
    /// A collection that can also be changed, with notice before each change
    /// </summary>
    /// <typeparam name="ItemType">the type of the items in the collection</typeparam>
    public interface IReadWriteCollection<ItemType> : IReadCollection<ItemType>
    {
        /// <summary>
        /// Raised before an item is added to the collection
        /// </summary>
        event AddedEventHandler<ItemType> BeforeAdded;

        /// <summary>
        /// Raised before an item is removed from the collection
        /// </summary>
        event RemovedEventHandler<ItemType> BeforeRemoved;

        /// <summary>
        /// Adds an item to the collection
        /// </summary>
        void Add(ItemType item);

        /// <summary>
        /// Removes an item from the collection
        /// </summary>
        void Remove(ItemType item);

        /// <summary>
        /// Empties the collection
        /// </summary>
        void Clear();
    }
}
