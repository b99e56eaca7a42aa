using System.Collections.Generic;
using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// States of a connection drag.
    /// </summary>
    public enum ConnectionManagerStatus
    {
        Idle,
        ConnectionInProgress
    }

    /// <summary>
    /// Joins connection points into nets: a drag from a connection point or a net line ends on
    /// another connection point or net, and the two are joined into one net of the diagram.
    /// </summary>
    public class ConnectionManager
    {
        private readonly BlockDiagramView view;
        private ConnectionPoint sourcePoint;
        private Net sourceNet;

        public ConnectionManager( BlockDiagramView view )
        {
            this.view = view;
        }

        public delegate void ChangedEventHandler();

        public event ChangedEventHandler Changed;

        /// <summary>
        /// Canvas units per diagram unit.
        /// </summary>
        public static double Scaling { get; set; }

        public ConnectionManagerStatus Status { get; private set; }

        public void Initiate( ConnectionPointView connectionPointView )
        {
            this.Start( connectionPointView.ConnectionPoint, null );
        }

        public void Initiate( NetView netView, NetView.LineView line, Point position )
        {
            this.Start( null, netView.Net );
        }

        public void Complete( ConnectionPointView connectionPointView )
        {
            this.Join( connectionPointView.ConnectionPoint, null );
        }

        public void Complete( NetView netView, NetView.LineView line, Point position )
        {
            this.Join( null, netView.Net );
        }

        public void Abort()
        {
            this.Start( null, null );
        }

        /// <summary>
        /// Remembers where the drag started. No connection starts while a simulation runs.
        /// </summary>
        private void Start( ConnectionPoint point, Net net )
        {
            this.sourcePoint = point;
            this.sourceNet = net;
            this.Status = ( point != null || net != null ) && !this.view.IsSimulationRunning
                ? ConnectionManagerStatus.ConnectionInProgress
                : ConnectionManagerStatus.Idle;
        }

        /// <summary>
        /// Joins the start of the drag with its end. A point already on a net brings its whole net,
        /// so two nets are merged into the end's net; a new net is made when neither end has one.
        /// </summary>
        private void Join( ConnectionPoint targetPoint, Net targetNet )
        {
            var sourcePoint = this.sourcePoint;
            var sourceNet = this.sourceNet ?? this.FindNet( sourcePoint );

            targetNet = targetNet ?? this.FindNet( targetPoint );
            this.Abort();

            if( sourceNet == targetNet && ( sourceNet != null || sourcePoint == targetPoint ) )
            {
                return;
            }

            var points = new List<ConnectionPoint>( PointsOf( sourcePoint, sourceNet ) );

            points.AddRange( PointsOf( targetPoint, targetNet ) );

            var net = targetNet ?? sourceNet;

            if( net == null )
            {
                net = new Net();
                net.RouteX = ( sourcePoint.Position.X + targetPoint.Position.X ) / 2;
            }

            foreach( var point in points )
            {
                if( !net.ConnectionPoints.Includes( point ) )
                {
                    net.ConnectionPoints.Add( point );
                }
            }

            if( targetNet != null && sourceNet != null )
            {
                sourceNet.ConnectionPoints.Clear();
                this.view.CompositeBlock.Nets.Remove( sourceNet );
            }
            else if( targetNet == null && sourceNet == null )
            {
                this.view.CompositeBlock.Nets.Add( net );
            }

            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        private static IEnumerable<ConnectionPoint> PointsOf( ConnectionPoint point, Net net )
        {
            return net != null ? (IEnumerable<ConnectionPoint>)net.ConnectionPoints : new[] { point };
        }

        private Net FindNet( ConnectionPoint point )
        {
            foreach( var net in this.view.CompositeBlock.Nets )
            {
                if( net.ConnectionPoints.Includes( point ) )
                {
                    return net;
                }
            }

            return null;
        }
    }
}
