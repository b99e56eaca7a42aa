/*
 * Keeps a view-side mirror of one composite block's diagram. It builds a view for each sub-block,
 * net, internal connector and comment box, and keeps those lists in step through the model
 * collections' Added and Removed events. Each composite sub-block also gets its own nested
 * BlockDiagramView. Mouse and keyboard notifications from the hosting control go to four managers
 * (connection, move, net and selection), whose Changed events are re-raised here. A static Scaling
 * value converts between screen points and integer model positions and is pushed to the managers
 * and view types. Zoom, pan requests, paper size, error display, find results and simulation state
 * are tracked here and reported through events, and sub-diagram events are forwarded up the tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Elrivia.Collections;
using Elrivia.OptiToolsStudio;
using Elrivia.OptiToolsStudio.Resources.StringResources;

namespace Elrivia.Plc
{
    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
                      Justification = "Class is specified by detailed design" )]
    public class BlockDiagramView
    {
        /// <summary>
        /// Lower clamp for ZoomOut. Starting from 1 with ZoomScale 0.9, eleven zoom-outs give about
        /// 0.314, and the twelfth would give 0.282, which is raised to 0.3.
        /// </summary>
        private const double MinZoomFactor = 0.3;
        /// <summary>
        /// Upper clamp for ZoomIn. Starting from 1, six zoom-ins give 1/0.9^6 ≈ 1.88, and the
        /// seventh would give about 2.09, which is cut back to 2.
        /// </summary>
        private const double MaxZoomFactor = 2;
        /// <summary>
        /// Per-step zoom ratio. ZoomIn divides by it and ZoomOut multiplies by it, so one step in
        /// followed by one step out returns to the same factor unless a clamp intervened.
        /// </summary>
        private const double ZoomScale = 0.9;
        /// <summary>
        /// Multiplier applied to the paper dimensions in CalculatePaperSize; for example, A4
        /// portrait 210 × 297 becomes 840 × 1188.
        /// </summary>
        private const double PaperScale = 4;
        private const double PaperMargin = 20;
        /// <summary>
        /// Offset used for each arrow-key press in NotifyKeyPressed. It is passed unscaled to
        /// MoveManager.MoveOnce, in the same units as the mouse positions that managers receive.
        /// </summary>
        private const double KeyboardMoveDistance = 5.0;
        /// <summary>
        /// Shared by every BlockDiagramView. It is written only through the static Scaling setter,
        /// and model positions are computed by dividing screen points by it.
        /// </summary>
        private static double scaling;
        /// <summary>
        /// The order of this list matters: OnRequestBringBlockToFront moves a view to the end of it
        /// and then raises BlockOrderChanged.
        /// </summary>
        private readonly BasicCollection<BlockView> blockViews = new BasicCollection<BlockView>();
        private readonly BasicCollection<CommentBoxView> commentBoxViews = new BasicCollection<CommentBoxView>();
        private readonly BasicCollection<InternalConnectorView> internalConnectorViews = new BasicCollection<InternalConnectorView>();
        /// <summary>
        /// Set by FindBlocks to true when this diagram or any sub-diagram below it holds a block
        /// marked as found.
        /// </summary>
        private bool containsFoundBlocks;
        /// <summary>
        /// Recomputed by CheckForErrorsInDiagram after error flags change on block views or
        /// connector points.
        /// </summary>
        private bool isShowingError;
        private bool isSimulationRunning;
        /// <summary>
        /// Handed to each BlockView when it is created and again whenever the LinkLabelManager
        /// property is replaced.
        /// </summary>
        private LinkLabelManager linkLabelManager = new LinkLabelManager();
        /// <summary>
        /// True between NotifyMouseEntered and NotifyMouseLeft. It decides whether a paste lands at
        /// the last mouse position or wherever SelectionManager places it by default.
        /// </summary>
        private bool mouseInDiagram;
        /// <summary>
        /// Last point passed to NotifyMouseMoved. Its only use here is as the paste target.
        /// </summary>
        private Point mousePosition;
        /// <summary>
        /// Set to true by the preview press. Every item press or double-click handler resets it to
        /// false. NotifyLeftMouseButtonPressed then acts only if it is still true, so a press on a
        /// block, net, connector or comment box does not also start a box selection. This relies on
        /// the host calling the preview first, then the item handlers, then
        /// NotifyLeftMouseButtonPressed.
        /// </summary>
        private bool mousePressedOnBlankArea;
        /// <summary>
        /// Set by a double-click on a net and cleared on every net press. On release it chooses
        /// between selecting the whole net and selecting only the clicked line.
        /// </summary>
        private bool netDoubleClicked;
        private readonly BasicCollection<NetView> netViews = new BasicCollection<NetView>();
        /// <summary>
        /// Passed to SelectionManager and to each nested sub-diagram, so the whole tree uses one
        /// finder.
        /// </summary>
        private readonly FindSimpleBlockDelegate simpleBlockFinder;
        /// <summary>
        /// Holds one nested diagram per composite sub-block. Entries are matched back to their
        /// block by CompositeBlock reference in RemoveBlockView.
        /// </summary>
        private readonly BasicCollection<BlockDiagramView> subDiagrams = new BasicCollection<BlockDiagramView>();
        /// <summary>
        /// Passed into each BlockView constructor and to nested sub-diagrams.
        /// </summary>
        private readonly FindSourceDescriptionDelegate sourceDescriptionFinder;
        private bool showErrors;
        private UserParameterManager userParameterManager = new UserParameterManager();
        /// <summary>
        /// Starts at 1 and is kept within MinZoomFactor..MaxZoomFactor by ZoomIn and ZoomOut.
        /// </summary>
        private double zoomFactor = 1;


        /// <summary>
        /// Builds views for everything already in the model, then computes the paper size, then
        /// creates the managers, which receive this diagram. The model's Added and Removed events
        /// are subscribed only after the initial views exist, so existing items are not added
        /// twice. Creating a view for a composite sub-block constructs a nested BlockDiagramView,
        /// so the whole tree below is built here. Sub-diagrams made during construction are not
        /// announced through SubDiagramViewAdded, because no handler can be attached yet; callers
        /// must read SubDiagrams instead.
        /// </summary>
        public BlockDiagramView(
            CompositeBlock compositeBlock,
            DiagramType diagramType,
            FindSimpleBlockDelegate simpleBlockFinder,
            FindSourceDescriptionDelegate sourceDescriptionFinder )
        {
            this.CompositeBlock = compositeBlock;
            this.simpleBlockFinder = simpleBlockFinder;
            this.DiagramType = diagramType;
            this.sourceDescriptionFinder = sourceDescriptionFinder;
            this.TitleBlockView = new TitleBlockView( this );

            foreach( var block in compositeBlock.SubBlocks )
            {
                this.CreateBlockView( block );
            }

            foreach( var net in compositeBlock.Nets )
            {
                this.CreateNetView( net );
            }

            foreach( var connector in compositeBlock.InternalConnectors )
            {
                this.CreateInternalConnectorView( connector );
            }

            foreach( var commentBox in compositeBlock.CommentBoxes )
            {
                this.CreateCommentBoxView( commentBox );
            }

            // Must run before anything reads PaperWidth or PaperHeight. OnPaperChanged repeats it
            // when the model's paper changes.
            this.CalculatePaperSize();

            this.ConnectionManager = new ConnectionManager( this );
            this.MoveManager = new MoveManager( this );
            this.NetManager = new NetManager( this );
            this.SelectionManager = new SelectionManager( this, simpleBlockFinder );
            
            // Each manager edit is reported to the diagram's own Changed subscribers through
            // OnChanged.
            this.ConnectionManager.Changed +=this.OnChanged;
            this.MoveManager.Changed       +=this.OnChanged;
            this.NetManager.Changed        +=this.OnChanged;

            this.SelectionManager.Changed +=this.OnChanged;
            // Selection changes are also reported as BlockCompositionChanged.
            // CreateBlockFromDragData raises that event as well.
            this.SelectionManager.Changed +=this.OnBlockCompositionChanged;

            // From here on, the view lists follow the model: each Added or Removed notification
            // creates or drops the matching view.
            compositeBlock.SubBlocks.Added         += this.OnSubBlockAdded;
            compositeBlock.SubBlocks.Removed       += this.OnSubBlockRemoved;
            compositeBlock.Nets.Added              += this.OnNetsAdded;
            compositeBlock.Nets.Removed            += this.OnNetsRemoved;
            compositeBlock.InternalConnectors.Added   += this.OnInternalConnectorAdded;
            compositeBlock.InternalConnectors.Removed += this.OnInternalConnectorRemoved;
            compositeBlock.CommentBoxes.Added      += this.OnCommentBoxAdded;
            compositeBlock.CommentBoxes.Removed    += this.OnCommentBoxRemoved;
            compositeBlock.NameChanged             += this.OnNameChanged;
            // For Sheet diagrams, OnDescriptionChanged copies the block's description into its
            // name.
            compositeBlock.DescriptionChanged +=this.OnDescriptionChanged;
            compositeBlock.PaperChanged            += this.OnPaperChanged;
        }

        public CompositeBlock CompositeBlock { get; }

        public TitleBlockView TitleBlockView { get; }

        /// <summary>
        /// Read-only access to the internal lists. Only the model event handlers and bring-to-front
        /// change them.
        /// </summary>
        public IReadCollection<BlockView> BlockViews => this.blockViews;

        public IReadCollection<InternalConnectorView> InternalConnectorViews => this.internalConnectorViews;

        public IReadCollection<NetView> NetViews => this.netViews;

        public IReadCollection<BlockDiagramView> SubDiagrams => this.subDiagrams;

        public IReadCollection<CommentBoxView> CommentBoxViews => this.commentBoxViews;

        /// <summary>
        /// Reads and writes go straight to the model. The diagram's own NameChanged event is raised
        /// only from the model's NameChanged handler.
        /// </summary>
        public string Name
        {
            get { return this.CompositeBlock.Name; }
            set { this.CompositeBlock.Name = value; }
        }

        /// <summary>
        /// Nested diagrams created in CreateBlockView always receive DiagramType.CompositeBlock.
        /// Only Sheet diagrams copy description changes into the name.
        /// </summary>
        public DiagramType DiagramType { get; set; }

        /// <summary>
        /// Acts only on a real change. It first cancels the current selection, then pushes the flag
        /// to every net, block and internal connector view (comment boxes are left alone), and
        /// raises SimulationStateChanged last. Nested sub-diagrams are not updated from here.
        /// </summary>
        public bool IsSimulationRunning
        {
            get { return this.isSimulationRunning; }
            set
            {
                if( value != this.isSimulationRunning )
                {
                    this.isSimulationRunning = value;
                    this.SelectionManager.Cancel();

                    foreach( NetView netView in this.netViews )
                    {
                        netView.IsSimulationRunning = this.isSimulationRunning;
                    }

                    foreach( BlockView blockView in this.blockViews )
                    {
                        blockView.IsSimulationRunning = this.isSimulationRunning;
                    }

                    foreach( InternalConnectorView internalConnectorView in this.internalConnectorViews )
                    {
                        internalConnectorView.IsSimulationRunning = this.isSimulationRunning;
                    }

                    if( this.SimulationStateChanged != null )
                    {
                        this.SimulationStateChanged( this, this.isSimulationRunning );
                    }
                }
            }
        }

        public ConnectionManager ConnectionManager { get; }

        public MoveManager MoveManager { get; }

        public NetManager NetManager { get; }

        public SelectionManager SelectionManager { get; }
        /// <summary>
        /// Optional factory used by CreatePrintPage. When it is left null, CreatePrintPage returns
        /// null.
        /// </summary>
        public CreatePrintablePageDelegate CreatePrintablePage { get; set; }

        /// <summary>
        /// Stores the shared factor and copies it into the static Scaling of nine types: the four
        /// managers, BlockView, CommentBoxView, InternalConnectorView, NetView and
        /// ConnectionPointView. It must be set before blocks or comment boxes are created from
        /// screen points, because those positions are divided by it; with Scaling 2, a screen point
        /// (240, 100) becomes model position (120, 50).
        /// </summary>
        public static double Scaling
        {
            get { return scaling; }
            set
            {
                scaling = value;

                ConnectionManager.Scaling = scaling;
                MoveManager.Scaling = scaling;
                NetManager.Scaling = scaling;
                SelectionManager.Scaling = scaling;
                BlockView.Scaling = scaling;
                CommentBoxView.Scaling = scaling;
                InternalConnectorView.Scaling = scaling;
                NetView.Scaling = scaling;
                ConnectionPointView.Scaling = scaling;
            }
        }

        /// <summary>
        /// Delegates to the model. PaperWidth and PaperHeight are recomputed when the model raises
        /// PaperChanged, not by this setter.
        /// </summary>
        public PaperSizes PaperSize
        {
            get { return this.CompositeBlock.PaperSize; }
            set { this.CompositeBlock.PaperSize = value; }
        }

        /// <summary>
        /// Written only by CalculatePaperSize: paper size in millimetres times PaperScale.
        /// </summary>
        public double PaperWidth { get; private set; }
        
        public double PaperHeight { get; private set;}

        /// <summary>
        /// The private setter raises ZoomChanged only when the value actually changes. ZoomIn and
        /// ZoomOut write the field directly, so they raise ZoomChanged even when a clamp leaves the
        /// value as it was.
        /// </summary>
        public double ZoomFactor
        {
            get { return this.zoomFactor; }
            private set
            {
                if( value != this.zoomFactor )
                {
                    this.zoomFactor = value;

                    if( this.ZoomChanged != null )
                    {
                        this.ZoomChanged( this );
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the manager also updates every existing block view. Views created later pick
        /// it up in CreateBlockView. Nested sub-diagrams keep their own instance.
        /// </summary>
        public LinkLabelManager LinkLabelManager
        {
            get { return this.linkLabelManager; }
            set
            {
                this.linkLabelManager = value;

                foreach( BlockView blockView in this.blockViews )
                {
                    blockView.LinkLabelManager = this.linkLabelManager;
                }
            }
        }

        /// <summary>
        /// Same propagation as LinkLabelManager: existing block views are updated now, and new ones
        /// receive it when created. Sub-diagrams are not touched.
        /// </summary>
        public UserParameterManager UserParameterManager
        {
            get { return this.userParameterManager; }
            set
            {
                this.userParameterManager = value;

                foreach( BlockView blockView in this.blockViews )
                {
                    blockView.UserParameterManager = this.userParameterManager;
                }
            }
        }

        /// <summary>
        /// Pushes the flag to each block view and to each internal connector's connection point,
        /// then recomputes IsShowingError from the resulting view states. Nets and comment boxes
        /// are not involved.
        /// </summary>
        public bool ShowErrors
        {
            get { return this.showErrors; }
            set
            {
                this.showErrors = value;

                foreach( BlockView blockView in this.blockViews )
                {
                    blockView.ShowErrors = this.showErrors;
                }

                foreach( InternalConnectorView internalConnectorView in this.internalConnectorViews )
                {
                    internalConnectorView.ConnectionPoint.ShowError = this.showErrors;
                }

                this.CheckForErrorsInDiagram();
            }
        }

        /// <summary>
        /// Raises FoundBlockStatusChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool ContainsFoundBlocks
        {
            get { return this.containsFoundBlocks; }
            set
            {
                this.containsFoundBlocks = value;

                if( this.FoundBlockStatusChanged != null )
                {
                    this.FoundBlockStatusChanged( this, this.containsFoundBlocks );
                }
            }
        }

        /// <summary>
        /// Like ContainsFoundBlocks, it raises ErrorStatusChanged on every assignment. Because of
        /// this, each CheckForErrorsInDiagram call produces one event.
        /// </summary>
        public bool IsShowingError
        {
            get { return this.isShowingError; }
            private set
            {
                this.isShowingError = value;

                if( this.ErrorStatusChanged != null )
                {
                    this.ErrorStatusChanged( this, this.isShowingError );
                }
            }
        }

        /// <summary>
        /// Raised for each composite sub-block added after construction, at any depth. Parents
        /// re-raise it with themselves as the first argument.
        /// </summary>
        public event SubDiagramViewAddedEventHandler SubDiagramViewAdded;

        public event SubDiagramViewRemovedEventHandler SubDiagramViewRemoved;

        public event SimulationStateChangedEventHandler SimulationStateChanged;

        public event RequestDiagramChangeEventHandler RequestDiagramChange;

        /// <summary>
        /// Carries the pan offsets computed in NotifyMouseWheel.
        /// </summary>
        public event RequestPanEventHandler RequestPan;

        public event NameChangedEventHandler NameChanged;

        public event ZoomChangedEventHandler ZoomChanged;

        public event PaperChangedEventHandler PaperChanged;

        public event BlockCompositionChangedEventHandler BlockCompositionChanged;

        public event ChangedEventHandler Changed;

        public event SequenceChangedEventHandler SequenceChanged;

        public event RequestFindBlocksEventHandler RequestFindBlocks;

        public event RequestHideFoundBlocksEventHandler RequestHideFoundBlocks;

        /// <summary>
        /// Raised by ContainsFoundBlocks, and also forwarded unchanged from sub-diagrams, keeping
        /// the original diagram as sender.
        /// </summary>
        public event FoundBlockStatusChangedEventHandler FoundBlockStatusChanged;

        public event ErrorStatusChangedEventHandler ErrorStatusChanged;

        /// <summary>
        /// Raised after a block view has been moved to the end of BlockViews.
        /// </summary>
        public event BlockOrderChangedEventHandler BlockOrderChanged;

        /// <summary>
        /// Clears the compilation error flag on each block view at this level only, then recomputes
        /// IsShowingError.
        /// </summary>
        public void ClearCompilationErrors()
        {
            foreach( BlockView blockView in this.blockViews )
            {
                blockView.HasCompilationError = false;
            }

            this.CheckForErrorsInDiagram();
        }

        /// <summary>
        /// Flags exactly the block views whose instantiation is in the list (matched with
        /// List.Contains) and clears all others, so each call replaces the previous result. Only
        /// this diagram's own blocks are checked. IsShowingError is recomputed afterwards.
        /// </summary>
        public void NotifyCompilationErrors( List<BlockInstantiation> invalidBlocks )
        {
            foreach( BlockView blockView in this.blockViews )
            {
                blockView.HasCompilationError = invalidBlocks.Contains( blockView.Block );
            }

            this.CheckForErrorsInDiagram();
        }

        /// <summary>
        /// Subtracts the grab offset so that the point where the item was grabbed lands on the drop
        /// point. It then divides by Scaling and truncates to int. For example, a drop at (250,
        /// 130) with grab (10, 30) and Scaling 2 gives (240, 100) and then Position (120, 50).
        /// Views are not created here: adding to the model triggers the Added handlers, which build
        /// them.
        /// </summary>
        public void CreateBlockFromDragData( BlockDragData blockDragData, Point dropPosition )
        {
            var diagramPosition = new Point( dropPosition.X - blockDragData.GrabPosition.X, dropPosition.Y - blockDragData.GrabPosition.Y );

            var position = new Position( (int)( diagramPosition.X / Scaling ), (int)( diagramPosition.Y / Scaling ) );

            if( blockDragData.Entry is SimpleBlockLibraryEntry )
            {
                var simpleBlock = ( (SimpleBlockLibraryEntry)blockDragData.Entry ).Block;

                // The poll slot must be chosen before the instantiation is built, because it is
                // written into the simple block's first property.
                this.CalculatePollIndex( simpleBlock );
                var blockInstantiation = new BlockInstantiation( simpleBlock, position );

                // Blocks that carry a sequence number are placed after all existing ones. With
                // MaxSequenceNumber 4, the new block gets 5.
                if( blockInstantiation.HasSequenceNumber )
                {
                    blockInstantiation.SequenceNumber = this.CompositeBlock.MaxSequenceNumber + 1;
                }

                this.CompositeBlock.SubBlocks.Add( blockInstantiation );
            }
            else if( blockDragData.Entry is CompositeBlockLibraryEntry )
            {
                CompositeBlockLibraryEntry compositeBlockLibraryEntry = blockDragData.Entry as CompositeBlockLibraryEntry;
                // Each drop creates a new composite block from the library entry. Adding it makes
                // CreateBlockView build a nested diagram and raise SubDiagramViewAdded.
                CompositeBlock compositeBlock = compositeBlockLibraryEntry.CreateBlock();
                var blockInstantiation = new BlockInstantiation( compositeBlock, position );

                this.CompositeBlock.SubBlocks.Add( blockInstantiation );
            }
            else if( blockDragData.Entry is InternalConnectorLibraryEntry )
            {
                var signalType = ( (InternalConnectorLibraryEntry)blockDragData.Entry ).Type;
                var direction = ( (InternalConnectorLibraryEntry)blockDragData.Entry ).Direction;
                // The base name depends only on direction. The loop below appends the lowest free
                // number from 1 to 99.
                var connectorName = direction == SignalDirection.Input ? "In" : "Out";

                // Picks the first "In n" or "Out n" not used by any internal connector; with "In
                // 1" and "In 3" present, the result is "In 2". If all 99 names are taken, the name
                // stays as the bare "In" or "Out".
                for( var i = 1; i < 100; i++ )
                {
                    var nameToCheck = connectorName + " " + i;
                    var nameUnused = true;

                    foreach( InternalConnector connector in this.CompositeBlock.InternalConnectors )
                    {
                        if( connector.Name == nameToCheck )
                        {
                            nameUnused = false;
                            break;
                        }
                    }

                    if( nameUnused )
                    {
                        connectorName = nameToCheck;
                        break;
                    }
                }

                var externalConnector = new Connector( connectorName, direction, signalType );

                // The connector is added to the composite's external connectors, not to
                // InternalConnectors directly.
                this.CompositeBlock.Connectors.Add( externalConnector );

                // Searches InternalConnectors for the entry whose ExternalConnector is the object
                // just added, by reference. It is only found if the model created that entry
                // during the Add, and in that case it receives the drop position.
                foreach( InternalConnector internalConnector in this.CompositeBlock.InternalConnectors )
                {
                    if( internalConnector.ExternalConnector == externalConnector )
                    {
                        internalConnector.Position = position;
                        break;
                    }
                }
            }
            else
            {
                // An unrecognised entry type throws before anything is added and before Changed or
                // BlockCompositionChanged is raised.
                throw new ApplicationException( "Unknown library entry type" );
            }

            // Both events are raised for all three entry kinds, after the model has been updated.
            if( this.Changed != null )
            {
                this.Changed();
            }

            if( this.BlockCompositionChanged != null )
            {
                this.BlockCompositionChanged();
            }
        }

        /// <summary>
        /// Creates an empty comment box at the given screen point divided by Scaling, with no grab
        /// offset. It raises only Changed, not BlockCompositionChanged.
        /// </summary>
        public void CreateCommentBox( Point position )
        {
            var commentBox = new CommentBox( "" );

            commentBox.Position = new Position( (int)( position.X / Scaling ), (int)( position.Y / Scaling ) );

            this.CompositeBlock.CommentBoxes.Add( commentBox );

            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        /// <summary>
        /// Each key check is a separate if. Cut, copy and paste require Ctrl as the only modifier
        /// (exact equality), so Ctrl+Shift+C does nothing here. Delete has no modifier check.
        /// </summary>
        public void NotifyKeyPressed( Key key )
        {
            if( key == Key.Delete )
            {
                this.SelectionManager.Delete();
            }

            if( key == Key.X && Keyboard.Modifiers == ModifierKeys.Control )
            {
                this.SelectionManager.Cut();
            }

            if( key == Key.C && Keyboard.Modifiers == ModifierKeys.Control )
            {
                this.SelectionManager.Copy();
            }
            
            if( key == Key.V && Keyboard.Modifiers == ModifierKeys.Control )
            {
                // Pastes at the last mouse position only while the cursor is inside the diagram.
                // Otherwise SelectionManager chooses the location.
                if( mouseInDiagram )
                {
                    this.SelectionManager.Paste( this.mousePosition );
                }
                else
                {
                    this.SelectionManager.Paste();
                }
            }

            // Recomputed on every key press, after the clipboard and delete handling. It is true
            // when any selected comment box is in text editing.
            bool isCommentBoxEdited = false;

            foreach( CommentBoxView commentBoxView in this.SelectionManager.SelectedCommentBoxes )
            {
                if( commentBoxView.IsTextEditInProgress )
                {
                    isCommentBoxEdited = true;

                    break;
                }
            }

            this.IsCommentBoxEdited = isCommentBoxEdited;
            
            // Builds a one-axis offset from an arrow key; Left gives (-5, 0) and Down gives (0,
            // 5). The move is applied only when SelectionManager reports ItemsSelected.
            Point deltaPosition = new Point();

            if( key == Key.Left )
            {
                deltaPosition.X = -BlockDiagramView.KeyboardMoveDistance;
            }
            if( key == Key.Right )
            {
                deltaPosition.X = BlockDiagramView.KeyboardMoveDistance;
            }
            if( key == Key.Up )
            {
                deltaPosition.Y = -BlockDiagramView.KeyboardMoveDistance;
            }
            if( key == Key.Down )
            {
                deltaPosition.Y = BlockDiagramView.KeyboardMoveDistance;
            }

            if( deltaPosition.X != 0 || deltaPosition.Y != 0 )
            {
                if(SelectionManager.Status == SelectionManagerStatus.ItemsSelected)
                {
                    MoveManager.MoveOnce( SelectionManager.SelectedBlocks,
                                          SelectionManager.SelectedConnectors,
                                          SelectionManager.SelectedNets,
                                          SelectionManager.SelectedCommentBoxes,
                                          deltaPosition );
                }
            }
        }
        
        /// <summary>
        /// Menu-style entry point that skips the keyboard modifier check.
        /// </summary>
        public void Cut()
        {
            this.SelectionManager.Cut();
        }

        public void Copy()
        {
            this.SelectionManager.Copy();
        }

        /// <summary>
        /// Same placement rule as Ctrl+V: the last mouse position if the cursor is inside the
        /// diagram, otherwise SelectionManager's default.
        /// </summary>
        public void Paste()
        {
            if( mouseInDiagram )
            {
                this.SelectionManager.Paste( this.mousePosition );
            }
            else
            {
                this.SelectionManager.Paste();
            }
        }

        /// <summary>
        /// Delegates to CreatePrintablePage and returns null when no factory is assigned.
        /// </summary>
        public FixedPage CreatePrintPage( Size pageSize, Point pageOrigin )
        {
            if( CreatePrintablePage != null )
            {
                return CreatePrintablePage( pageSize, pageOrigin );
            }
            else return null;
        }

        /// <summary>
        /// Active moves and net drags follow the pointer only while the left button is held. The
        /// position is recorded in all cases so that paste can use it.
        /// </summary>
        public void NotifyMouseMoved( Point position, bool leftButtonPressed )
        {
            if( this.MoveManager.Status != MoveManagerStatus.Idle )
            {
                if( leftButtonPressed )
                {
                    this.MoveManager.Update( position );
                }
            }

            if( this.NetManager.Status != NetManagerStatus.Idle )
            {
                if( leftButtonPressed )
                {
                    this.NetManager.Update( position );
                }
            }

            this.mousePosition = position;
        }

        /// <summary>
        /// Zooms one step (a zero delta counts as zoom out), then asks the host to pan by old·p −
        /// new·p on each axis. This is how far the point under the cursor shifts on screen. For
        /// example, p = (100, 50) zooming in from 1 to 1.111 gives RequestPan(-11.1, -5.6). When a
        /// clamp leaves the zoom unchanged, both offsets are 0.
        /// </summary>
        public void NotifyMouseWheel( int delta, Point position )
        {
            var previousZoomFactor = this.zoomFactor;

            if( delta > 0 )
            {
                this.ZoomIn();
            }
            else
            {
                this.ZoomOut();
            }

            var x = position.X * this.zoomFactor / previousZoomFactor;
            var y = position.Y * this.zoomFactor / previousZoomFactor;

            var deltaX = previousZoomFactor * ( position.X - x );
            var deltaY = previousZoomFactor * ( position.Y - y );

            if( this.RequestPan != null )
            {
                this.RequestPan( deltaX, deltaY );
            }
        }

        /// <summary>
        /// Marks the press as a blank-area press. The item press handlers that run afterwards clear
        /// the flag.
        /// </summary>
        public void NotifyPreviewLeftMouseButtonPressed( Point clickPosition )
        {
            this.mousePressedOnBlankArea = true;            
        }

        /// <summary>
        /// Only for a press that no item claimed: clears the selection and starts a rubber-band
        /// box, unless a move is already active.
        /// </summary>
        public void NotifyLeftMouseButtonPressed( Point clickPosition )
        {
            if( !this.mousePressedOnBlankArea )
            {
                return;
            }

            this.SelectionManager.Cancel();

            if( this.MoveManager.Status == MoveManagerStatus.Idle )
            {
                this.SelectionManager.InitiateBoxSelection( clickPosition );
            }
        }
        
        /// <summary>
        /// When the button is released outside the paper during a box selection, the box is
        /// finished here. Releases inside the paper are left to NotifyLeftMouseButtonReleased.
        /// </summary>
        public void NotifyPreviewLeftMouseButtonReleased( Point clickPosition, bool mouseWithinPaper )
        {
            if( !mouseWithinPaper && this.SelectionManager.Status == SelectionManagerStatus.BoxSelectionInProgress )
            {
                this.SelectionManager.CompleteBoxSelection( clickPosition );
            }
        }

        /// <summary>
        /// Ends whatever gesture is still active. Moves and net drags are completed. A connection
        /// drag still open at this point is aborted, because completion happens only in the
        /// connection-point and net release handlers. An open box selection is completed at the
        /// release point.
        /// </summary>
        public void NotifyLeftMouseButtonReleased( Point clickPosition )
        {
            if( this.MoveManager.Status != MoveManagerStatus.Idle )
            {
                this.MoveManager.Complete();
            }

            if( this.NetManager.Status != NetManagerStatus.Idle )
            {
                this.NetManager.Complete();
            }

            if( this.ConnectionManager.Status != ConnectionManagerStatus.Idle )
            {
                this.ConnectionManager.Abort();
            }

            if( this.SelectionManager.Status == SelectionManagerStatus.BoxSelectionInProgress )
            {
                this.SelectionManager.CompleteBoxSelection( clickPosition );
            }
        }

        public void NotifyMouseEntered()
        {
            this.mouseInDiagram = true;
        }

        public void NotifyMouseLeft()
        {
            this.mouseInDiagram = false;
        }

        /// <summary>
        /// Dividing by 0.9 enlarges the view by about 11% per step, clamped at MaxZoomFactor.
        /// </summary>
        public void ZoomIn()
        {
            this.zoomFactor /= ZoomScale; 

            if( this.zoomFactor > MaxZoomFactor )
            {
                this.zoomFactor = MaxZoomFactor;
            }

            if( this.ZoomChanged != null )
            {
                this.ZoomChanged( this );
            }
        }

        /// <summary>
        /// Multiplying by 0.9 shrinks the view by 10% per step, clamped at MinZoomFactor.
        /// </summary>
        public void ZoomOut()
        {
            this.zoomFactor *= ZoomScale;

            if( this.zoomFactor < MinZoomFactor )
            {
                this.zoomFactor = MinZoomFactor;
            }

            if( this.ZoomChanged != null )
            {
                this.ZoomChanged( this );
            }
        }

        /// <summary>
        /// Marks each block similar to the comparison view as found and clears all others; a null
        /// comparison clears every block. It then recurses into each sub-diagram and ORs their
        /// results into ContainsFoundBlocks.
        /// </summary>
        public void FindBlocks( BlockView comparisonBlockView )
        {
            var containsFoundBlocks = false;

            foreach( var blockView in this.blockViews )
            {
                if( comparisonBlockView != null && blockView.IsBlockSimilar( comparisonBlockView ) )
                {
                    blockView.ShowFound = true;
                    containsFoundBlocks = true;
                }
                else
                {
                    blockView.ShowFound = false;
                }
            }

            foreach( var subDiagram in this.subDiagrams )
            {
                subDiagram.FindBlocks( comparisonBlockView );

                if( subDiagram.ContainsFoundBlocks )
                {
                    containsFoundBlocks = true;
                }
            }

            this.ContainsFoundBlocks = containsFoundBlocks;
        }

        /// <summary>
        /// Turns the block-relative click into a diagram point by adding the block's position. If
        /// the block is part of the current selection, the whole selection starts moving. Without
        /// Ctrl, the selection is cleared and only this block moves. With Ctrl on an unselected
        /// block, nothing starts here; the toggle happens on release.
        /// </summary>
        private void OnBlockMouseLeftButtonPressed( BlockView blockView, Point clickPosition )
        {
            var blockPosition = new Point( blockView.Position.X + clickPosition.X, blockView.Position.Y + clickPosition.Y );

            if( this.SelectionManager.Status == SelectionManagerStatus.ItemsSelected && blockView.IsSelected )
            {
                this.MoveManager.Initiate(this.SelectionManager.SelectedBlocks,
                                          this.SelectionManager.SelectedConnectors,
                                          this.SelectionManager.SelectedNets,
                                          this.SelectionManager.SelectedCommentBoxes,
                                          blockPosition);
            }
            else if( !this.IsControlKeyPressed )
            {
                this.SelectionManager.Cancel();
                this.MoveManager.Initiate( blockView, blockPosition );
            }

            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// With Ctrl, toggles the block in or out of the selection. Otherwise, when there was no
        /// real drag and no box selection, it selects only this block. MoveManager.Complete is
        /// called in every case.
        /// </summary>
        private void OnBlockMouseLeftButtonReleased( BlockView blockView, Point clickPosition )
        {
            if( this.IsControlKeyPressed )
            {
                this.SelectionManager.Toggle( blockView );
            }
            else if( this.MoveManager.Status != MoveManagerStatus.MoveInProgress &&
                     this.SelectionManager.Status != SelectionManagerStatus.BoxSelectionInProgress )
            {
                this.SelectionManager.Cancel();
                this.SelectionManager.Toggle( blockView );
            }

            this.MoveManager.Complete();
        }

        /// <summary>
        /// Double-clicking a composite block asks the host to switch to that block's diagram. For
        /// simple blocks the cast yields null and nothing is requested.
        /// </summary>
        private void OnBlockMouseDoubleClicked( BlockView blockView )
        {
            var compositeBlock = blockView.Block.Block as CompositeBlock;

            if( compositeBlock != null && this.RequestDiagramChange != null )
            {
                this.RequestDiagramChange( compositeBlock );
            }

            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Same press logic as for blocks, using the comment box position to turn the click into a
        /// diagram point.
        /// </summary>
        private void OnCommentBoxMouseLeftButtonPressed( CommentBoxView commentBoxView, Point clickPosition )
        {
            Point commentBoxPosition = new Point( commentBoxView.Position.X + clickPosition.X, commentBoxView.Position.Y + clickPosition.Y );
            
            if( this.SelectionManager.Status == SelectionManagerStatus.ItemsSelected && commentBoxView.IsSelected )
            {
                this.MoveManager.Initiate(this.SelectionManager.SelectedBlocks,
                                          this.SelectionManager.SelectedConnectors,
                                          this.SelectionManager.SelectedNets,
                                          this.SelectionManager.SelectedCommentBoxes,
                                          commentBoxPosition);
            }
            else if( !this.IsControlKeyPressed )
            {
                this.SelectionManager.Cancel();
                this.MoveManager.Initiate( commentBoxView, commentBoxPosition );
            }

            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Same release logic as for blocks: Ctrl toggles, a plain click selects only this box, and
        /// the move is completed in all cases.
        /// </summary>
        private void OnCommentBoxMouseLeftButtonReleased( CommentBoxView commentBoxView, Point clickPosition )
        {
            if( this.IsControlKeyPressed )
            {
                this.SelectionManager.Toggle( commentBoxView );
            }
            else if( this.MoveManager.Status != MoveManagerStatus.MoveInProgress &&
                     this.SelectionManager.Status != SelectionManagerStatus.BoxSelectionInProgress )
            {
                this.SelectionManager.Cancel();
                this.SelectionManager.Toggle( commentBoxView );
            }

            this.MoveManager.Complete();
        }

        /// <summary>
        /// Starts a connection drag from the pressed connection point. The blank-area flag is
        /// cleared so no box selection begins.
        /// </summary>
        private void OnConnectionMouseLeftButtonPressed( BlockView blockView, ConnectionPointView connectionPointView )
        {
            this.ConnectionManager.Initiate( connectionPointView );
            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Finishes a connection only if one is in progress, using the point under the release as
        /// its other end.
        /// </summary>
        private void OnConnectionMouseLeftButtonReleased( BlockView blockView, ConnectionPointView connectionPointView )
        {
            if( this.ConnectionManager.Status != ConnectionManagerStatus.Idle )
            {
                this.ConnectionManager.Complete( connectionPointView );
            }
        }

        /// <summary>
        /// Same press logic as for blocks, using the internal connector's position.
        /// </summary>
        private void OnInternalConnectorMouseLeftButtonPressed( InternalConnectorView connectorView, Point clickPosition )
        {
            var connectorPosition = new Point( connectorView.Position.X + clickPosition.X, connectorView.Position.Y + clickPosition.Y );

            if( this.SelectionManager.Status == SelectionManagerStatus.ItemsSelected && connectorView.IsSelected )
            {
                this.MoveManager.Initiate(this.SelectionManager.SelectedBlocks,
                                          this.SelectionManager.SelectedConnectors,
                                          this.SelectionManager.SelectedNets,
                                          this.SelectionManager.SelectedCommentBoxes,
                                          connectorPosition);
            }
            else if( !this.IsControlKeyPressed )
            {
                this.SelectionManager.Cancel();
                this.MoveManager.Initiate( connectorView, connectorPosition );
            }

            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Same release logic as for blocks, applied to the internal connector view.
        /// </summary>
        private void OnInternalConnectorMouseLeftButtonReleased( InternalConnectorView connectorView, Point clickPosition )
        {
            if( this.IsControlKeyPressed )
            {
                this.SelectionManager.Toggle( connectorView );
            }
            else if( this.MoveManager.Status != MoveManagerStatus.MoveInProgress &&
                     this.SelectionManager.Status != SelectionManagerStatus.BoxSelectionInProgress )
            {
                this.SelectionManager.Cancel();
                this.SelectionManager.Toggle( connectorView );
            }

            this.MoveManager.Complete();
        }

        /// <summary>
        /// Only stops the double-click from being treated as a blank-area press; no navigation
        /// happens for connectors.
        /// </summary>
        private void OnInternalConnectorMouseDoubleClicked( InternalConnectorView connectorView )
        {
            this.mousePressedOnBlankArea = false;
        }

        private void OnInternalConnectionMouseLeftButtonPressed( InternalConnectorView connectorView, ConnectionPointView connectionPointView )
        {
            this.ConnectionManager.Initiate( connectionPointView );
            this.mousePressedOnBlankArea = false;
        }

        private void OnInternalConnectionMouseLeftButtonReleased( InternalConnectorView connectorView, ConnectionPointView connectionPointView )
        {
            if( this.ConnectionManager.Status != ConnectionManagerStatus.Idle )
            {
                this.ConnectionManager.Complete( connectionPointView );
            }
        }

        /// <summary>
        /// Shift starts a connection from a point on the clicked line. Otherwise NetManager starts
        /// a net drag. Clearing netDoubleClicked makes a plain click select a single line on
        /// release.
        /// </summary>
        private void OnNetMouseLeftButtonPressed( NetView netView, NetView.LineView line, Point position )
        {
            if( this.IsShiftKeyPressed )
            {
                this.ConnectionManager.Initiate( netView, line, position );
            }
            else
            {
                this.NetManager.Initiate( netView, line, position );
            }

            this.netDoubleClicked = false;
            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Makes the release that follows a double-click select the whole net instead of one line.
        /// </summary>
        private void OnNetMouseDoubleClicked( NetView netView, NetView.LineView line, Point position )
        {
            this.netDoubleClicked = true;
            this.mousePressedOnBlankArea = false;
        }

        /// <summary>
        /// Handles the first active gesture, in this order: move, connection, net move. Only when
        /// none is active does the release change the selection. Ctrl toggles the net or line into
        /// the existing selection, while a plain click replaces the selection.
        /// </summary>
        private void OnNetMouseLeftButtonReleased( NetView netView, NetView.LineView line, Point position )
        {
            if( this.MoveManager.Status != MoveManagerStatus.Idle )
            {
                this.MoveManager.Complete();
            }
            else if( this.ConnectionManager.Status != ConnectionManagerStatus.Idle )
            {
                this.ConnectionManager.Complete( netView, line, position );
            }
            else if( this.NetManager.Status == NetManagerStatus.MoveInProgress )
            {
                this.NetManager.Complete();
            }
            else
            {
                if( this.IsControlKeyPressed )
                {
                    if( this.netDoubleClicked )
                    {
                        this.SelectionManager.Toggle( netView );
                    }
                    else
                    {
                        this.SelectionManager.Toggle( netView, line );
                    }
                }
                else
                {
                    this.SelectionManager.Cancel();

                    if( this.netDoubleClicked )
                    {
                        this.SelectionManager.Toggle( netView );
                    }
                    else
                    {
                        this.SelectionManager.Toggle( netView, line );
                    }
                }

                this.netDoubleClicked = false;
            }
        }

        /// <summary>
        /// Fired by the model's SubBlocks collection; this handler and those below keep the view
        /// lists in step with the model.
        /// </summary>
        private void OnSubBlockAdded( BlockInstantiation block )
        {
            this.CreateBlockView( block );
        }

        private void OnSubBlockRemoved( BlockInstantiation block )
        {
            this.RemoveBlockView( block );
        }

        private void OnNetsAdded( Net net )
        {
            this.CreateNetView( net );
        }

        private void OnNetsRemoved( Net net )
        {
            this.RemoveNetView( net );
        }

        private void OnInternalConnectorAdded( InternalConnector connector )
        {
            this.CreateInternalConnectorView( connector );
        }

        private void OnInternalConnectorRemoved( InternalConnector connector )
        {
            this.RemoveInternalConnectorView( connector );
        }

        private void OnCommentBoxAdded( CommentBox commentBox )
        {
            this.CreateCommentBoxView( commentBox );
        }

        private void OnCommentBoxRemoved( CommentBox commentBox )
        {
            this.RemoveCommentBoxView( commentBox );
        }

        /// <summary>
        /// Each block view gets the current shared managers. A composite block also gets a nested
        /// diagram, which is built recursively and whose add, remove and find events are forwarded
        /// through this diagram. The event handlers are attached after the view is in blockViews.
        /// </summary>
        private void CreateBlockView( BlockInstantiation block )
        {
            var blockView = new BlockView( block, this.sourceDescriptionFinder );
            blockView.LinkLabelManager = this.linkLabelManager;
            blockView.UserParameterManager = this.userParameterManager;

            this.blockViews.Add( blockView );

            if( block.Block is CompositeBlock )
            {
                var subBlockDiagramView = new BlockDiagramView( block.Block as CompositeBlock, DiagramType.CompositeBlock, this.simpleBlockFinder, this.sourceDescriptionFinder );

                this.subDiagrams.Add( subBlockDiagramView );
                subBlockDiagramView.SubDiagramViewAdded +=this.OnSubDiagramViewAdded;
                subBlockDiagramView.SubDiagramViewRemoved +=this.OnSubDiagramViewRemoved;
                subBlockDiagramView.RequestFindBlocks +=this.OnRequestFindBlocks;
                subBlockDiagramView.RequestHideFoundBlocks +=this.OnRequestHideFoundBlocks;
                subBlockDiagramView.FoundBlockStatusChanged +=this.OnFoundBlockStatusChanged;

                if( this.SubDiagramViewAdded != null )
                {
                    this.SubDiagramViewAdded( this, subBlockDiagramView );
                }
            }

            blockView.MouseDoubleClicked       += this.OnBlockMouseDoubleClicked;
            blockView.MouseLeftButtonPressed   += this.OnBlockMouseLeftButtonPressed;
            blockView.MouseLeftButtonReleased  += this.OnBlockMouseLeftButtonReleased;
            blockView.ConnectionMouseLeftButtonPressed  += this.OnConnectionMouseLeftButtonPressed;
            blockView.ConnectionMouseLeftButtonReleased += this.OnConnectionMouseLeftButtonReleased;
            blockView.Changed               += this.OnChanged;
            blockView.SequenceChanged       += this.OnSequenceChanged;

            blockView.RequestFindBlocks     += this.OnRequestFindBlocks;
            blockView.RequestHideFoundBlocks += this.OnRequestHideFoundBlocks;
            blockView.RequestBringToFront    += this.OnRequestBringBlockToFront;
        }

        /// <summary>
        /// Moves the view to the last position of blockViews by removing it and adding it again,
        /// then raises BlockOrderChanged.
        /// </summary>
        private void OnRequestBringBlockToFront( BlockView blockView )
        {
            this.blockViews.Remove( blockView );
            this.blockViews.Add( blockView );

            if( this.BlockOrderChanged != null )
            {
                this.BlockOrderChanged();
            }
        }

        /// <summary>
        /// Removes the nested diagram whose CompositeBlock is the same object as the removed block
        /// and announces it, then removes the block view matched by its instantiation. Each loop
        /// stops right after Remove, so the collection is not enumerated again after being changed.
        /// </summary>
        private void RemoveBlockView( BlockInstantiation block )
        {
            if( block.Block is CompositeBlock )
            {
                foreach( var subDiagram in this.subDiagrams )
                {
                    if( subDiagram.CompositeBlock == block.Block )
                    {
                        this.subDiagrams.Remove( subDiagram );

                        if( this.SubDiagramViewRemoved != null )
                        {
                            this.SubDiagramViewRemoved( this, subDiagram );
                        }

                        break;
                    }
                }
            }

            foreach( var blockView in this.blockViews )
            {
                if( blockView.Block == block )
                {
                    this.blockViews.Remove( blockView );
                    break;
                }
            }
        }

        /// <summary>
        /// Re-raises a nested add with this diagram as sender, so top-level subscribers hear about
        /// additions at any depth.
        /// </summary>
        private void OnSubDiagramViewAdded( BlockDiagramView diagramView, BlockDiagramView subDiagramView )
        {
            if( this.SubDiagramViewAdded != null )
            {
                this.SubDiagramViewAdded( this, subDiagramView );
            }
        }

        /// <summary>
        /// Re-raises a nested removal with this diagram as sender.
        /// </summary>
        private void OnSubDiagramViewRemoved( BlockDiagramView diagramView, BlockDiagramView subDiagramView )
        {
            if( this.SubDiagramViewRemoved != null )
            {
                this.SubDiagramViewRemoved( this, subDiagramView );
            }
        }

        private void CreateInternalConnectorView( InternalConnector connector )
        {
            var connectorView = new InternalConnectorView( connector );

            this.internalConnectorViews.Add( connectorView );

            connectorView.MouseDoubleClicked      +=this.OnInternalConnectorMouseDoubleClicked;
            connectorView.MouseLeftButtonPressed  +=this.OnInternalConnectorMouseLeftButtonPressed;
            connectorView.MouseLeftButtonReleased +=this.OnInternalConnectorMouseLeftButtonReleased;
            connectorView.ConnectionMouseLeftButtonPressed  +=this.OnInternalConnectionMouseLeftButtonPressed;
            connectorView.ConnectionMouseLeftButtonReleased +=this.OnInternalConnectionMouseLeftButtonReleased;
        }

        private void RemoveInternalConnectorView( InternalConnector connector )
        {
            foreach( var connectorView in this.internalConnectorViews )
            {
                if( connectorView.Connector == connector )
                {
                    this.internalConnectorViews.Remove( connectorView );
                    break;
                }
            }
        }

        /// <summary>
        /// The net is wrapped in a NetRepresentation before being given to its view. RemoveNetView
        /// matches by the view's Net.
        /// </summary>
        private void CreateNetView( Net net )
        {
            var netView = new NetView( new NetRepresentation( net ) );

            this.netViews.Add( netView );

            netView.MouseLeftButtonPressed  +=this.OnNetMouseLeftButtonPressed;
            netView.MouseLeftButtonReleased +=this.OnNetMouseLeftButtonReleased;
            netView.MouseDoubleClicked      +=this.OnNetMouseDoubleClicked;
        }

        /// <summary>
        /// Matches on the view's Net reference and removes at most one view.
        /// </summary>
        private void RemoveNetView( Net net )
        {
            foreach( var netView in this.netViews )
            {
                if( netView.Net == net )
                {
                    this.netViews.Remove( netView );
                    break;
                }
            }
        }

        private void CreateCommentBoxView( CommentBox commentBox )
        {
            var commentBoxView = new CommentBoxView( commentBox );

            this.commentBoxViews.Add( commentBoxView );
            
            commentBoxView.MouseLeftButtonPressed  += this.OnCommentBoxMouseLeftButtonPressed;
            commentBoxView.MouseLeftButtonReleased += this.OnCommentBoxMouseLeftButtonReleased;
            commentBoxView.TextChanged += this.OnCommentBoxTextChanged;
            commentBoxView.ResizeComplete += this.OnCommentBoxResizeComplete;
            commentBoxView.BorderVisibilityChanged += this.OnCommentBoxBorderVisibilityChanged;
        }

        private void RemoveCommentBoxView( CommentBox commentBox )
        {
            foreach( var commentBoxView in this.commentBoxViews )
            {
                if( commentBoxView.CommentBox == commentBox )
                {
                    this.commentBoxViews.Remove( commentBoxView );
                    break;
                }
            }
        }

        /// <summary>
        /// Common forwarder for manager and block view changes.
        /// </summary>
        private void OnChanged()
        {
            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        private void OnSequenceChanged()
        {
            if( this.SequenceChanged != null )
            {
                this.SequenceChanged();
            }
        }

        private void OnBlockCompositionChanged()
        {
            if( this.BlockCompositionChanged != null )
            {
                this.BlockCompositionChanged();
            }
        }

        /// <summary>
        /// Re-raises the model's name change with this diagram as sender.
        /// </summary>
        private void OnNameChanged( Block block, string name )
        {
            if( this.NameChanged != null )
            {
                this.NameChanged( this, name );
            }
        }

        /// <summary>
        /// Sheet diagrams take their name from the block description. Setting Name writes
        /// CompositeBlock.Name.
        /// </summary>
        private void OnDescriptionChanged( Block block, string description )
        {
            if( this.DiagramType == DiagramType.Sheet )
            {
                this.Name = description;
            }
        }

        /// <summary>
        /// Recomputes the dimensions before raising PaperChanged, so handlers see the new width and
        /// height.
        /// </summary>
        private void OnPaperChanged( CompositeBlock block )
        {
            this.CalculatePaperSize();

            if( this.PaperChanged != null )
            {
                this.PaperChanged( this );
            }
        }

        /// <summary>
        /// Border, resize and text edits on comment boxes each mark the diagram as changed.
        /// </summary>
        private void OnCommentBoxBorderVisibilityChanged( CommentBoxView commentBoxView, bool isVisible )
        {
            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        private void OnCommentBoxResizeComplete( CommentBoxView commentBoxView )
        {
            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        private void OnCommentBoxTextChanged( CommentBoxView commentBoxView, string text )
        {
            if( this.Changed != null )
            {
                this.Changed();
            }
        }

        /// <summary>
        /// Find and hide requests from blocks at any depth bubble up to whoever subscribed at the
        /// top.
        /// </summary>
        private void OnRequestFindBlocks( BlockView blockView )
        {
            if( this.RequestFindBlocks != null )
            {
                this.RequestFindBlocks( blockView );
            }
        }

        private void OnRequestHideFoundBlocks( BlockView blockView )
        {
            if( this.RequestHideFoundBlocks != null )
            {
                this.RequestHideFoundBlocks( blockView );
            }
        }

        /// <summary>
        /// Forwards the original diagram, not this one, so the receiver knows which sub-diagram
        /// changed.
        /// </summary>
        private void OnFoundBlockStatusChanged( BlockDiagramView diagram, bool containsFoundBlocks )
        {
            if( this.FoundBlockStatusChanged != null )
            {
                this.FoundBlockStatusChanged( diagram, containsFoundBlocks );
            }
        }

        /// <summary>
        /// Stops at the first error found: a block, one of its connection points, or an internal
        /// connector's point. It then sets IsShowingError to true. If nothing is found it sets
        /// false. Sub-diagrams are not examined.
        /// </summary>
        private void CheckForErrorsInDiagram()
        {
            foreach( var blockView in this.blockViews )
            {
                if( blockView.IsShowingError )
                {
                    this.IsShowingError = true;
                    return;
                }

                foreach( var connectionPointView in blockView.ConnectionPoints )
                {
                    if( connectionPointView.IsShowingError )
                    {
                        this.IsShowingError = true;
                        return;
                    }
                }
            }

            foreach( var internalConnectorView in this.internalConnectorViews )
            {
                if( internalConnectorView.ConnectionPoint.IsShowingError )
                {
                    this.IsShowingError = true;
                    return;
                }
            }

            this.IsShowingError = false;
        }

        /// <summary>
        /// Assigns the lowest free slot from 1 to 8 to a new block with ID 112 or 113, writing it
        /// to CurrentPollIndex on the block's first property. Other IDs are left alone. Slot 0 is
        /// never offered.
        /// </summary>
        private void CalculatePollIndex( SimpleBlock block )
        {
            bool[] slotTaken = new bool[9];
            int currentPollCount = 0;
            int registerLengths = 1;
            bool valid = false;
            // Each existing ID 112 view takes slots CurrentPollCount through CurrentPollCount +
            // RegisterLengths − 1, stopping at 8. For example, count 1 with length 3 takes slots 1
            // to 3, so the new block gets 4. Views with other IDs re-mark the last matching view's
            // slots, or slot 0 before any match, which does not change the result.
            if( block.ID == 112 )
            {
                foreach( BlockView blockView in this.blockViews )
                {
                    if( blockView != null )
                    {
                        if( blockView.Block.Block.ID == 112 )
                        {
                            currentPollCount = ( (ReadModbusPropertyInstantiation)blockView.Block.Properties[0] ).CurrentPollCount;
                            registerLengths = ( (ReadModbusPropertyInstantiation)blockView.Block.Properties[0] ).RegisterLengths;
                        }
                        for( int i = 0; i < registerLengths; i++ )
                        {
                            if( ( currentPollCount + i ) <= 8 )
                            {
                                slotTaken[currentPollCount + i] = true;
                            }
                        }
                    }
                }
                for( int i = 1; i <= 8; i++ )
                {
                    if( !slotTaken[i] )
                    {
                        valid = true;
                        ( ( (ReadModbusProperty)block.Properties[0] ) ).CurrentPollIndex = i;
                        break;
                    }
                }
                // When slots 1 to 8 are all taken, the user sees the overflow message and the
                // index falls back to 1.
                if( !valid )
                {
                    MainWindow.ShowErrorMessage( Strings.plcReadModbusRegisterMemoryOverflow, "", null );
                    ( ( (ReadModbusProperty)block.Properties[0] ) ).CurrentPollIndex = 1;
                }
            }
            else if( block.ID == 113 )
            {
                // Each existing ID 113 view takes the single slot given by its CurrentPollCount,
                // when that is at most 8.
                foreach( BlockView blockView in this.blockViews )
                {
                    if( blockView != null )
                    {
                        if( blockView.Block.Block.ID == 113 )
                        {
                            currentPollCount = ( (WriteModbusPropertyInstantiation)blockView.Block.Properties[0] ).CurrentPollCount;
                        }
                        if( currentPollCount <= 8 )
                        {
                            slotTaken[currentPollCount] = true;
                        }
                    }
                }
                for( int i = 1; i <= 8; i++ )
                {
                    if( !slotTaken[i] )
                    {
                        valid = true;
                        ( ( (WriteModbusProperty)block.Properties[0] ) ).CurrentPollIndex = i;
                        break;
                    }
                }
                // Same fallback as above: the error message is shown and index 1 is used.
                if( !valid )
                {
                    MainWindow.ShowErrorMessage( Strings.plcWriteModbusRegisterMemoryOverflow, "", null );
                    ( ( (WriteModbusProperty)block.Properties[0] ) ).CurrentPollIndex = 1;
                }

            }
        }

        /// <summary>
        /// Converts ISO paper sizes in millimetres to diagram units with PaperScale; A3 landscape
        /// gives 1680 × 1188. Any other PaperSizes value leaves the previous width and height in
        /// place.
        /// </summary>
        private void CalculatePaperSize()
        {
            switch( this.CompositeBlock.PaperSize )
            {
                case PaperSizes.A4Portrait:

                    this.PaperWidth = 210 * PaperScale;
                    this.PaperHeight = 297 * PaperScale;

                    break;

                case PaperSizes.A4Landscape:

                    this.PaperWidth = 297 * PaperScale;
                    this.PaperHeight = 210 * PaperScale;

                    break;

                case PaperSizes.A3Portrait:

                    this.PaperWidth = 297 * PaperScale;
                    this.PaperHeight = 420 * PaperScale;

                    break;

                case PaperSizes.A3Landscape:

                    this.PaperWidth = 420 * PaperScale;
                    this.PaperHeight = 297 * PaperScale;

                    break;
            }
        }

        public delegate void BlockCompositionChangedEventHandler();

        public delegate void BlockOrderChangedEventHandler();

        public delegate void ChangedEventHandler();

        public delegate void ErrorStatusChangedEventHandler( BlockDiagramView diagram, bool containsErrors );

        public delegate void FoundBlockStatusChangedEventHandler( BlockDiagramView diagram, bool containsFoundBlocks );

        public delegate void NameChangedEventHandler( BlockDiagramView blockDiagram, string name );

        public delegate void PaperChangedEventHandler( BlockDiagramView blockDiagram );

        public delegate void RequestDiagramChangeEventHandler( CompositeBlock compositeBlock );

        public delegate void RequestFindBlocksEventHandler( BlockView blockView );

        public delegate void RequestHideFoundBlocksEventHandler( BlockView blockView );
        
        /// <summary>
        /// Offsets computed in NotifyMouseWheel from the zoom change around the cursor.
        /// </summary>
        public delegate void RequestPanEventHandler( double distanceX, double distanceY );
        
        public delegate void SequenceChangedEventHandler();

        public delegate void SimulationStateChangedEventHandler( BlockDiagramView diagramView, bool isRunning );

        public delegate void SubDiagramViewAddedEventHandler( BlockDiagramView diagramView, BlockDiagramView subDiagramView );

        public delegate void SubDiagramViewRemovedEventHandler( BlockDiagramView diagramView, BlockDiagramView subDiagramView );

        public delegate void ZoomChangedEventHandler( BlockDiagramView blockDiagram );


        /// <summary>
        /// Tests the Shift bit, so it is also true when other modifiers are held. This differs from
        /// the exact Control check used for clipboard keys.
        /// </summary>
        private bool IsShiftKeyPressed
        {
            get { return ( Keyboard.Modifiers & ModifierKeys.Shift ) > 0; }
        }

        /// <summary>
        /// True whenever Ctrl is among the held modifiers. It decides between toggling and
        /// replacing the selection in the item handlers.
        /// </summary>
        private bool IsControlKeyPressed
        {
            get { return ( Keyboard.Modifiers & ModifierKeys.Control ) > 0; }
        }

        /// <summary>
        /// Refreshed on each NotifyKeyPressed call; it tells the host whether a selected comment
        /// box is being text-edited.
        /// </summary>
        public bool IsCommentBoxEdited { get; private set; }
    }
}
