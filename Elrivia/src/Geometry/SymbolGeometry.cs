using System.Collections.Generic;

namespace Elrivia.Geometry
{
    /// <summary>
    /// Symbol geometry structure class containing a list of lines/circles/labels relative
    /// to an origin centre
    /// </summary>
    public class SymbolGeometry
    {
        /// <summary>
        /// Constructor defaults to an empty origin centred symbol
        /// </summary>
        public SymbolGeometry()
        {
            // All three lists start empty rather than null and hold coordinates relative to the
            // symbol's origin centre. The public setters can still replace a list with null.
            Lines = new List<LineGeometry>();
            Circles = new List<CircleGeometry>();
            Labels = new List<LabelGeometry>();
        }

        /// <summary>
        /// The list of lines that constitutes the symbol
        /// </summary>
        public List<LineGeometry> Lines { get; set; }

        /// <summary>
        /// The list of circles that constitutes the symbol
        /// </summary>
        public List<CircleGeometry> Circles { get; set; }

        /// <summary>
        /// The list of labels that constitutes the symbol
        /// </summary>
        public List<LabelGeometry> Labels { get; set; }
    }
}
