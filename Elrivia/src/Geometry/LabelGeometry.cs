namespace Elrivia.Geometry
{
    /// <summary>
    /// Label geometry structure class
    /// </summary>
    public class LabelGeometry
    {
        /// <summary>
        /// Constructor defaults to an empty origin label of size 10
        /// </summary>
        public LabelGeometry()
            : this(0.0, 0.0, 10.0, "")
        {
        }

        /// <summary>
        /// Constructor allows main members to be supplied
        /// </summary>
        /// <param name="centreX">the text centre x coordinate</param>
        /// <param name="centreY">the text centre y coordinate</param>
        /// <param name="fontSize">the font size using a 10 point origin grid</param>
        /// <param name="text">the text to display</param>
        public LabelGeometry(double centreX, double centreY, double fontSize, string text)
        {
            this.CentreX = centreX;
            this.CentreY = centreY;
            this.FontSize = fontSize;
            // Text is stored as given and may be null if the caller passes null.
            this.Text = text;
            // Property is not a constructor argument and always starts as an empty string, never
            // null. The default constructor also gives empty Text and font size 10 at the origin.
            this.Property = "";
        }    

        /// <summary>
        /// The text centre x coordinate
        /// </summary>
        public double CentreX { get; set; }

        /// <summary>
        /// The text centre y coordinate
        /// </summary>
        public double CentreY { get; set; }

        /// <summary>
        /// The font size using a 10 p origin grid
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// The text to display
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The property label used to track click and dragged dial movements
        /// </summary>
        public string Property { get; set; }
    }
}
