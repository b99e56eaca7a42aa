/*
 * Exercises a curve property instance in which each row pairs an index with a value. It covers
 * resizing, range checks against the definition's limits, and the comma-separated text that
 * carries the whole table.
 */
using System;
using Elrivia.Plc;
using Xunit;

namespace Elrivia.Tests
{
    public class InterpolationPropertyInstantiationTests
    {
        /// <summary>
        /// Each test starts from a fresh curve that allows up to 4 rows, starts with 2, and refuses
        /// indices and values above 100.
        /// </summary>
        private static InterpolationPropertyInstantiation Curve()
        {
            return new InterpolationPropertyInstantiation( new InterpolationProperty( "Curve" ) { MaxRowCount = 4, DefaultRowCount = 2, MaxValue = 100, SignFlag = "x" } );
        }

        [Fact]
        public void ResizingKeepsLeadingRowsAndAddsZeros()
        {
            InterpolationPropertyInstantiation curve = Curve();
            curve.SetValue( 0, 1, 10 );
            curve.SetValue( 1, 2, 20 );

            // Shrinking to one row drops row 1, so growing back to three refills rows 1 and 2 with
            // zeros instead of restoring 2 and 20.
            curve.RowCount = 1;
            curve.RowCount = 3;

            Assert.Equal( (1, 10, 0, 0), (curve.GetIndex( 0 ), curve.GetValue( 0 ), curve.GetIndex( 1 ), curve.GetValue( 1 )) );
            Assert.Throws<ApplicationException>( () => curve.RowCount = 5 );
        }

        [Fact]
        public void IndexAndValueAreRangeChecked()
        {
            InterpolationPropertyInstantiation curve = Curve();

            Assert.Throws<ApplicationException>( () => curve.SetValue( 0, 101, 10 ) );
            Assert.Throws<ApplicationException>( () => curve.SetValue( 0, 1, 101 ) );
            Assert.Throws<ApplicationException>( () => curve.SetValue( 2, 1, 10 ) );
            // The refused calls left row 0 at its starting zeros.
            Assert.Equal( (0, 0), (curve.GetIndex( 0 ), curve.GetValue( 0 )) );
        }

        [Fact]
        public void StringRoundTrip()
        {
            InterpolationPropertyInstantiation curve = Curve();

            // This is read as row count 2, indices 1 and 4, values 10 and 40, then maximum 90,
            // minimum 1 and sign flag y.
            curve.TableAsString = "2,1,4,10,40,90,1,y";

            Assert.Equal( (4, 40, 90, 1, "y"), (curve.GetIndex( 1 ), curve.GetValue( 1 ), curve.MaxValue, curve.MinValue, curve.SignFlag) );
            Assert.Equal( "2,1,4,10,40,90,1,y", curve.TableAsString );
        }

        [Fact]
        public void BadStringIsRefused()
        {
            // A count of 3 followed by only two fields is refused.
            Assert.Throws<ApplicationException>( () => Curve().TableAsString = "3,1,4" );
        }
    }
}
