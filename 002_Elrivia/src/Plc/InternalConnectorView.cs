using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// View of the inside end of a composite block's connector, with the view of its one
    /// connection point.
    /// </summary>
    public class InternalConnectorView
    {
        private bool isSelected;
        private bool isSimulationRunning;

        public InternalConnectorView( InternalConnector connector )
        {
            this.Connector = connector;
            this.ConnectionPoint = new ConnectionPointView( connector.ConnectionPoint, true );
            this.ConnectionPoint.AppearanceChanged += this.OnAppearanceChanged;
        }

        public delegate void MouseDoubleClickedEventHandler( InternalConnectorView connectorView );

        public delegate void MouseButtonEventHandler( InternalConnectorView connectorView, Point clickPosition );

        public delegate void ConnectionMouseButtonEventHandler( InternalConnectorView connectorView, ConnectionPointView connectionPointView );

        public event AppearanceChangedEventHandler AppearanceChanged;

        public event MouseDoubleClickedEventHandler MouseDoubleClicked;

        public event MouseButtonEventHandler MouseLeftButtonPressed;

        public event MouseButtonEventHandler MouseLeftButtonReleased;

        public event ConnectionMouseButtonEventHandler ConnectionMouseLeftButtonPressed;

        public event ConnectionMouseButtonEventHandler ConnectionMouseLeftButtonReleased;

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

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                this.OnAppearanceChanged();
            }
        }

        public bool IsSimulationRunning
        {
            get { return this.isSimulationRunning; }
            set
            {
                this.isSimulationRunning = value;
                this.OnAppearanceChanged();
            }
        }

        /// <summary>
        /// The click position is relative to the connector's Position, as the handlers add it to
        /// that.
        /// </summary>
        public void NotifyMouseLeftButtonPressed( Point clickPosition )
        {
            if( this.MouseLeftButtonPressed != null )
            {
                this.MouseLeftButtonPressed( this, clickPosition );
            }
        }

        public void NotifyMouseLeftButtonReleased( Point clickPosition )
        {
            if( this.MouseLeftButtonReleased != null )
            {
                this.MouseLeftButtonReleased( this, clickPosition );
            }
        }

        public void NotifyMouseDoubleClicked()
        {
            if( this.MouseDoubleClicked != null )
            {
                this.MouseDoubleClicked( this );
            }
        }

        public void NotifyConnectionMouseLeftButtonPressed( ConnectionPointView connectionPointView )
        {
            if( this.ConnectionMouseLeftButtonPressed != null )
            {
                this.ConnectionMouseLeftButtonPressed( this, connectionPointView );
            }
        }

        public void NotifyConnectionMouseLeftButtonReleased( ConnectionPointView connectionPointView )
        {
            if( this.ConnectionMouseLeftButtonReleased != null )
            {
                this.ConnectionMouseLeftButtonReleased( this, connectionPointView );
            }
        }

        private void OnAppearanceChanged()
        {
            if( this.AppearanceChanged != null )
            {
                this.AppearanceChanged();
            }
        }
    }
}
