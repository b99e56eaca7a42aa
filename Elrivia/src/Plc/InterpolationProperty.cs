using System.Xml.Serialization;

namespace Elrivia.Plc
{
    /// <summary>
    /// Interpolation property type
    /// </summary>
    public class InterpolationProperty : Property
    {
        /// <summary>
        /// Create property with a given name
        /// </summary>
        /// <param name="name">Property name</param>
        public InterpolationProperty( string name ) : base( name )
        {
        }

        /// <summary>
        /// These are template values copied into each InterpolationPropertyInstantiation.
        /// DefaultRowCount above MaxRowCount makes that constructor throw.
        /// </summary>
        public int MinRowCount { get; set; }

        public int MaxRowCount { get; set; }

        public int DefaultRowCount { get; set; }

        public string SignFlag { get; set; }

        public int MaxValue { get; set; }

        public int MinValue { get; set; }
    }
}
