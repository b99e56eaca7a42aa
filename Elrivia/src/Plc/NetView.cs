using System.Windows;
using Elrivia.Collections;

namespace Elrivia.Plc
{
    /// <summary>
    /// View of one net: its lines, its display state, and the input of its graphic turned into
    /// events that name the line that was hit.
    /// </summary>
    public class NetView : PlcView
    {
        private readonly NetRepresentation netRepresentation;
        private bool isSimulationRunning;

        public NetView( NetRepresentation netRepresentation )
        {
            this.netRepresentation = netRepresentation;
            netRepresentation.Changed += this.OnAppearanceChanged;
        }

        public delegate void MouseEventHandler( NetView netView, LineView line, Point position );

        public event MouseEventHandler MouseLeftButtonPressed;

        public event MouseEventHandler MouseLeftButtonReleased;

        public event MouseEventHandler MouseDoubleClicked;

        /// <summary>
        /// Canvas units per diagram unit that the nets are drawn with.
        /// </summary>
        public static double Scaling { get; set; }

        public Net Net => this.netRepresentation.Net;

        /// <summary>
        /// The net's lines in diagram units, rebuilt whenever the net or one of its points moves.
        /// </summary>
        public IReadCollection<LineView> Lines => this.netRepresentation.Lines;

        public bool IsSimulationRunning
        {
            get { return this.isSimulationRunning; }
            set { this.SetAndNotify( ref this.isSimulationRunning, value ); }
        }

        /// <summary>
        /// The position is in canvas coordinates.
        /// </summary>
        public void NotifyMouseLeftButtonPressed( LineView line, Point position )
        {
            if( this.MouseLeftButtonPressed != null )
            {
                this.MouseLeftButtonPressed( this, line, position );
            }
        }

        public void NotifyMouseLeftButtonReleased( LineView line, Point position )
        {
            if( this.MouseLeftButtonReleased != null )
            {
                this.MouseLeftButtonReleased( this, line, position );
            }
        }

        public void NotifyMouseDoubleClicked( LineView line, Point position )
        {
            if( this.MouseDoubleClicked != null )
            {
                this.MouseDoubleClicked( this, line, position );
            }
        }

        /// <summary>
        /// One straight line of a net, from Start to End in diagram units.
        /// </summary>
        public class LineView
        {
            internal LineView( Point start, Point end )
            {
                this.Start = start;
                this.End = end;
            }

            public Point Start { get; }

            public Point End { get; }

            public bool IsVertical => this.Start.X == this.End.X;
        }
    }
}
