using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrivia.Collections
{
    /// <summary>
    /// This class implements a basic doubly linked list that also includes event
    /// callbacks from items being added or removed from the list
    /// </summary>
    /// <typeparam name="ItemType">the type of the items in the collection</typeparam>
    public class BasicCollection<ItemType> : IReadWriteCollection<ItemType>
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicCollection()
        {
            items = new List<ItemType>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="initialItems">copy from a read-only collection</param>
        public BasicCollection(IReadCollection<ItemType> initialItems)
        {
            items = new List<ItemType>();
            // Items are copied one by one without raising BeforeAdded or Added, since no handler
            // can be attached before construction ends.
            foreach (ItemType item in initialItems)
            {
                items.Add(item);
            }
        }
       
        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="initialItems">copy from a read-write collection</param>
        public BasicCollection(IReadWriteCollection<ItemType> initialItems)
        {
            items = new List<ItemType>();
            foreach (ItemType item in initialItems)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Copy constructor 
        /// </summary>
        /// <param name="initialItems">copy from an enumeration</param>
        public BasicCollection(IEnumerable<ItemType> initialItems)
        {
            // A null source throws ArgumentNullException from the List constructor.
            items = new List<ItemType>(initialItems);
        }
        #endregion

        #region Public Members

        #region Collection IO

        /// <summary>
        /// Add a callback to be called when an item is added to the collection
        /// </summary>
        public event AddedEventHandler<ItemType> Added;

        /// <summary>
        /// Add a callback to be called when an item is removed from the collection
        /// </summary>
        public event RemovedEventHandler<ItemType> Removed;

        #endregion

        /// <summary>
        /// The number of items in the collection
        /// </summary>
        public int Count { get { return items.Count; } }

        /// <summary>
        /// The index operator with index checking
        /// </summary>
        /// <param name="index">the required index</param>
        /// <returns>the item at this index</returns>
        public ItemType this[int index] { get { return items[index]; } }

        /// <summary>
        /// Allow iteration over the collection
        /// </summary>
        /// <returns>an enumerator for the list</returns>
        public IEnumerator<ItemType> GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>
        /// Allow iteration over the collection (alternative syntax of method above)
        /// </summary>
        /// <returns>an enumerator for the list</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// This function checks if an item is stored in the collection
        /// used when linking input senders to receivers
        /// </summary>
        /// <param name="item">the item that may be stored in the collection</param>
        /// <returns>true if item is in the collection</returns>
        public bool Includes(ItemType item) { return items.Contains(item); }

        /// <summary>
        /// Get the index of an item
        /// </summary>
        /// <param name="item">the item whose index is required</param>
        /// <returns>the item index</returns>
        public int IndexOf(ItemType item) { return items.IndexOf(item); }

        #endregion

        #region Additions to the IReadWriteCollection interface

        /// <summary>
        /// Add a callback to be called before an item is added to the collection
        /// </summary>
        public event AddedEventHandler<ItemType> BeforeAdded;

        /// <summary>
        /// Add a callback to be called before an item is removed from the collection
        /// </summary>
        public event RemovedEventHandler<ItemType> BeforeRemoved;

        /// <summary>
        /// This function allows an item to be added to the collection
        /// of items
        /// </summary>
        /// <param name="item">the item to be added to the collection</param>
        public void Add(ItemType item) 
        {
            // BeforeAdded runs while the item is not yet stored. If a handler throws, the item is
            // not added and Added is not raised.
            if (BeforeAdded != null) { BeforeAdded(item); }
            // Duplicates are allowed, so the same item can be stored more than once.
            items.Add(item);
            // Added runs after insertion, so handlers already see the item through Count, IndexOf
            // and Includes.
            if (Added != null) { Added(item); }
        }

        /// <summary>
        /// This function allows an item to be removed from the collection
        /// </summary>
        /// <param name="item">the item to be removed from the collection</param>
        public void Remove(ItemType item) 
        {
            if (BeforeRemoved != null) { BeforeRemoved(item); }
            // Only the first equal occurrence is removed, using the item's Equals.
            items.Remove(item);
            if (Removed != null) { Removed(item); }
        }


        /// <summary>
        /// This function allows the collection to be emptied
        /// </summary>
        public void Clear() 
        {
            // Every BeforeRemoved call happens before anything is removed. A handler that adds to
            // or removes from this collection here breaks the enumeration with
            // InvalidOperationException.
            foreach (ItemType item in items)
            {
                if (BeforeRemoved != null) { BeforeRemoved(item); }
            }
          
            // The copy lets Removed handlers run after the list is already empty, and lets them
            // change the collection without disturbing the loop below.
            List<ItemType> items_copy = new List<ItemType>(items);
            items.Clear();
            
            foreach (ItemType item in items_copy)
            {
                // Items are reported in their former list order.
                if (Removed != null) { Removed(item); }
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// the list this collection supports
        /// </summary>
        private readonly List<ItemType> items;

        #endregion
    }
}
