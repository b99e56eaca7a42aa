using System;
using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// States of a net line drag.
    /// </summary>
    public enum NetManagerStatus
    {
        Idle,
        MoveInitiated,
        MoveInProgress
    }

    /// <summary>
    /// Drags the vertical line of a net sideways, which changes the net's RouteX.
    /// </summary>
    public class NetManager
    {
        private readonly BlockDiagramView view;
        private Net net;
        private int startRouteX;
        private double startX;

        public NetManager( BlockDiagramView view )
        {
            this.view = view;
        }

        public delegate void ChangedEventHandler();

        public event ChangedEventHandler Changed;

        /// <summary>
        /// Canvas units per diagram unit; mouse positions are divided by it.
        /// </summary>
        public static double Scaling { get; set; }

        public NetManagerStatus Status { get; private set; }

        /// <summary>
        /// Starts a drag when the pressed line is the vertical one; horizontal lines end on
        /// connection points and stay where they are. Nothing moves while a simulation runs.
        /// </summary>
        public void Initiate( NetView netView, NetView.LineView line, Point position )
        {
            if( line.IsVertical && !this.view.IsSimulationRunning )
            {
                this.net = netView.Net;
                this.startRouteX = this.net.RouteX;
                this.startX = position.X / Scaling;
                this.Status = NetManagerStatus.MoveInitiated;
            }
        }

        public void Update( Point position )
        {
            var routeX = this.startRouteX + (int)Math.Round( position.X / Scaling - this.startX );

            if( routeX != this.net.RouteX )
            {
                this.net.RouteX = routeX;
                this.Status = NetManagerStatus.MoveInProgress;
            }
        }

        /// <summary>
        /// Ends the drag; Changed is raised only when the line ended somewhere else.
        /// </summary>
        public void Complete()
        {
            var moved = this.net != null && this.net.RouteX != this.startRouteX;

            this.net = null;
            this.Status = NetManagerStatus.Idle;

            if( moved && this.Changed != null )
            {
                this.Changed();
            }
        }
    }
}
