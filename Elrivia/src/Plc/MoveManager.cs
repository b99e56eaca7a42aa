using System;
using System.Collections.Generic;
using System.Windows;
using Elrivia.Collections;

namespace Elrivia.Plc
{
    /// <summary>
    /// States of a move. A move is initiated on a press and in progress once the items have
    /// actually moved.
    /// </summary>
    public enum MoveManagerStatus
    {
        Idle,
        MoveInitiated,
        MoveInProgress
    }

    /// <summary>
    /// Moves blocks, internal connectors, comment boxes and the vertical lines of nets in the model,
    /// by a mouse drag or by a fixed step.
    /// </summary>
    public class MoveManager
    {
        private readonly BlockDiagramView view;
        private readonly List<Action<int, int>> movers = new List<Action<int, int>>();
        private Point anchor;
        private int deltaX;
        private int deltaY;

        public MoveManager( BlockDiagramView view )
        {
            this.view = view;
        }

        public delegate void ChangedEventHandler();

        public event ChangedEventHandler Changed;

        /// <summary>
        /// Canvas units per diagram unit; mouse positions are divided by it.
        /// </summary>
        public static double Scaling { get; set; }

        public MoveManagerStatus Status { get; private set; }

        /// <summary>
        /// Starts moving the given items. The position is the press point in diagram units.
        /// </summary>
        public void Initiate( IReadCollection<BlockView> blocks,
                              IReadCollection<InternalConnectorView> connectors,
                              IReadCollection<NetView> nets,
                              IReadCollection<CommentBoxView> commentBoxes,
                              Point position )
        {
            this.Start( blocks, connectors, nets, commentBoxes, position );
        }

        public void Initiate( BlockView blockView, Point position )
        {
            this.Start( new[] { blockView }, new InternalConnectorView[0], new NetView[0], new CommentBoxView[0], position );
        }

        public void Initiate( CommentBoxView commentBoxView, Point position )
        {
            this.Start( new BlockView[0], new InternalConnectorView[0], new NetView[0], new[] { commentBoxView }, position );
        }

        public void Initiate( InternalConnectorView connectorView, Point position )
        {
            this.Start( new BlockView[0], new[] { connectorView }, new NetView[0], new CommentBoxView[0], position );
        }

        /// <summary>
        /// Moves the items so that they follow the mouse from the press point.
        /// </summary>
        public void Update( Point position )
        {
            this.MoveTo( (int)Math.Round( position.X / Scaling - this.anchor.X ),
                         (int)Math.Round( position.Y / Scaling - this.anchor.Y ) );
        }

        /// <summary>
        /// Ends the move; Changed is raised when the items moved.
        /// </summary>
        public void Complete()
        {
            var moved = this.Status == MoveManagerStatus.MoveInProgress && ( this.deltaX != 0 || this.deltaY != 0 );

            this.movers.Clear();
            this.Status = MoveManagerStatus.Idle;

            if( moved && this.Changed != null )
            {
                this.Changed();
            }
        }

        /// <summary>
        /// Moves the items once by delta, in diagram units. The arrow keys that call it move
        /// nothing while a comment box text is being edited.
        /// </summary>
        public void MoveOnce( IReadCollection<BlockView> blocks,
                              IReadCollection<InternalConnectorView> connectors,
                              IReadCollection<NetView> nets,
                              IReadCollection<CommentBoxView> commentBoxes,
                              Point delta )
        {
            if( !this.view.IsCommentBoxEdited )
            {
                this.Start( blocks, connectors, nets, commentBoxes, new Point() );
                this.MoveTo( (int)Math.Round( delta.X ), (int)Math.Round( delta.Y ) );
                this.Complete();
            }
        }

        /// <summary>
        /// Records how to put each item at its start position plus an offset. Nothing moves while a
        /// simulation runs.
        /// </summary>
        private void Start( IEnumerable<BlockView> blocks,
                            IEnumerable<InternalConnectorView> connectors,
                            IEnumerable<NetView> nets,
                            IEnumerable<CommentBoxView> commentBoxes,
                            Point position )
        {
            this.movers.Clear();
            this.anchor = position;
            this.deltaX = 0;
            this.deltaY = 0;
            this.Status = MoveManagerStatus.Idle;

            if( this.view.IsSimulationRunning )
            {
                return;
            }

            foreach( var blockView in blocks )
            {
                var block = blockView.Block;
                var start = new Position( block.Position );

                this.movers.Add( ( x, y ) => block.Position = new Position( start.X + x, start.Y + y ) );
            }

            foreach( var connectorView in connectors )
            {
                var connector = connectorView.Connector;
                var start = new Position( connector.Position );

                this.movers.Add( ( x, y ) => connector.Position = new Position( start.X + x, start.Y + y ) );
            }

            foreach( var netView in nets )
            {
                var net = netView.Net;
                var startX = net.RouteX;

                this.movers.Add( ( x, y ) => net.RouteX = startX + x );
            }

            foreach( var commentBoxView in commentBoxes )
            {
                var commentBox = commentBoxView.CommentBox;
                var start = new Position( commentBox.Position );

                this.movers.Add( ( x, y ) => commentBox.Position = new Position( start.X + x, start.Y + y ) );
            }

            this.Status = MoveManagerStatus.MoveInitiated;
        }

        private void MoveTo( int x, int y )
        {
            if( this.Status != MoveManagerStatus.Idle && ( x != this.deltaX || y != this.deltaY ) )
            {
                this.deltaX = x;
                this.deltaY = y;
                this.Status = MoveManagerStatus.MoveInProgress;

                foreach( var mover in this.movers )
                {
                    mover( x, y );
                }
            }
        }
    }
}
