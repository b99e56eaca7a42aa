namespace Elrivia.Plc
{
    /// <summary>
    /// View of one connection point of a block or an internal connector. A point that receives
    /// its signal from a net (a block input, or the inside end of a composite's output) is an
    /// error while no net joins it.
    /// </summary>
    public class ConnectionPointView : PlcView
    {
        private readonly bool isReceiving;
        private bool isShowingError;

        /// <summary>
        /// isInternal: the point is the inside end of a composite's connector, where the signal
        /// travels the other way.
        /// </summary>
        public ConnectionPointView( ConnectionPoint connectionPoint, bool isInternal )
        {
            this.ConnectionPoint = connectionPoint;
            this.isReceiving = ( connectionPoint.Direction == SignalDirection.Input ) != isInternal;
            connectionPoint.PositionChanged += point => this.OnAppearanceChanged();
        }

        /// <summary>
        /// Canvas units per diagram unit that the connection points are drawn with.
        /// </summary>
        public static double Scaling { get; set; }

        public ConnectionPoint ConnectionPoint { get; }

        /// <summary>
        /// Checks the point when errors are switched on; the result holds until the next
        /// assignment.
        /// </summary>
        public bool ShowError
        {
            set
            {
                this.isShowingError = value && this.isReceiving && !NetRepresentation.IsConnected( this.ConnectionPoint );
                this.OnAppearanceChanged();
            }
        }

        public bool IsShowingError => this.isShowingError;
    }
}
