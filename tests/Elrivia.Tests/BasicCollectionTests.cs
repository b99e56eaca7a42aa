/*
 * Checks that BasicCollection raises its before and after events in a fixed order around each
 * change to its contents. Observed logs every event together with the item and the Count at that
 * moment, so each expected string shows whether the event fired before or after the item was
 * stored or dropped.
 */
using System.Collections.Generic;
using Elrivia.Collections;
using Xunit;

namespace Elrivia.Tests
{
    public class BasicCollectionTests
    {
        private static BasicCollection<string> Observed( List<string> log )
        {
            var collection = new BasicCollection<string>();
            // The handlers read collection.Count when the event fires. So the number in each log
            // entry shows the state the collection was in at that point.
            collection.BeforeAdded += item => log.Add( "before add " + item + " " + collection.Count );
            collection.Added += item => log.Add( "added " + item + " " + collection.Count );
            collection.BeforeRemoved += item => log.Add( "before remove " + item + " " + collection.Count );
            collection.Removed += item => log.Add( "removed " + item + " " + collection.Count );
            return collection;
        }

        [Fact]
        public void AddRaisesBeforeAddedThenAddedOnceStored()
        {
            var log = new List<string>();
            var collection = Observed( log );

            collection.Add( "a" );

            Assert.Equal( new[] { "before add a 0", "added a 1" }, log );
            Assert.Equal( 0, collection.IndexOf( "a" ) );
        }

        [Fact]
        public void RemoveRaisesBeforeRemovedThenRemovedOnceGone()
        {
            var log = new List<string>();
            var collection = Observed( log );
            collection.Add( "a" );
            // Clearing the log drops the entries made by the setup Add, so only the removal events
            // are compared.
            log.Clear();

            collection.Remove( "a" );

            Assert.Equal( new[] { "before remove a 1", "removed a 0" }, log );
            Assert.False( collection.Includes( "a" ) );
        }

        [Fact]
        public void ClearWarnsOfEveryItemBeforeEmptyingAndReportsInFormerOrder()
        {
            var log = new List<string>();
            var collection = Observed( log );
            collection.Add( "a" );
            collection.Add( "b" );
            log.Clear();

            collection.Clear();

            // Every BeforeRemoved fires while Count is still 2. Only after that do the Removed
            // events fire, once Count is 0. Both runs follow insertion order, a then b.
            Assert.Equal( new[] { "before remove a 2", "before remove b 2", "removed a 0", "removed b 0" }, log );
        }
    }
}
