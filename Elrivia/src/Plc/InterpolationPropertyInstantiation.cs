/*
 * Holds the per-instance data of an interpolation property: a row table where each row pairs an
 * index with a value, plus min/max limits and a sign flag copied from the property at creation.
 * The indexes and values lists are kept at equal length, and RowCount resizes both together.
 * TableAsString turns the whole state into one comma-separated string and back, while SetValue,
 * GetValue and GetIndex work on single rows. Each public setter and SetValue call
 * NotifyValueChanged after storing a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrivia.Plc
{
    /// <summary>
    /// Specific instantiated interpolation
    /// </summary>
    public class InterpolationPropertyInstantiation : PropertyInstantiation
    {
        private int maxValue;
        private int minValue;
        /// <summary>
        /// Parallel lists: row i is (indexes[i], values[i]), and the code below relies on both
        /// having the same count.
        /// </summary>
        private readonly List<int> indexes = new List<int>();
        private readonly List<int> values = new List<int>();
        private string signFlag;

        /// <summary>
        /// Create instantiation based on a given interpolation property
        /// </summary>
        /// <param name="property"></param>
        public InterpolationPropertyInstantiation( InterpolationProperty property ) : base( property )
        {
            // Property must be assigned before RowCount, whose setter reads Property.MaxRowCount.
            // The other defaults are copied, so changing them here leaves the property unchanged.
            this.Property = property;
            this.RowCount = property.DefaultRowCount;
            this.MaxValue = property.MaxValue;
            this.MinValue = property.MinValue;
            this.SignFlag = property.SignFlag;
        }

        /// <summary>
        /// Interpolation property that instantiation is based on
        /// </summary>
        public InterpolationProperty Property { get; private set; }

        /// <summary>
        /// Sign flag
        /// </summary>
        public string SignFlag
        {
            get
            {
                return this.signFlag;
            }
            set
            {
                this.signFlag = value;
                this.NotifyValueChanged();
            }
        }

        /// <summary>
        /// Maximum allowed value
        /// </summary>
        public int MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
                this.NotifyValueChanged();
            }
        }

        /// <summary>
        /// Minimum allowed value
        /// </summary>
        public int MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
                this.NotifyValueChanged();
            }
        }

        /// <summary>
        /// Row count
        /// </summary>
        public int RowCount
        {
            get
            {
                return this.values.Count;
            }
            set
            {
                // Accepted row counts run from 0 to Property.MaxRowCount inclusive. Shrinking
                // drops rows from the end of both lists and growing appends (0, 0) rows, so
                // existing rows keep their data: going from 3 to 5 rows keeps rows 0 to 2 and adds
                // two zero rows.
                if ( value < 0 || value > this.Property.MaxRowCount )
                    throw new ApplicationException( "Invalid number of rows" );

                while ( this.values.Count > value )
                {
                    this.indexes.RemoveAt( this.indexes.Count - 1 );
                    this.values.RemoveAt( this.values.Count - 1 );
                }

                while ( this.values.Count < value )
                {
                    this.values.Add( 0 );
                    this.indexes.Add( 0 );
                }

                this.NotifyValueChanged();
            }
        }

        public string TableAsString
        {
            get
            {
                // The layout is the row count, then every index, then every value, then max, min
                // and sign flag, all joined by commas. Two rows (0, 5) and (10, 7) with limits 100
                // and 0 and flag x give "2,0,10,5,7,100,0,x". A null flag leaves the text ending
                // in a comma.
                string output = this.RowCount.ToString();
                for ( int i = 0; i < this.RowCount; ++i )
                {
                    output = output + "," + this.indexes[i];
                }
                for ( int i = 0; i < this.RowCount; ++i )
                {
                    output = output + "," + this.values[i];
                }
                output = output + "," + this.maxValue;
                output = output + "," + this.minValue;
                output = output + "," + this.signFlag;
                return output;
            }
            set
            {
                try
                {
                    // Reads the same layout back. For "2,0,10,5,7,100,0,x", RowCount becomes 2,
                    // indexes take args[1..2], values take args[3..4], max comes from args[5], min
                    // from args[6] and the flag from args[7]. Parsed numbers are stored without
                    // SetValue's range checks, and fields past the flag are ignored.
                    string[] args = value.Split( ',' );
                    this.RowCount = Convert.ToInt32( args[0] );
                    for ( int i = 0; i < this.RowCount; ++i )
                    {
                        this.indexes[i] = Convert.ToInt32( args[1 + i] );
                    }
                    for ( int i = 0; i < this.RowCount; ++i )
                    {
                        this.values[i] = Convert.ToInt32( args[1 + this.RowCount + i] );
                    }
                    this.maxValue = Convert.ToInt32( args[1 + this.RowCount * 2] );
                    this.minValue = Convert.ToInt32( args[2 + this.RowCount * 2] );
                    this.signFlag = args[3 + this.RowCount * 2];
                }
                catch ( Exception )
                {
                    // Any failure becomes this one exception, whether a bad number, too few fields
                    // or a row count above MaxRowCount. Assignments made before the failure stay
                    // in place, and no final notification is sent.
                    throw new ApplicationException( "Invalid table string" );
                }
                this.NotifyValueChanged();
            }
        }

        /// <summary>
        /// Set value for a given row
        /// </summary>
        /// <param name="row">Row number</param>
        /// <param name="value">Set value</param>
        public void SetValue( int row, int index, int value )
        {
            if ( row < 0 || row >= this.RowCount )
                throw new ApplicationException( "Row out of range" );

            // Both value and index must lie within minValue..maxValue inclusive. All checks run
            // before any write, so a rejected call leaves the row untouched: with limits 0 and
            // 100, SetValue(1, 120, 50) fails on the index.
            if ( value < minValue || value > maxValue )
                throw new ApplicationException( "Value out of range" );

            if ( index < minValue || index > maxValue )
                throw new ApplicationException( "Index out of range" );

            this.values[row] = value;
            this.indexes[row] = index;
            this.NotifyValueChanged();
        }

        /// <summary>
        /// Get value for a given row
        /// </summary>
        /// <param name="row">Row number</param>
        /// <returns>Row value</returns>
        public int GetValue( int row )
        {
            if ( row < 0 || row >= this.RowCount )
                throw new ApplicationException( "Row out of range" );

            return this.values[row];
        }

        public int GetIndex( int row )
        {
            if ( row < 0 || row >= this.RowCount )
                throw new ApplicationException( "Index out of range" );

            return this.indexes[row];
        }
    }
}
