namespace Elrivia.Plc
{
    /// <summary>
    /// View of the inside end of a composite block's connector, with the view of its one
    /// connection point.
    /// </summary>
    public class InternalConnectorView : ConnectableView<InternalConnectorView>
    {
        public InternalConnectorView( InternalConnector connector )
        {
            this.Connector = connector;
            this.ConnectionPoint = new ConnectionPointView( connector.ConnectionPoint, true );
            this.ConnectionPoint.AppearanceChanged += this.OnAppearanceChanged;
        }

        /// <summary>
        /// Canvas units per diagram unit that the internal connectors are drawn with.
        /// </summary>
        public static double Scaling { get; set; }

        public InternalConnector Connector { get; }

        public ConnectionPointView ConnectionPoint { get; }

        /// <summary>
        /// The connector's position in diagram units.
        /// </summary>
        public Position Position => this.Connector.Position;
    }
}
