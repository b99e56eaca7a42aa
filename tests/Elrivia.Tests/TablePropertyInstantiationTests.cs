/*
 * Exercises a single-column table property instance. It covers resizing within the definition's
 * row limit, range checks on rows and values, and the comma-separated text form.
 */
using System;
using Elrivia.Plc;
using Xunit;

namespace Elrivia.Tests
{
    public class TablePropertyInstantiationTests
    {
        private static TablePropertyInstantiation Table()
        {
            // Each test gets a fresh table with 2 rows, room for 5, and values up to 100.
            return new TablePropertyInstantiation( new TableProperty( "Table" ) { MaxRowCount = 5, DefaultRowCount = 2, MaxValue = 100, SignFlag = "x" } );
        }

        [Fact]
        public void ResizingKeepsLeadingRowsAndAddsZeros()
        {
            TablePropertyInstantiation table = Table();
            table.SetValue( 0, 7 );
            table.SetValue( 1, 8 );

            // Shrinking to one row discards the 8, so growing to three rows gives 7, 0, 0.
            table.RowCount = 1;
            table.RowCount = 3;

            Assert.Equal( (7, 0, 0), (table.GetValue( 0 ), table.GetValue( 1 ), table.GetValue( 2 )) );
            Assert.Throws<ApplicationException>( () => table.RowCount = 6 );
        }

        [Fact]
        public void RowsAndValuesAreRangeChecked()
        {
            TablePropertyInstantiation table = Table();

            Assert.Throws<ApplicationException>( () => table.SetValue( 0, 101 ) );
            Assert.Throws<ApplicationException>( () => table.SetValue( 2, 1 ) );
            // A negative row is refused on reads as well as writes.
            Assert.Throws<ApplicationException>( () => table.GetValue( -1 ) );
        }

        [Fact]
        public void StringRoundTrip()
        {
            TablePropertyInstantiation table = Table();

            // This is read as row count 3, values 5, 6 and 7, then maximum 90, minimum 1 and sign
            // flag y.
            table.TableAsString = "3,5,6,7,90,1,y";

            Assert.Equal( (3, 6, 90, 1, "y"), (table.RowCount, table.GetValue( 1 ), table.MaxValue, table.MinValue, table.SignFlag) );
            Assert.Equal( "3,5,6,7,90,1,y", table.TableAsString );
        }

        [Fact]
        public void BadStringIsRefused()
        {
            // The word six in a value field makes the whole string invalid.
            Assert.Throws<ApplicationException>( () => Table().TableAsString = "2,5,six,100,0,x" );
        }
    }
}
