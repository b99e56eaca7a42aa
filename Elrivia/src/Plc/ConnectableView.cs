/*
 * Holds the simulation-running flag of connectable views and relays input from their graphics as
 * events. TView is the deriving view itself, as in BlockView : ConnectableView<BlockView>, so
 * handlers receive the concrete view type without casting. Each Notify method checks for handlers
 * before raising its event, so calling one with no subscribers does nothing.
 */
using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// Base of the views of elements with connection points (blocks and internal connectors): the
    /// simulation state, and the input of their graphic turned into events sent by the view.
    /// </summary>
    public abstract class ConnectableView<TView> : PlcView where TView : ConnectableView<TView>
    {
        /// <summary>
        /// Backing field for IsSimulationRunning, set only through SetAndNotify in that property's
        /// setter.
        /// </summary>
        private bool isSimulationRunning;

        public delegate void MouseDoubleClickedEventHandler( TView view );

        public delegate void MouseButtonEventHandler( TView view, Point clickPosition );

        /// <summary>
        /// Connection events carry the pressed or released connection point's view instead of a
        /// click position, so handlers know which point of the view was used.
        /// </summary>
        public delegate void ConnectionMouseButtonEventHandler( TView view, ConnectionPointView connectionPointView );

        public event MouseDoubleClickedEventHandler MouseDoubleClicked;

        public event MouseButtonEventHandler MouseLeftButtonPressed;

        public event MouseButtonEventHandler MouseLeftButtonReleased;

        public event ConnectionMouseButtonEventHandler ConnectionMouseLeftButtonPressed;

        public event ConnectionMouseButtonEventHandler ConnectionMouseLeftButtonReleased;

        public bool IsSimulationRunning
        {
            get { return this.isSimulationRunning; }
            set { this.SetAndNotify( ref this.isSimulationRunning, value ); }
        }

        /// <summary>
        /// The click position is relative to the view's Position, as the handlers add it to that.
        /// </summary>
        public void NotifyMouseLeftButtonPressed( Point clickPosition )
        {
            if( this.MouseLeftButtonPressed != null )
            {
                // This cast works only when the deriving class names itself as TView; a class
                // declared with another view type as TView would throw InvalidCastException here.
                this.MouseLeftButtonPressed( (TView)this, clickPosition );
            }
        }

        public void NotifyMouseLeftButtonReleased( Point clickPosition )
        {
            if( this.MouseLeftButtonReleased != null )
            {
                this.MouseLeftButtonReleased( (TView)this, clickPosition );
            }
        }

        public void NotifyMouseDoubleClicked()
        {
            if( this.MouseDoubleClicked != null )
            {
                this.MouseDoubleClicked( (TView)this );
            }
        }

        public void NotifyConnectionMouseLeftButtonPressed( ConnectionPointView connectionPointView )
        {
            if( this.ConnectionMouseLeftButtonPressed != null )
            {
                this.ConnectionMouseLeftButtonPressed( (TView)this, connectionPointView );
            }
        }

        public void NotifyConnectionMouseLeftButtonReleased( ConnectionPointView connectionPointView )
        {
            if( this.ConnectionMouseLeftButtonReleased != null )
            {
                this.ConnectionMouseLeftButtonReleased( (TView)this, connectionPointView );
            }
        }
    }
}
