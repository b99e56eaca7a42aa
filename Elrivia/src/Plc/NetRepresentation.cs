using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using Elrivia.Collections;

namespace Elrivia.Plc
{
    /// <summary>
    /// The line segments that draw a net: a vertical line at the net's RouteX between its highest
    /// and lowest connection point, and a horizontal line from each point to it. The lines are
    /// worked out again whenever the net or one of its points moves.
    /// </summary>
    public class NetRepresentation
    {
        /// <summary>
        /// The represented nets that hold each point. Weak, so the points and nets of a closed
        /// program are not kept.
        /// </summary>
        private static readonly ConditionalWeakTable<ConnectionPoint, List<Net>> pointNets = new ConditionalWeakTable<ConnectionPoint, List<Net>>();
        private readonly BasicCollection<NetView.LineView> lines = new BasicCollection<NetView.LineView>();

        public NetRepresentation( Net net )
        {
            this.Net = net;

            foreach( ConnectionPoint connectionPoint in net.ConnectionPoints )
            {
                this.Attach( connectionPoint );
            }

            net.Changed += changedNet => this.Update();
            net.ConnectionPoints.Added += this.OnConnectionPointAdded;
            net.ConnectionPoints.Removed += this.OnConnectionPointRemoved;
            this.Update();
        }

        public delegate void ChangedEventHandler();

        /// <summary>
        /// The lines have been worked out again.
        /// </summary>
        public event ChangedEventHandler Changed;

        public Net Net { get; }

        /// <summary>
        /// Lines in diagram units.
        /// </summary>
        public IReadCollection<NetView.LineView> Lines => this.lines;

        /// <summary>
        /// True when a net of two or more points joins the point.
        /// </summary>
        internal static bool IsConnected( ConnectionPoint connectionPoint )
        {
            List<Net> nets;

            return pointNets.TryGetValue( connectionPoint, out nets ) && nets.Exists( net => net.ConnectionPoints.Count > 1 );
        }

        private void Attach( ConnectionPoint connectionPoint )
        {
            connectionPoint.PositionChanged += this.OnPointPositionChanged;
            pointNets.GetOrCreateValue( connectionPoint ).Add( this.Net );
        }

        private void OnConnectionPointAdded( ConnectionPoint connectionPoint )
        {
            this.Attach( connectionPoint );
            this.Update();
        }

        private void OnConnectionPointRemoved( ConnectionPoint connectionPoint )
        {
            connectionPoint.PositionChanged -= this.OnPointPositionChanged;
            pointNets.GetOrCreateValue( connectionPoint ).Remove( this.Net );
            this.Update();
        }

        private void OnPointPositionChanged( ConnectionPoint connectionPoint )
        {
            this.Update();
        }

        /// <summary>
        /// Lines of no length (a point already at RouteX, or all points at one height) are left
        /// out.
        /// </summary>
        private void Update()
        {
            var routeX = this.Net.RouteX;
            var top = int.MaxValue;
            var bottom = int.MinValue;

            this.lines.Clear();

            foreach( ConnectionPoint connectionPoint in this.Net.ConnectionPoints )
            {
                var position = connectionPoint.Position;

                top = Math.Min( top, position.Y );
                bottom = Math.Max( bottom, position.Y );

                if( position.X != routeX )
                {
                    this.lines.Add( new NetView.LineView( new Point( position.X, position.Y ), new Point( routeX, position.Y ) ) );
                }
            }

            if( top < bottom )
            {
                this.lines.Add( new NetView.LineView( new Point( routeX, top ), new Point( routeX, bottom ) ) );
            }

            if( this.Changed != null )
            {
                this.Changed();
            }
        }
    }
}
