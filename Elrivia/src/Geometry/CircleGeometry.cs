namespace Elrivia.Geometry
{
    /// <summary>
    /// Circle geometry structure class
    /// </summary>
    public class CircleGeometry
    {
        /// <summary>
        /// Constructor defaults to zero radius origin circle
        /// </summary>
        public CircleGeometry()
            : this(0.0, 0.0, 0.0)
        {
        }

        /// <summary>
        /// Constructor allows main members to be supplied
        /// </summary>
        /// <param name="centreX">the centre x coordinate</param>
        /// <param name="centreY">the centre y coordinate</param>
        /// <param name="radius">the circle radius</param>
        public CircleGeometry(double centreX, double centreY, double radius)
        {
            // Values are stored as given with no checks, so a negative radius is kept. The default
            // constructor gives a zero-radius circle at the origin.
            this.CentreX = centreX;
            this.CentreY = centreY;
            this.Radius = radius;
        }

        /// <summary>
        /// The circle centre x coordinate
        /// </summary>
        public double CentreX { get; set; }

        /// <summary>
        /// The circle centre y coordinate
        /// </summary>
        public double CentreY { get; set; }

        /// <summary>
        /// The circle radius
        /// </summary>
        public double Radius { get; set; }
    }
}
