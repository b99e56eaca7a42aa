/*
 * Keeps the selection of one diagram as four view collections plus a map of the connection point
 * each net was picked by, and re-derives Status from their counts after every change. Click
 * toggles and box selection fill the collections; Delete reads them to remove model objects and
 * prune nets left with fewer than two points. Copy clones the selected model objects into a static
 * CompositeBlock clipboard shared by every instance, and both Paste overloads clone it back into
 * this diagram through the same CopyInto, then select the new views. The static Scaling must be
 * set before any mouse position arrives, because positions are divided by it. Delete and pasting
 * do nothing while CanEdit is false, and both raise Changed after editing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Elrivia.Collections;

namespace Elrivia.Plc
{
    /// <summary>
    /// States of the selection.
    /// </summary>
    public enum SelectionManagerStatus
    {
        /// <summary>
        /// Nothing is selected; UpdateStatus and Cancel return here when every collection is empty.
        /// </summary>
        Idle,
        /// <summary>
        /// Set by UpdateStatus whenever any of the four collections holds an item; Delete acts only
        /// in this state.
        /// </summary>
        ItemsSelected,
        /// <summary>
        /// Set only by InitiateBoxSelection; CompleteBoxSelection, Cancel or any toggle replaces it
        /// through UpdateStatus.
        /// </summary>
        BoxSelectionInProgress
    }

    /// <summary>
    /// Selects the views of one diagram by click or box, and cuts, copies, pastes and deletes the
    /// model objects behind them. The clipboard is shared by all diagrams.
    /// </summary>
    public class SelectionManager
    {
        /// <summary>
        /// Diagram units between the copied items and each further paste without a position.
        /// </summary>
        private const int PasteOffset = 10;
        /// <summary>
        /// Static, so a copy made in one diagram can be pasted into another; stays null until the
        /// first Copy that has something to copy, and both Paste overloads do nothing until then.
        /// </summary>
        private static CompositeBlock clipboard;
        /// <summary>
        /// Number of position-less pastes since the last Copy; Copy resets it to 0, so the first
        /// Paste() lands 10 units right and down from the copied items, the second 20, and so on.
        /// </summary>
        private static int pasteCount;
        private readonly BlockDiagramView view;
        /// <summary>
        /// Used by CopyBlock to find a simple block again in the library by its ID.
        /// </summary>
        private readonly FindSimpleBlockDelegate simpleBlockFinder;
        private readonly BasicCollection<BlockView> selectedBlocks = new BasicCollection<BlockView>();
        private readonly BasicCollection<CommentBoxView> selectedCommentBoxes = new BasicCollection<CommentBoxView>();
        private readonly BasicCollection<InternalConnectorView> selectedConnectors = new BasicCollection<InternalConnectorView>();
        private readonly BasicCollection<NetView> selectedNets = new BasicCollection<NetView>();
        /// <summary>
        /// The connection point whose line a net was selected by, or null when the whole net is
        /// selected.
        /// </summary>
        private readonly Dictionary<NetView, ConnectionPoint> selectedPoints = new Dictionary<NetView, ConnectionPoint>();
        /// <summary>
        /// Start corner of the box, already divided by Scaling into diagram units.
        /// </summary>
        private Point boxStart;
        /// <summary>
        /// Set by PasteAt to the diagram's highest sequence number plus one, then taken and
        /// increased by CopyBlock for each copied block that has a sequence number, including
        /// blocks inside copied composites.
        /// </summary>
        private int nextSequenceNumber;

        public SelectionManager( BlockDiagramView view, FindSimpleBlockDelegate simpleBlockFinder )
        {
            this.view = view;
            this.simpleBlockFinder = simpleBlockFinder;
        }

        public delegate void ChangedEventHandler();

        /// <summary>
        /// Raised when a cut, paste or delete has changed the diagram.
        /// </summary>
        public event ChangedEventHandler Changed;

        /// <summary>
        /// Canvas units per diagram unit; mouse positions are divided by it.
        /// </summary>
        public static double Scaling { get; set; }

        /// <summary>
        /// Derived by UpdateStatus from the collection counts, except between InitiateBoxSelection
        /// and the next selection change.
        /// </summary>
        public SelectionManagerStatus Status { get; private set; }

        /// <summary>
        /// Read-only views of the private collections; only the methods here change them.
        /// </summary>
        public IReadCollection<BlockView> SelectedBlocks => this.selectedBlocks;

        public IReadCollection<CommentBoxView> SelectedCommentBoxes => this.selectedCommentBoxes;

        public IReadCollection<InternalConnectorView> SelectedConnectors => this.selectedConnectors;

        public IReadCollection<NetView> SelectedNets => this.selectedNets;

        /// <summary>
        /// Editing is refused while a simulation runs or a selected comment box is having its text
        /// edited.
        /// </summary>
        private bool CanEdit => !this.view.IsSimulationRunning && !this.selectedCommentBoxes.Any( commentBoxView => commentBoxView.IsTextEditInProgress );

        public void Toggle( BlockView blockView )
        {
            // SetSelected adds or removes the view and returns the new state, which is written
            // back so the view's highlight and the collection always agree.
            blockView.IsSelected = this.SetSelected( this.selectedBlocks, blockView, !this.selectedBlocks.Includes( blockView ) );
        }

        public void Toggle( CommentBoxView commentBoxView )
        {
            commentBoxView.IsSelected = this.SetSelected( this.selectedCommentBoxes, commentBoxView, !this.selectedCommentBoxes.Includes( commentBoxView ) );
        }

        public void Toggle( InternalConnectorView connectorView )
        {
            connectorView.IsSelected = this.SetSelected( this.selectedConnectors, connectorView, !this.selectedConnectors.Includes( connectorView ) );
        }

        public void Toggle( NetView netView )
        {
            this.Toggle( netView, null );
        }

        /// <summary>
        /// Toggles a net selected by one of its lines. Deleting it then removes only that line:
        /// a line to a connection point disconnects that point, the vertical line removes the net.
        /// </summary>
        public void Toggle( NetView netView, NetView.LineView line )
        {
            netView.IsSelected = this.SetSelected( this.selectedNets, netView, !this.selectedNets.Includes( netView ) );
            // A null line or the vertical line selects the whole net (null entry). Any other line
            // is matched to the connection point whose position equals the line's start; if none
            // matches, FirstOrDefault gives null and the whole net counts. The entry is written
            // even when the toggle deselects, but Delete only reads entries for nets still in
            // selectedNets.
            this.selectedPoints[netView] = line == null || line.IsVertical
                ? null
                : netView.Net.ConnectionPoints.FirstOrDefault( point => point.Position.X == line.Start.X && point.Position.Y == line.Start.Y );
        }

        /// <summary>
        /// Clears the selection and ends any box selection.
        /// </summary>
        public void Cancel()
        {
            // Each view is unflagged before the collections are emptied, so no view stays
            // highlighted after the selection is dropped.
            foreach( BlockView blockView in this.selectedBlocks )
            {
                blockView.IsSelected = false;
            }

            foreach( CommentBoxView commentBoxView in this.selectedCommentBoxes )
            {
                commentBoxView.IsSelected = false;
            }

            foreach( InternalConnectorView connectorView in this.selectedConnectors )
            {
                connectorView.IsSelected = false;
            }

            foreach( NetView netView in this.selectedNets )
            {
                netView.IsSelected = false;
            }

            this.selectedBlocks.Clear();
            this.selectedCommentBoxes.Clear();
            this.selectedConnectors.Clear();
            this.selectedNets.Clear();
            this.selectedPoints.Clear();
            // Set directly rather than through UpdateStatus, which also ends a box selection in
            // progress.
            this.Status = SelectionManagerStatus.Idle;
        }

        public void InitiateBoxSelection( Point position )
        {
            // With Scaling 2, a canvas point (100, 40) becomes the diagram point (50, 20).
            this.boxStart = new Point( position.X / Scaling, position.Y / Scaling );
            this.Status = SelectionManagerStatus.BoxSelectionInProgress;
        }

        /// <summary>
        /// Selects every block, internal connector, comment box and net lying wholly inside the box
        /// from the start point to this one.
        /// </summary>
        public void CompleteBoxSelection( Point position )
        {
            // Rect built from two corners encloses both whatever their order, so dragging up or
            // left gives the same box as dragging down or right.
            var box = new Rect( this.boxStart, new Point( position.X / Scaling, position.Y / Scaling ) );

            // Items are added to what is already selected; nothing is deselected here.
            foreach( var blockView in this.view.BlockViews )
            {
                var block = blockView.Block;

                // Contains tests the top-left corner and the corner at width and height, so a
                // block must lie wholly inside.
                if( Contains( box, block.Position, block.Width, block.Height ) )
                {
                    blockView.IsSelected = this.SetSelected( this.selectedBlocks, blockView, true );
                }
            }

            foreach( var connectorView in this.view.InternalConnectorViews )
            {
                var connector = connectorView.Connector;

                // A connector counts as the span from its position to its connection point; both
                // ends must be inside the box.
                if( Contains( box, connector.Position, 0, 0 ) && Contains( box, connector.ConnectionPoint.Position, 0, 0 ) )
                {
                    connectorView.IsSelected = this.SetSelected( this.selectedConnectors, connectorView, true );
                }
            }

            foreach( var commentBoxView in this.view.CommentBoxViews )
            {
                var commentBox = commentBoxView.CommentBox;

                if( Contains( box, commentBox.Position, commentBox.Width, commentBox.Height ) )
                {
                    commentBoxView.IsSelected = this.SetSelected( this.selectedCommentBoxes, commentBoxView, true );
                }
            }

            foreach( var netView in this.view.NetViews )
            {
                var net = netView.Net;

                // A net needs its vertical route inside the box horizontally and every connection
                // point inside; a net with no points passes All and is judged by RouteX alone.
                if( box.Left <= net.RouteX && net.RouteX <= box.Right &&
                    net.ConnectionPoints.All( point => Contains( box, point.Position, 0, 0 ) ) )
                {
                    netView.IsSelected = this.SetSelected( this.selectedNets, netView, true );
                    // A box-selected net is always selected whole, so Delete removes it entirely.
                    this.selectedPoints[netView] = null;
                }
            }

            // Ends the box selection: Status becomes ItemsSelected if anything, including earlier
            // selections, is selected, otherwise Idle.
            this.UpdateStatus();
        }

        public void Cut()
        {
            // The clipboard is filled first; Delete then removes the items only if Status is
            // ItemsSelected and editing is allowed, otherwise the items stay.
            this.Copy();
            this.Delete();
        }

        /// <summary>
        /// Copies the selected blocks, internal connectors and comment boxes, with the nets that
        /// join only them, into the clipboard.
        /// </summary>
        public void Copy()
        {
            // Selected nets alone never replace the clipboard. Nets are copied only as a
            // by-product: every net of the diagram whose points all belong to copied items goes
            // along.
            if( this.selectedBlocks.Count + this.selectedConnectors.Count + this.selectedCommentBoxes.Count > 0 )
            {
                // A fresh composite replaces any earlier clipboard, and the offset count restarts.
                clipboard = new CompositeBlock( "" );
                pasteCount = 0;
                // Offsets of 0 keep the original positions, which both Paste overloads measure
                // from.
                this.CopyInto( clipboard,
                               this.selectedBlocks.Select( blockView => blockView.Block ),
                               this.selectedConnectors.Select( connectorView => connectorView.Connector ),
                               this.selectedCommentBoxes.Select( commentBoxView => commentBoxView.CommentBox ),
                               this.view.CompositeBlock.Nets,
                               0,
                               0 );
            }
        }

        /// <summary>
        /// Pastes the clipboard with its top left corner at the given canvas position.
        /// </summary>
        public void Paste( Point position )
        {
            if( clipboard != null )
            {
                // Nets are left out because they have only a route x; the minimum of the top-left
                // positions gives the corner the paste is aligned by. Copy creates a clipboard
                // only when at least one block, connector or comment box is selected, so Min has
                // values to work on.
                var positions = clipboard.SubBlocks.Select( block => block.Position )
                    .Concat( clipboard.InternalConnectors.Select( connector => connector.Position ) )
                    .Concat( clipboard.CommentBoxes.Select( commentBox => commentBox.Position ) )
                    .ToList();

                // With items at (30, 50) and (40, 20), Scaling 2 and a canvas point (200, 100):
                // the diagram point is (100, 50), the offset (70, 30), so the leftmost item lands
                // at x 100 and the topmost at y 50. The int cast truncates fractions.
                this.PasteAt( (int)( position.X / Scaling ) - positions.Min( item => item.X ),
                              (int)( position.Y / Scaling ) - positions.Min( item => item.Y ) );
            }
        }

        /// <summary>
        /// Pastes the clipboard a little further from the copied items on each paste.
        /// </summary>
        public void Paste()
        {
            if( clipboard != null )
            {
                // Increased before pasting, so each further paste moves another 10 units right and
                // down from the original positions, stacking copies diagonally.
                pasteCount++;
                this.PasteAt( pasteCount * PasteOffset, pasteCount * PasteOffset );
            }
        }

        /// <summary>
        /// Removes the selected items from the diagram. Connection points of removed blocks and
        /// connectors leave their nets, and nets left joining fewer than two points are removed.
        /// </summary>
        public void Delete()
        {
            // Nothing is removed during a box selection, with nothing selected, while a simulation
            // runs or while a selected comment box is being edited.
            if( this.Status != SelectionManagerStatus.ItemsSelected || !this.CanEdit )
            {
                return;
            }

            var diagram = this.view.CompositeBlock;
            var removedPoints = new List<ConnectionPoint>();

            // Nets come first: a net picked by one line gives up only that point, a whole net
            // gives up all its points and so always falls below two and is removed below.
            foreach( NetView netView in this.selectedNets )
            {
                var point = this.selectedPoints[netView];

                removedPoints.AddRange( point != null ? new[] { point } : netView.Net.ConnectionPoints.ToArray() );
            }

            foreach( BlockView blockView in this.selectedBlocks )
            {
                removedPoints.AddRange( blockView.Block.ConnectionPoints );
                // The block's connection points are collected before it leaves the diagram, so the
                // nets joining them can be trimmed afterwards.
                diagram.SubBlocks.Remove( blockView.Block );
            }

            foreach( InternalConnectorView connectorView in this.selectedConnectors )
            {
                removedPoints.Add( connectorView.Connector.ConnectionPoint );
                // The internal connector is removed through its external connector in
                // diagram.Connectors.
                diagram.Connectors.Remove( connectorView.Connector.ExternalConnector );
            }

            foreach( CommentBoxView commentBoxView in this.selectedCommentBoxes )
            {
                diagram.CommentBoxes.Remove( commentBoxView.CommentBox );
            }

            // ToList takes a snapshot because nets are removed from diagram.Nets inside the loop.
            foreach( var net in diagram.Nets.ToList() )
            {
                // Only points that this net actually contains are removed from it.
                foreach( var point in removedPoints.Where( net.ConnectionPoints.Includes ) )
                {
                    net.ConnectionPoints.Remove( point );
                }

                // A net joining A, B and C that loses B keeps A and C and stays; a net joining A
                // and B that loses A is left with B alone, so it is cleared and removed.
                if( net.ConnectionPoints.Count < 2 )
                {
                    net.ConnectionPoints.Clear();
                    diagram.Nets.Remove( net );
                }
            }

            // Cancel unflags the views of the removed items and empties every collection, so no
            // removed item stays selected.
            this.Cancel();
            this.OnChanged();
        }

        private static bool Contains( Rect box, Position position, int width, int height )
        {
            // WPF Rect.Contains includes the edges; with width and height 0 both tests check the
            // same single point.
            return box.Contains( new Point( position.X, position.Y ) ) && box.Contains( new Point( position.X + width, position.Y + height ) );
        }

        private static void CopyValue( PropertyInstantiation from, PropertyInstantiation to )
        {
            // Dispatches on the source's runtime type and casts the target to the same type, so
            // the two lists of properties must match type by index; property kinds not listed here
            // keep the target's own value.
            if( from is RealPropertyInstantiation )
            {
                ( (RealPropertyInstantiation)to ).Value = ( (RealPropertyInstantiation)from ).Value;
            }
            else if( from is StringPropertyInstantiation )
            {
                ( (StringPropertyInstantiation)to ).Value = ( (StringPropertyInstantiation)from ).Value;
            }
            else if( from is SelectionPropertyInstantiation )
            {
                ( (SelectionPropertyInstantiation)to ).Value = ( (SelectionPropertyInstantiation)from ).Value;
            }
            else if( from is TablePropertyInstantiation )
            {
                ( (TablePropertyInstantiation)to ).TableAsString = ( (TablePropertyInstantiation)from ).TableAsString;
            }
            else if( from is InterpolationPropertyInstantiation )
            {
                ( (InterpolationPropertyInstantiation)to ).TableAsString = ( (InterpolationPropertyInstantiation)from ).TableAsString;
            }
        }

        /// <summary>
        /// A connector name not yet used in the diagram: the copied one, or else the lowest free
        /// "In n" or "Out n".
        /// </summary>
        private static string UniqueName( CompositeBlock diagram, Connector connector )
        {
            // Taken once, but CopyInto adds each connector before naming the next, so later names
            // already see earlier copies.
            var names = diagram.InternalConnectors.Select( internalConnector => internalConnector.Name ).ToList();
            var prefix = connector.Direction == SignalDirection.Input ? "In " : "Out ";
            var name = connector.Name;

            // Copying "In 1" where "In 1" and "In 2" exist tries "In 1", then "In 2", and returns
            // "In 3". A name that is free is kept unchanged.
            for( var i = 1; names.Contains( name ); i++ )
            {
                name = prefix + i;
            }

            return name;
        }

        private bool SetSelected<T>( BasicCollection<T> selection, T item, bool selected )
        {
            // An item already present is not added again, so repeated box selections leave no
            // duplicates.
            if( selected && !selection.Includes( item ) )
            {
                selection.Add( item );
            }
            else if( !selected )
            {
                selection.Remove( item );
            }

            // Every add or remove recomputes Status, which also ends a box selection.
            this.UpdateStatus();

            // Returned so callers can write the same value to the view's IsSelected in one
            // statement.
            return selected;
        }

        private void UpdateStatus()
        {
            // Any selected item of any kind, nets included, makes the status ItemsSelected.
            this.Status = this.selectedBlocks.Count + this.selectedCommentBoxes.Count + this.selectedConnectors.Count + this.selectedNets.Count > 0
                ? SelectionManagerStatus.ItemsSelected
                : SelectionManagerStatus.Idle;
        }

        /// <summary>
        /// Adds the clipboard to the diagram moved by the offset and selects what was added.
        /// </summary>
        private void PasteAt( int deltaX, int deltaY )
        {
            if( !this.CanEdit )
            {
                return;
            }

            // Fresh sequence numbers start above every number already in the target diagram, so
            // pasted blocks run after the existing ones.
            this.nextSequenceNumber = this.view.CompositeBlock.MaxSequenceNumber + 1;

            var copies = this.CopyInto( this.view.CompositeBlock,
                                        clipboard.SubBlocks,
                                        clipboard.InternalConnectors,
                                        clipboard.CommentBoxes,
                                        clipboard.Nets,
                                        deltaX,
                                        deltaY );

            // After Cancel the selection holds exactly the pasted items.
            this.Cancel();

            // Views are found by matching their model object against the copies, so a copy with no
            // view in the diagram yet is not selected.
            foreach( var blockView in this.view.BlockViews.Where( item => copies.Contains( item.Block ) ) )
            {
                blockView.IsSelected = this.SetSelected( this.selectedBlocks, blockView, true );
            }

            foreach( var connectorView in this.view.InternalConnectorViews.Where( item => copies.Contains( item.Connector ) ) )
            {
                connectorView.IsSelected = this.SetSelected( this.selectedConnectors, connectorView, true );
            }

            foreach( var commentBoxView in this.view.CommentBoxViews.Where( item => copies.Contains( item.CommentBox ) ) )
            {
                commentBoxView.IsSelected = this.SetSelected( this.selectedCommentBoxes, commentBoxView, true );
            }

            foreach( var netView in this.view.NetViews.Where( item => copies.Contains( item.Net ) ) )
            {
                netView.IsSelected = this.SetSelected( this.selectedNets, netView, true );
                // Pasted nets are selected whole, so deleting right after a paste removes them
                // entirely.
                this.selectedPoints[netView] = null;
            }

            this.OnChanged();
        }

        /// <summary>
        /// Adds copies of the items to the diagram, moved by the offset, with copies of the nets
        /// that join only the copied items. Returns the copies.
        /// </summary>
        private List<object> CopyInto( CompositeBlock diagram,
                                       IEnumerable<BlockInstantiation> blocks,
                                       IEnumerable<InternalConnector> connectors,
                                       IEnumerable<CommentBox> commentBoxes,
                                       IEnumerable<Net> nets,
                                       int deltaX,
                                       int deltaY )
        {
            // Maps each source connection point to its copy; filled while copying connectors and
            // blocks, then used to rebuild the nets.
            var copies = new List<object>();
            var points = new Dictionary<ConnectionPoint, ConnectionPoint>();

            foreach( var connector in connectors )
            {
                var externalConnector = connector.ExternalConnector;

                // The new connector keeps the source's direction and type but takes a name not yet
                // used in the target.
                diagram.Connectors.Add( new Connector( UniqueName( diagram, externalConnector ), externalConnector.Direction, externalConnector.Type ) );

                // The last entry of InternalConnectors is taken as the internal connector this add
                // produced.
                var copy = diagram.InternalConnectors[diagram.InternalConnectors.Count - 1];

                copy.Position = new Position( connector.Position.X + deltaX, connector.Position.Y + deltaY );
                points.Add( connector.ConnectionPoint, copy.ConnectionPoint );
                copies.Add( copy );
            }

            // Copying in sequence order keeps the relative order: blocks numbered 7 and 3 pasted
            // into a diagram whose highest number is 20 become 22 and 21.
            foreach( var block in blocks.OrderBy( item => item.SequenceNumber ) )
            {
                var copy = this.CopyBlock( block, new Position( block.Position.X + deltaX, block.Position.Y + deltaY ) );

                diagram.SubBlocks.Add( copy );

                foreach( var point in block.ConnectionPoints )
                {
                    // The copy's connector is found at the same index as the source connector in
                    // its block, and its point by the same point index; CopyBlock has already set
                    // the point counts, so that index exists.
                    var connector = copy.Block.Connectors[block.Block.Connectors.IndexOf( point.Connector )];

                    points.Add( point, copy.GetConnectionPoint( connector, point.Index ) );
                }

                copies.Add( copy );
            }

            foreach( var commentBox in commentBoxes )
            {
                var copy = new CommentBox( commentBox.Text )
                {
                    Width = commentBox.Width,
                    Height = commentBox.Height,
                    IsBorderVisible = commentBox.IsBorderVisible,
                    Position = new Position( commentBox.Position.X + deltaX, commentBox.Position.Y + deltaY )
                };

                diagram.CommentBoxes.Add( copy );
                copies.Add( copy );
            }

            // A net is copied only if every one of its points was mapped; a net joining copied
            // block A to uncopied block B is left out.
            foreach( var net in nets.Where( item => item.ConnectionPoints.All( points.ContainsKey ) ) )
            {
                var copy = new Net();

                // Nets carry only a route x, so only deltaX applies.
                copy.RouteX = net.RouteX + deltaX;

                foreach( var point in net.ConnectionPoints )
                {
                    // Each point is the copy's own point, so the new net joins only the new items.
                    copy.ConnectionPoints.Add( points[point] );
                }

                diagram.Nets.Add( copy );
                copies.Add( copy );
            }

            return copies;
        }

        /// <summary>
        /// A new placed block like the given one. A simple block is found again in the library by
        /// its ID; a composite block gets a new composite holding copies of its whole diagram.
        /// </summary>
        private BlockInstantiation CopyBlock( BlockInstantiation block, Position position )
        {
            Block copyOf;
            var composite = block.Block as CompositeBlock;

            // Composites are copied deeply: CopyInto, with offset 0, fills the new composite, and
            // nested composites recurse through this method again, using up sequence numbers
            // before the outer block takes its own.
            if( composite != null )
            {
                var compositeCopy = new CompositeBlock( composite.Name ) { Description = composite.Description, PaperSize = composite.PaperSize };

                this.CopyInto( compositeCopy, composite.SubBlocks, composite.InternalConnectors, composite.CommentBoxes, composite.Nets, 0, 0 );
                copyOf = compositeCopy;
            }
            else
            {
                // If the library does not return a block for the ID, the copy refers to the same
                // block as the source.
                copyOf = this.simpleBlockFinder( block.Block.ID ) ?? block.Block;

                // A Modbus block takes its poll slot from the library block when it is placed.
                for( var i = 0; i < block.Properties.Count; i++ )
                {
                    // Runs before the BlockInstantiation below is created from copyOf, which is
                    // the moment the library property's index is taken; properties are matched by
                    // index between the placed block and its library block.
                    if( block.Properties[i] is ReadModbusPropertyInstantiation )
                    {
                        ( (ReadModbusProperty)copyOf.Properties[i] ).CurrentPollIndex = ( (ReadModbusPropertyInstantiation)block.Properties[i] ).CurrentPollCount;
                    }
                    else if( block.Properties[i] is WriteModbusPropertyInstantiation )
                    {
                        ( (WriteModbusProperty)copyOf.Properties[i] ).CurrentPollIndex = ( (WriteModbusPropertyInstantiation)block.Properties[i] ).CurrentPollCount;
                    }
                }
            }

            // The flip is copied at construction; connection point counts and property values
            // follow.
            var copy = new BlockInstantiation( copyOf, position ) { IsFlipped = block.IsFlipped };

            // Point counts are set per connector index before CopyInto maps connection points by
            // index.
            for( var i = 0; i < block.Block.Connectors.Count; i++ )
            {
                copy.SetConnectionPointCount( copy.Block.Connectors[i], block.GetConnectionPointCount( block.Block.Connectors[i] ) );
            }

            // Values are copied after construction, so they replace whatever defaults the new
            // instance started with.
            for( var i = 0; i < block.Properties.Count; i++ )
            {
                CopyValue( block.Properties[i], copy.Properties[i] );
            }

            // Only blocks that use sequence numbers take one, so the counter advances only for
            // them.
            if( copy.HasSequenceNumber )
            {
                copy.SequenceNumber = this.nextSequenceNumber++;
            }

            return copy;
        }

        private void OnChanged()
        {
            // Skipped when no handler has subscribed.
            if( this.Changed != null )
            {
                this.Changed();
            }
        }
    }
}
