/*
 * Holds the per-instance data of a table property: a list of integer row values plus min/max
 * limits and a sign flag copied from the property at creation. RowCount resizes the list, SetValue
 * and GetValue work on single rows, and TableAsString converts the whole state to and from one
 * comma-separated string. Each public setter and SetValue call NotifyValueChanged after storing a
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrivia.Plc
{
    /// <summary>
    /// Specific instantiated table
    /// </summary>
    public class TablePropertyInstantiation : PropertyInstantiation
    {
        private int maxValue;
        private int minValue;
        private readonly List<int> values = new List<int>();
        private string signFlag;

        /// <summary>
        /// Create instantiation based on a given table property
        /// </summary>
        /// <param name="property"></param>
        public TablePropertyInstantiation( TableProperty property ) : base( property )
        {
            // Property comes first because the RowCount setter checks against
            // Property.MaxRowCount.
            this.Property = property;
            this.RowCount = property.DefaultRowCount;
            this.MaxValue = property.MaxValue;
            this.MinValue = property.MinValue;
            this.SignFlag = property.SignFlag;
        }

        /// <summary>
        /// Table property that instantiation is based on
        /// </summary>
        public TableProperty Property { get; private set; }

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
                // Valid counts are 0 to Property.MaxRowCount inclusive. Rows are dropped from the
                // end or appended as 0, so going from 4 to 2 rows keeps rows 0 and 1.
                if ( value < 0 || value > this.Property.MaxRowCount )
                    throw new ApplicationException( "Invalid number of rows" );

                while ( this.values.Count > value )
                {
                    this.values.RemoveAt( this.values.Count - 1 );
                }

                while ( this.values.Count < value )
                {
                    this.values.Add( 0 );
                }

                this.NotifyValueChanged();
            }
        }

        public string TableAsString
        {
            get
            {
                // The layout is the count, each row value, then max, min and sign flag: rows 1, 2,
                // 3 with limits 10 and 0 and flag x give "3,1,2,3,10,0,x".
                string output = this.RowCount.ToString();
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
                    // Parsing "3,1,2,3,10,0,x" sets RowCount to 3, values from args[1..3], max
                    // from args[4], min from args[5] and the flag from args[6]. Values are stored
                    // without SetValue's range check, and extra fields are ignored.
                    string[] args = value.Split( ',' );
                    this.RowCount = Convert.ToInt32( args[0] );
                    for ( int i = 0; i < this.RowCount; ++i )
                    {
                        this.values[i] = Convert.ToInt32( args[1 + i] );
                    }
                    this.maxValue = Convert.ToInt32( args[1 + this.RowCount] );
                    this.minValue = Convert.ToInt32( args[2 + this.RowCount] );
                    this.signFlag = args[3 + this.RowCount];
                }
                catch ( Exception )
                {
                    // Every parse, count or length failure becomes this exception. Changes made
                    // before it are kept, and NotifyValueChanged is not called here.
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
        public void SetValue( int row, int value )
        {
            if ( row < 0 || row >= this.RowCount )
                throw new ApplicationException( "Row out of range" );

            // The value must lie within minValue..maxValue inclusive and is checked before
            // writing: with limits 0 and 10, SetValue(0, 11) throws and row 0 keeps its value.
            if ( value < minValue || value > maxValue )
                throw new ApplicationException( "Value out of range" );

            this.values[row] = value;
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
    }
}
