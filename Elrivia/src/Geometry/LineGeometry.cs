namespace Elrivia.Geometry
{
    /// <summary>
    /// Line geometry structure class
    /// </summary>
    public class LineGeometry
    {
        /// <summary>
        /// Line styles include dash or solid
        /// </summary>
        public enum LineStyle { Solid, Dashed };

        /// <summary>
        /// Constructor defaults to zero line with solid line style
        /// </summary>
        public LineGeometry()
            : this(0.0, 0.0, 0.0, 0.0, LineStyle.Solid)
        {
        }

        /// <summary>
        /// Constructor allows main members to be supplied
        /// </summary>
        /// <param name="startX">the line start x coordinate</param>
        /// <param name="startY">the line start y coordinate</param>
        /// <param name="endX">the line end x coordinate</param>
        /// <param name="endY">the line end y coordinate</param>
        public LineGeometry(double startX, double startY, double endX, double endY)
            : this(startX, startY, endX, endY, LineStyle.Solid)
        {
        }


        /// <summary>
        /// Full constructor
        /// </summary>
        /// <param name="startX">the line start x coordinate</param>
        /// <param name="startY">the line start y coordinate</param>
        /// <param name="endX">the line end x coordinate</param>
        /// <param name="endY">the line end y coordinate</param>
        /// <param name="style">the line style</param>
        public LineGeometry(double startX, double startY, double endX, double endY, LineStyle style)
        {
            // Start and end are kept in the order supplied, not normalised, so a line from (1,0)
            // to (0,0) stays reversed. The parameterless constructor yields a zero-length line at
            // the origin.
            this.StartX = startX;
            this.StartY = startY;
            this.EndX = endX;
            this.EndY = endY;
            // Solid is the first enum member, so default(LineStyle) and both shorter constructors
            // give a solid line.
            this.Style = style;
        }    

        /// <summary>
        /// The line start x coordinate
        /// </summary>
        public double StartX { get; set; }

        /// <summary>
        /// The line start y coordinate
        /// </summary>
        public double StartY { get; set; }

        /// <summary>
        /// The line end x coordinate
        /// </summary>
        public double EndX { get; set; }

        /// <summary>
        /// The line end y coordinate
        /// </summary>
        public double EndY { get; set; }

        /// <summary>
        /// The line style
        /// </summary>
        public LineStyle Style { get; set; }
    }
}
