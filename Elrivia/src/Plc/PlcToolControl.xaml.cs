/*
 * Hosts the PLC editor in the main window and shows one block diagram system at a time, with a
 * view for each sheet in the sheet combo box and a view for each nested composite, all held in
 * diagramViews. It wires the main window's PLC buttons and menu items and the canvas mouse, key
 * and drag events to the shown view, and it listens to every view to mark the program modified,
 * renumber sequences and queue redraws. Entering a composite pushes the shown view on parentViews,
 * Exit pops it, and picking a sheet clears the stack. New, open and save pass through CanClose and
 * PlcProgramFile, and load and save errors are shown as messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Elrivia.OptiToolsStudio;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;
using Elrivia.OptiToolsStudio.Resources.StringResources;
using Elrivia.Utilities;
using Microsoft.Win32;

namespace Elrivia.Plc
{
    /// <summary>
    /// The PLC tool: the block library beside the drawn diagram of the open program, driven by the
    /// PLC tool bar and menu of the main window.
    /// </summary>
    public partial class PlcToolControl : UserControl
    {
        /// <summary>
        /// Pixels per diagram unit at zoom 1, so that one diagram unit is a millimetre of paper.
        /// </summary>
        private const double DiagramScaling = 4;
        /// <summary>
        /// Taken by casting Application.Current.MainWindow, so the control has to live in a
        /// MainWindow.
        /// </summary>
        private readonly MainWindow mainWindow;
        private readonly PlcDataView plcData;
        /// <summary>
        /// Every view of the program, sheets and sub-diagrams at any depth; the error and
        /// simulation settings are pushed to all of them, and source lookups search them.
        /// </summary>
        private readonly List<BlockDiagramView> diagramViews = new List<BlockDiagramView>();
        /// <summary>
        /// Views left by entering composites, the top being the one Exit returns to; a non-empty
        /// stack enables Exit.
        /// </summary>
        private readonly Stack<BlockDiagramView> parentViews = new Stack<BlockDiagramView>();
        private BlockDiagramSystem system;
        /// <summary>
        /// The diagram on the canvas; every forwarded mouse, key and tool bar action goes to it.
        /// </summary>
        private BlockDiagramView currentView;
        /// <summary>
        /// Empty until the program is saved or opened from a file, which is how SaveProgram knows
        /// to ask for a name.
        /// </summary>
        private string sourceFilePath = "";
        /// <summary>
        /// Set by any change to the program, cleared by a save and when a program is shown.
        /// </summary>
        private bool isModified;
        /// <summary>
        /// Set by Activate and cleared by Deactivate; key forwarding and main window updates from
        /// ShowDiagram happen only while it is set.
        /// </summary>
        private bool isActive;
        private bool showErrors;
        private bool isSimulationRunning;
        /// <summary>
        /// True while a Redraw is queued, so the many changes of one action queue only one.
        /// </summary>
        private bool isRedrawPending;
        /// <summary>
        /// The canvas point of the last right press, so Add Comment Box places the box where the
        /// menu was opened.
        /// </summary>
        private Point contextMenuPosition;

        public PlcToolControl( DriveSystemView driveSystemView, LicenseMenuManager licenseManager )
        {
            // InitializeComponent runs first, since the lines below use the canvas, the library
            // control and the sheet combo box it creates.
            this.InitializeComponent();

            // Set before the library previews and diagrams are drawn, since every view reads it.
            BlockDiagramView.Scaling = DiagramScaling;

            // The PLC data, and with it the block library, comes from the drive system view given
            // to the control.
            this.plcData = driveSystemView.PlcData;
            this.mainWindow = (MainWindow)Application.Current.MainWindow;
            this.blockLibraryControl.Library = this.plcData.BlockLibrary;

            // Every paper size in the enumeration becomes an item of the main window's paper size
            // combo box.
            foreach( PaperSizes paperSize in Enum.GetValues( typeof( PaperSizes ) ) )
            {
                this.mainWindow.plcPaperSizeComboBox.Items.Add( paperSize );
            }

            // Events are wired before the first program is shown, so the sheet selection in
            // ShowSystem reaches OnSheetSelectionChanged and sets currentView.
            this.SetupEvents();
            this.ShowSystem( this.CreateSystem(), "" );
        }

        public delegate void SourceFileNameChangedEventHandler( string name );

        /// <summary>
        /// Raised with the new file name whenever the source path is set: by a new program, an open
        /// and each successful save.
        /// </summary>
        public event SourceFileNameChangedEventHandler SourceFileNameChanged;

        /// <summary>
        /// The file name of the open program, "" for a program never saved.
        /// </summary>
        public string SourceFileName => Path.GetFileName( this.sourceFilePath );

        /// <summary>
        /// Opens a program. A file that cannot be read raises PlcFileLoadException.
        /// </summary>
        public void Initialise( string fileName )
        {
            // FindSimpleBlock lets the loader match block references to library blocks; if Load
            // throws, ShowSystem is never reached and the open program stays.
            this.ShowSystem( PlcProgramFile.Load( fileName, this.plcData.BlockLibrary.FindSimpleBlock ), fileName );
        }

        /// <summary>
        /// Opens a program dropped on the main window once the open one may be closed.
        /// </summary>
        public void DropFile( string filePath )
        {
            // CanClose may save the open program before the dropped file replaces it.
            if( this.CanClose() )
            {
                this.Open( filePath );
            }
        }

        /// <summary>
        /// Asks whether unsaved changes are to be saved. False when the user cancels or the save
        /// fails.
        /// </summary>
        public bool CanClose()
        {
            // An unchanged program can close without asking.
            if( !this.isModified )
            {
                return true;
            }

            MessageBoxResult result = MainWindow.ShowQuestionMessage( "The PLC program has been changed. Save the changes?", "",
                                                                      DriveSupport.Notification.NotificationButtons.YesNoCancel );

            // Yes saves, through Save As when the program has no file yet, and returns whether the
            // save worked.
            if( result == MessageBoxResult.Yes )
            {
                return this.SaveProgram();
            }

            // No discards the changes; Cancel and any other answer return false.
            return result == MessageBoxResult.No;
        }

        public void Activate()
        {
            // The main window controls are shown and refreshed, since the state may have changed
            // while the tool was hidden.
            this.isActive = true;
            this.SetPlcControlsVisibility( Visibility.Visible );
            this.UpdatePlcTool();
            this.UpdateStatusTextBlock();
        }

        public void Deactivate()
        {
            this.isActive = false;
            this.SetPlcControlsVisibility( Visibility.Collapsed );
        }

        /// <summary>
        /// Passes a key pressed in the main window to the shown diagram while the tool is active.
        /// </summary>
        public void NotifyKeyDown( KeyEventArgs eventArguments )
        {
            // currentView is set as soon as the first program is shown, which happens in the
            // constructor.
            if( this.isActive )
            {
                this.currentView.NotifyKeyPressed( eventArguments.Key );
            }
        }

        /// <summary>
        /// Enables the PLC buttons and menu items that apply to the current state.
        /// </summary>
        public void UpdatePlcTool()
        {
            // Each button and its menu item are set together, start and stop on opposite sides of
            // the simulation flag, show and hide errors likewise.
            this.mainWindow.plcStartButton.IsEnabled = this.mainWindow.plcStartMenuItem.IsEnabled = !this.isSimulationRunning;
            this.mainWindow.plcStopButton.IsEnabled = this.mainWindow.plcStopMenuItem.IsEnabled = this.isSimulationRunning;
            this.mainWindow.plcShowErrorsButton.IsEnabled = this.mainWindow.plcShowErrorsMenuItem.IsEnabled = !this.showErrors;
            this.mainWindow.plcHideErrorsButton.IsEnabled = this.mainWindow.plcHideErrorsMenuItem.IsEnabled = this.showErrors;
            // Exit is only enabled inside a composite, when there is a view to return to.
            this.mainWindow.plcExitButton.IsEnabled = this.mainWindow.plcExitMenuItem.IsEnabled = this.parentViews.Count > 0;
            // Delete Sheet is off on the first sheet at index 0, which the system refuses to
            // remove anyway.
            this.mainWindow.plcDeleteSheetButton.IsEnabled = this.mainWindow.plcDeleteSheetMenuItem.IsEnabled = this.sheetComboBox.SelectedIndex > 0;
        }

        /// <summary>
        /// Shows the drive type and firmware of the program and the path of the shown diagram.
        /// </summary>
        public void UpdateStatusTextBlock()
        {
            // Stack enumeration gives the top first, so Reverse puts the sheet first: on sheet S,
            // after entering A and then B, the path reads "S / A / B".
            var path = this.parentViews.Reverse().Select( view => view.Name ).Concat( new[] { this.currentView.Name } );

            // The drive type and firmware come from the program shown, which can differ from those
            // of the connected drive.
            this.mainWindow.statusTextBlock.Text = string.Format( "PLC {0} V{1}: {2}", this.system.DriveType, this.system.FirmwareVersion, string.Join( " / ", path ) );
        }

        /// <summary>
        /// Most commands have both a tool bar button and a menu item bound to the same handler, and
        /// many act directly on currentView, so they follow whichever diagram is shown.
        /// </summary>
        private void SetupEvents()
        {
            this.mainWindow.plcNewButton.Click += this.OnNewClick;
            this.mainWindow.plcNewProgramMenuItem.Click += this.OnNewClick;
            this.mainWindow.plcLoadButton.Click += this.OnOpenClick;
            this.mainWindow.plcLoadProgramMenuItem.Click += this.OnOpenClick;
            // The save result is not used here; Save shows its own error message on failure.
            this.mainWindow.plcSaveButton.Click += ( sender, eventArguments ) => this.SaveProgram();
            this.mainWindow.plcSaveProgramMenuItem.Click += ( sender, eventArguments ) => this.SaveProgram();
            this.mainWindow.plcSaveProgramAsMenuItem.Click += ( sender, eventArguments ) => this.SaveProgramAs();
            this.mainWindow.plcPaperSizeComboBox.SelectionChanged += this.OnPaperSizeSelectionChanged;
            this.mainWindow.plcPrintButton.Click += this.OnPrintClick;
            // Copy, cut, paste and zoom are passed straight to the shown view.
            this.mainWindow.plcCopyButton.Click += ( sender, eventArguments ) => this.currentView.Copy();
            this.mainWindow.plcCutButton.Click += ( sender, eventArguments ) => this.currentView.Cut();
            this.mainWindow.plcPasteButton.Click += ( sender, eventArguments ) => this.currentView.Paste();
            this.mainWindow.plcZoomInButton.Click += ( sender, eventArguments ) => this.currentView.ZoomIn();
            this.mainWindow.plcZoomInMenuItem.Click += ( sender, eventArguments ) => this.currentView.ZoomIn();
            this.mainWindow.plcZoomOutButton.Click += ( sender, eventArguments ) => this.currentView.ZoomOut();
            this.mainWindow.plcZoomOutMenuItem.Click += ( sender, eventArguments ) => this.currentView.ZoomOut();
            this.mainWindow.plcNewSheetButton.Click += this.OnAddSheetClick;
            this.mainWindow.plcAddSheetMenuItem.Click += this.OnAddSheetClick;
            this.mainWindow.plcDeleteSheetButton.Click += this.OnDeleteSheetClick;
            this.mainWindow.plcDeleteSheetMenuItem.Click += this.OnDeleteSheetClick;
            this.mainWindow.plcShowErrorsButton.Click += ( sender, eventArguments ) => this.SetShowErrors( true );
            this.mainWindow.plcShowErrorsMenuItem.Click += ( sender, eventArguments ) => this.SetShowErrors( true );
            this.mainWindow.plcHideErrorsButton.Click += ( sender, eventArguments ) => this.SetShowErrors( false );
            this.mainWindow.plcHideErrorsMenuItem.Click += ( sender, eventArguments ) => this.SetShowErrors( false );
            this.mainWindow.plcStartButton.Click += ( sender, eventArguments ) => this.SetSimulationRunning( true );
            this.mainWindow.plcStartMenuItem.Click += ( sender, eventArguments ) => this.SetSimulationRunning( true );
            this.mainWindow.plcStopButton.Click += ( sender, eventArguments ) => this.SetSimulationRunning( false );
            this.mainWindow.plcStopMenuItem.Click += ( sender, eventArguments ) => this.SetSimulationRunning( false );
            this.mainWindow.plcEnterButton.Click += this.OnEnterClick;
            this.mainWindow.plcEnterMenuItem.Click += this.OnEnterClick;
            this.mainWindow.plcExitButton.Click += this.OnExitClick;
            this.mainWindow.plcExitMenuItem.Click += this.OnExitClick;

            this.sheetComboBox.SelectionChanged += this.OnSheetSelectionChanged;
            // Uses the point stored by the last right press, so the new box appears where the menu
            // was opened.
            this.addCommentBoxMenuItem.Click += ( sender, eventArguments ) => this.currentView.CreateCommentBox( this.contextMenuPosition );

            // Presses reach the view before and after the graphics under the mouse, as it expects.
            this.diagramCanvas.PreviewMouseLeftButtonDown += ( sender, eventArguments ) => this.currentView.NotifyPreviewLeftMouseButtonPressed( eventArguments.GetPosition( this.diagramCanvas ) );
            // Positions are taken relative to the canvas, so they are in diagram coordinates
            // whatever the zoom and scroll.
            this.diagramCanvas.MouseLeftButtonDown += ( sender, eventArguments ) => this.currentView.NotifyLeftMouseButtonPressed( eventArguments.GetPosition( this.diagramCanvas ) );
            // The release handler also tells the view whether the release happened on the paper.
            this.diagramScrollViewer.PreviewMouseLeftButtonUp += this.OnPreviewMouseLeftButtonUp;
            // Releases off the paper end a drag too, as moves follow the mouse over the whole viewer.
            this.diagramScrollViewer.MouseLeftButtonUp += ( sender, eventArguments ) => this.currentView.NotifyLeftMouseButtonReleased( eventArguments.GetPosition( this.diagramCanvas ) );
            // Stored on the preview event, so it is set before the context menu opens.
            this.diagramCanvas.PreviewMouseRightButtonDown += ( sender, eventArguments ) => this.contextMenuPosition = eventArguments.GetPosition( this.diagramCanvas );
            // Moves are read on the whole viewer with canvas positions, so they can lie off the
            // paper, negative or beyond its size.
            this.diagramScrollViewer.MouseMove += ( sender, eventArguments ) =>
                this.currentView.NotifyMouseMoved( eventArguments.GetPosition( this.diagramCanvas ), eventArguments.LeftButton == MouseButtonState.Pressed );
            this.diagramCanvas.MouseEnter += ( sender, eventArguments ) => this.currentView.NotifyMouseEntered();
            this.diagramCanvas.MouseLeave += ( sender, eventArguments ) => this.currentView.NotifyMouseLeft();
            // The wheel is taken by the view and marked handled, so the viewer does not scroll by
            // it.
            this.diagramCanvas.PreviewMouseWheel += this.OnPreviewMouseWheel;
            this.diagramScrollViewer.PreviewKeyDown += this.OnPreviewKeyDown;
            // DragEnter and DragOver share one handler so the copy cursor shows from the moment a
            // block drag arrives.
            this.diagramCanvas.DragEnter += this.OnDragOver;
            this.diagramCanvas.DragOver += this.OnDragOver;
            this.diagramCanvas.Drop += this.OnDrop;
        }

        private void SetPlcControlsVisibility( Visibility visibility )
        {
            // The PLC tool bar, menu and file menu items are shown or collapsed together.
            this.mainWindow.plcToolBar.Visibility = visibility;
            this.mainWindow.plcMenu.Visibility = visibility;
            this.mainWindow.plcNewProgramMenuItem.Visibility = visibility;
            this.mainWindow.plcLoadProgramMenuItem.Visibility = visibility;
            this.mainWindow.plcSaveProgramMenuItem.Visibility = visibility;
            this.mainWindow.plcSaveProgramAsMenuItem.Visibility = visibility;
            this.mainWindow.plcRecentProgramsMenuItem.Visibility = visibility;
            this.mainWindow.plcLoadDataFileMenuItem.Visibility = visibility;
            this.mainWindow.plcSaveDataFileMenuItem.Visibility = visibility;
        }

        /// <summary>
        /// A new program for the drive type and PLC firmware of the drive.
        /// </summary>
        private BlockDiagramSystem CreateSystem()
        {
            decimal firmwareVersion;
            // A version that does not parse leaves firmwareVersion at 0; the invariant culture
            // makes "1.5" read as 1.5 on any machine.
            decimal.TryParse( this.plcData.FirmwareVersion, NumberStyles.Number, CultureInfo.InvariantCulture, out firmwareVersion );

            // The new program has an empty name until it is saved, when Save names it after the
            // file.
            return new BlockDiagramSystem( "", this.plcData.DriveType, firmwareVersion );
        }

        private void ShowSystem( BlockDiagramSystem blockDiagramSystem, string filePath )
        {
            // The old views, the parent stack and the sheet list are dropped before the new sheets
            // get views.
            this.system = blockDiagramSystem;
            this.diagramViews.Clear();
            this.parentViews.Clear();
            this.sheetComboBox.Items.Clear();

            foreach( CompositeBlock sheet in this.system.Blocks )
            {
                this.AddSheetView( sheet );
            }

            // Subscribed after the first views are made, so existing sheets are not added twice.
            this.system.Blocks.Added += this.OnSheetAdded;
            this.system.Blocks.Removed += this.OnSheetRemoved;

            // Selecting index 0 raises OnSheetSelectionChanged, which shows the first sheet.
            this.sheetComboBox.SelectedIndex = 0;
            // A freshly shown program counts as unchanged.
            this.isModified = false;
            this.SetSourceFilePath( filePath );
        }

        private void SetSourceFilePath( string filePath )
        {
            this.sourceFilePath = filePath;

            // The event is raised only when something has subscribed to it.
            if( this.SourceFileNameChanged != null )
            {
                this.SourceFileNameChanged( this.SourceFileName );
            }
        }

        private void Open( string filePath )
        {
            try
            {
                this.Initialise( filePath );
            }
            catch( PlcFileLoadException exception )
            {
                // A load error is shown with the resource prefix, and the open program stays
                // unchanged.
                MainWindow.ShowErrorMessage( Strings.failLoadFile + " " + exception.Message );
            }
        }

        private bool SaveProgram()
        {
            // An empty path means the program was never saved, so the user is asked for a file.
            return this.sourceFilePath == "" ? this.SaveProgramAs() : this.Save( this.sourceFilePath );
        }

        private bool SaveProgramAs()
        {
            var dialog = new SaveFileDialog { Filter = FileFilter, FileName = this.SourceFileName };

            // A cancelled dialog returns false without saving.
            return dialog.ShowDialog() == true && this.Save( dialog.FileName );
        }

        /// <summary>
        /// The program takes the name of its file and the time of the save.
        /// </summary>
        private bool Save( string filePath )
        {
            // Example: saving to a file named Pump with any extension names the program Pump.
            this.system.Name = Path.GetFileNameWithoutExtension( filePath );
            // A sortable, culture-independent timestamp, so it reads the same on any machine.
            this.system.DateLastModified = DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture );

            try
            {
                PlcProgramFile.Save( this.system, filePath );
            }
            catch( PlcFileSaveException exception )
            {
                MainWindow.ShowErrorMessage( exception.Message );
                return false;
            }

            // Only after a successful save are the changes marked saved and the path taken.
            this.isModified = false;
            this.SetSourceFilePath( filePath );
            return true;
        }

        private static string FileFilter => string.Format( "*{0}|*{0}", BrandingStrings.plcProgramFileExtension );

        private void OnNewClick( object sender, RoutedEventArgs eventArguments )
        {
            // CanClose may save or cancel; the new program replaces the open one only when it
            // allows.
            if( this.CanClose() )
            {
                this.ShowSystem( this.CreateSystem(), "" );
            }
        }

        private void OnOpenClick( object sender, RoutedEventArgs eventArguments )
        {
            var dialog = new OpenFileDialog { Filter = FileFilter };

            // CanClose is asked before the file dialog, so changes may already be saved when the
            // user then cancels the dialog.
            if( this.CanClose() && dialog.ShowDialog() == true )
            {
                this.Open( dialog.FileName );
            }
        }

        private void OnAddSheetClick( object sender, RoutedEventArgs eventArguments )
        {
            // Named by count, so with 2 sheets the new one is "Sheet 3"; AddBlock raises Added,
            // whose handler appends the new view to the combo box, so the last index selects it.
            this.system.AddBlock( "Sheet " + ( this.system.Blocks.Count + 1 ) );
            this.sheetComboBox.SelectedIndex = this.sheetComboBox.Items.Count - 1;
        }

        /// <summary>
        /// The first sheet cannot be deleted; the system refuses it.
        /// </summary>
        private void OnDeleteSheetClick( object sender, RoutedEventArgs eventArguments )
        {
            try
            {
                // A successful removal raises Removed, handled by OnSheetRemoved, which drops the
                // view and returns to the first sheet.
                this.system.RemoveBlock( ( (BlockDiagramView)this.sheetComboBox.SelectedItem ).CompositeBlock );
            }
            catch( ApplicationException exception )
            {
                MainWindow.ShowErrorMessage( exception.Message );
            }
        }

        private void OnPaperSizeSelectionChanged( object sender, SelectionChangedEventArgs eventArguments )
        {
            // A null selection changes nothing.
            if( this.mainWindow.plcPaperSizeComboBox.SelectedItem != null )
            {
                // ShowDiagram sets currentView before choosing the paper size, so the size written
                // here goes back to the view that is now shown.
                this.currentView.PaperSize = (PaperSizes)this.mainWindow.plcPaperSizeComboBox.SelectedItem;
            }
        }

        /// <summary>
        /// Prints the shown diagram on as many pages as its paper needs.
        /// </summary>
        private void OnPrintClick( object sender, RoutedEventArgs eventArguments )
        {
            var printDialog = new PrintDialog();

            if( printDialog.ShowDialog() == true )
            {
                // The paper is tiled by the printable area, row by row: 420 by 297 paper on 200 by
                // 280 pages gives x at 0, 200, 400 and y at 0, 280, so six pages.
                var pageSize = new Size( printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight );
                var document = new FixedDocument();

                for( double y = 0; y < this.currentView.PaperHeight; y += pageSize.Height )
                {
                    for( double x = 0; x < this.currentView.PaperWidth; x += pageSize.Width )
                    {
                        // CreatePrintPage is the delegate Track gave the view, which builds fresh
                        // graphics shifted by the page origin.
                        document.Pages.Add( new PageContent { Child = this.currentView.CreatePrintPage( pageSize, new Point( x, y ) ) } );
                    }
                }

                // The job is named after the printed diagram.
                printDialog.PrintDocument( document.DocumentPaginator, this.currentView.Name );
            }
        }

        private void SetShowErrors( bool value )
        {
            // Stored so that views tracked later start with the same setting.
            this.showErrors = value;

            foreach( BlockDiagramView view in this.diagramViews )
            {
                view.ShowErrors = value;
            }

            this.UpdatePlcTool();
        }

        private void SetSimulationRunning( bool value )
        {
            // Every view gets the flag, not only the shown one, so diagrams entered during a
            // simulation show it too.
            this.isSimulationRunning = value;

            foreach( BlockDiagramView view in this.diagramViews )
            {
                view.IsSimulationRunning = value;
            }

            this.UpdatePlcTool();
        }

        /// <summary>
        /// Opens the diagram of the first selected composite block.
        /// </summary>
        private void OnEnterClick( object sender, RoutedEventArgs eventArguments )
        {
            // Only the first composite in the selection's order is entered; a selection without
            // one does nothing.
            foreach( BlockView blockView in this.currentView.SelectionManager.SelectedBlocks )
            {
                if( blockView.Block.Block is CompositeBlock )
                {
                    this.OnRequestDiagramChange( (CompositeBlock)blockView.Block.Block );
                    break;
                }
            }
        }

        private void OnExitClick( object sender, RoutedEventArgs eventArguments )
        {
            if( this.parentViews.Count > 0 )
            {
                // The view is popped, not pushed again, so each Exit climbs one level.
                this.ShowDiagram( this.parentViews.Pop() );
            }
        }

        private void OnRequestDiagramChange( CompositeBlock compositeBlock )
        {
            // First throws when no tracked view holds the composite, so every composite's view has
            // to be tracked first.
            var view = this.diagramViews.First( diagramView => diagramView.CompositeBlock == compositeBlock );

            // The shown view is pushed first, so Exit returns to it.
            this.parentViews.Push( this.currentView );
            this.ShowDiagram( view );
        }

        private void OnSheetSelectionChanged( object sender, SelectionChangedEventArgs eventArguments )
        {
            if( this.sheetComboBox.SelectedItem != null )
            {
                // Picking a sheet always starts at its top level, forgetting any composites
                // entered.
                this.parentViews.Clear();
                this.ShowDiagram( (BlockDiagramView)this.sheetComboBox.SelectedItem );
            }
        }

        private void ShowDiagram( BlockDiagramView view )
        {
            // currentView is set before the paper size combo box, whose change handler writes the
            // size back to the view now shown.
            this.currentView = view;
            this.mainWindow.plcPaperSizeComboBox.SelectedItem = view.PaperSize;
            // The zoom is applied as a layout transform, so the scroll viewer sees the scaled
            // size.
            this.diagramCanvas.LayoutTransform = new ScaleTransform( view.ZoomFactor, view.ZoomFactor );
            this.Redraw();

            // Main window controls are only touched while the tool is active.
            if( this.isActive )
            {
                this.UpdatePlcTool();
                this.UpdateStatusTextBlock();
            }
        }

        /// <summary>
        /// Draws the shown diagram again from its views.
        /// </summary>
        private void Redraw()
        {
            // The flag is cleared first, so changes that happen after this point queue another
            // redraw.
            this.isRedrawPending = false;
            this.diagramCanvas.Children.Clear();
            // The canvas takes the paper size, which sets the scroll range and the bounds of the
            // on-paper test in OnPreviewMouseLeftButtonUp.
            this.diagramCanvas.Width = this.currentView.PaperWidth;
            this.diagramCanvas.Height = this.currentView.PaperHeight;
            AddGraphics( this.currentView, this.diagramCanvas );
        }

        /// <summary>
        /// Nets are drawn below the comment boxes, connectors and blocks; blocks in their view order.
        /// </summary>
        private static void AddGraphics( BlockDiagramView view, Panel panel )
        {
            // Later children draw over earlier ones, which gives the stacking order.
            foreach( NetView netView in view.NetViews )
            {
                panel.Children.Add( new NetGraphic( netView ) );
            }

            foreach( CommentBoxView commentBoxView in view.CommentBoxViews )
            {
                panel.Children.Add( new CommentBoxGraphic( commentBoxView ) );
            }

            foreach( InternalConnectorView connectorView in view.InternalConnectorViews )
            {
                panel.Children.Add( new InternalConnectorGraphic( connectorView, true ) );
            }

            foreach( BlockView blockView in view.BlockViews )
            {
                panel.Children.Add( CreateBlockGraphic( blockView ) );
            }
        }

        /// <summary>
        /// The graphic for the block type, chosen as the block library does; composites are drawn
        /// as function blocks.
        /// </summary>
        private static UserControl CreateBlockGraphic( BlockView blockView )
        {
            // Composites share the function block graphic; any type not listed here throws.
            if( blockView.Type == BlockType.Function || blockView.Type == BlockType.Composite )
            {
                return new FunctionBlockGraphic( blockView, true );
            }
            else if( blockView.Type == BlockType.Input || blockView.Type == BlockType.Constant || blockView.Type == BlockType.Output )
            {
                return new InputOutputGraphic( blockView, true );
            }
            else if( blockView.Type == BlockType.LinkFrom || blockView.Type == BlockType.LinkTo )
            {
                return new LinkBlockGraphic( blockView, true );
            }
            else
            {
                throw new ApplicationException( "Unknown block type" );
            }
        }

        /// <summary>
        /// A page showing the part of a diagram that starts at pageOrigin.
        /// </summary>
        private static FixedPage CreatePrintablePage( BlockDiagramView view, Size pageSize, Point pageOrigin )
        {
            // Graphics are built anew for each page rather than taken from the screen canvas,
            // because a WPF element can have only one parent.
            var page = new FixedPage { Width = pageSize.Width, Height = pageSize.Height };
            // Shifting by minus the origin moves the diagram point at the origin to the page's
            // top-left corner.
            var canvas = new Canvas { RenderTransform = new TranslateTransform( -pageOrigin.X, -pageOrigin.Y ) };

            AddGraphics( view, canvas );
            page.Children.Add( canvas );
            return page;
        }

        private void AddSheetView( CompositeBlock sheet )
        {
            // FindSourceDescription is passed in as the way to describe a block's signal source.
            var view = new BlockDiagramView( sheet, DiagramType.Sheet, this.plcData.BlockLibrary.FindSimpleBlock, this.FindSourceDescription );

            // Sub-diagrams at any depth pass these requests up to their sheet.
            view.SubDiagramViewAdded += ( diagramView, subDiagramView ) => this.Track( subDiagramView );
            // Removals at any depth untrack the sub-diagram and may send the display back to the
            // sheet.
            view.SubDiagramViewRemoved += this.OnSubDiagramViewRemoved;
            view.RequestFindBlocks += this.OnRequestFindBlocks;
            // Hide Found Blocks reuses the find path with no block.
            view.RequestHideFoundBlocks += blockView => this.OnRequestFindBlocks( null );
            // Refresh makes the combo box show a renamed sheet's new name.
            view.NameChanged += ( blockDiagram, name ) => this.sheetComboBox.Items.Refresh();

            // The view is tracked before it becomes selectable, so its settings are in place when
            // it is shown.
            this.Track( view );
            this.sheetComboBox.Items.Add( view );
        }

        /// <summary>
        /// A link-from block takes its signal from the link-to blocks of the same label, named by
        /// the diagrams that hold them. Other blocks have no source to describe.
        /// </summary>
        private string FindSourceDescription( BlockInstantiation block )
        {
            // Only link-from blocks have a source to describe.
            if( block.Block.Type != BlockType.LinkFrom )
            {
                return null;
            }

            var label = LinkLabel( block );
            // All tracked views are searched, sub-diagrams included: a link-from labelled X with
            // link-to X blocks on two sheets gives both sheet names; with none it gives an empty
            // string.
            var sources = this.diagramViews.Where( view => view.CompositeBlock.SubBlocks.Any(
                subBlock => subBlock.Block.Type == BlockType.LinkTo && LinkLabel( subBlock ) == label ) );

            return string.Join( ", ", sources.Select( view => view.Name ) );
        }

        /// <summary>
        /// The label of a link block is its string property.
        /// </summary>
        private static string LinkLabel( BlockInstantiation block )
        {
            // The label is null when the block has no string property.
            return block.Properties.OfType<StringPropertyInstantiation>().Select( property => property.Value ).FirstOrDefault();
        }

        /// <summary>
        /// The renumbering gives the new sheet the program's highest sequence number, after which
        /// blocks dropped on it are numbered.
        /// </summary>
        private void OnSheetAdded( CompositeBlock sheet )
        {
            this.AddSheetView( sheet );
            // The view exists before the renumbering runs, and the program is marked changed.
            this.OnBlockCompositionChanged();
        }

        private void OnSheetRemoved( CompositeBlock sheet )
        {
            // First finds the view that belongs to the removed sheet.
            var view = this.diagramViews.First( diagramView => diagramView.CompositeBlock == sheet );

            this.Untrack( view );
            this.sheetComboBox.Items.Remove( view );
            // Selecting the first sheet shows it and clears any entered composites.
            this.sheetComboBox.SelectedIndex = 0;
            // Removing a sheet renumbers the program's sequence and marks it changed.
            this.OnBlockCompositionChanged();
        }

        /// <summary>
        /// Follows a diagram view and the sub-diagram views inside it.
        /// </summary>
        private void Track( BlockDiagramView view )
        {
            // New views take the current error and simulation settings, so a sub-diagram made
            // later matches the rest.
            this.diagramViews.Add( view );
            view.ShowErrors = this.showErrors;
            view.IsSimulationRunning = this.isSimulationRunning;
            // The page builder is bound to this view for OnPrintClick.
            view.CreatePrintablePage = ( pageSize, pageOrigin ) => CreatePrintablePage( view, pageSize, pageOrigin );

            // A diagram change marks the program changed and refreshes error marks; a sequence
            // change only marks it changed.
            view.Changed += () => this.OnDiagramChanged( view );
            view.SequenceChanged += this.OnChanged;
            view.BlockCompositionChanged += this.OnBlockCompositionChanged;
            view.RequestDiagramChange += this.OnRequestDiagramChange;
            view.ZoomChanged += this.OnZoomChanged;
            view.RequestPan += this.OnRequestPan;
            // A paper change both marks the program changed and redraws the view when it is shown.
            view.PaperChanged += blockDiagram =>
            {
                this.OnChanged();
                this.OnContentChanged( view );
            };
            view.BlockOrderChanged += () => this.OnContentChanged( view );
            // Any element added to or removed from the view's collections redraws it when it is
            // shown.
            view.BlockViews.Added += blockView => this.OnContentChanged( view );
            view.BlockViews.Removed += blockView => this.OnContentChanged( view );
            view.NetViews.Added += netView => this.OnContentChanged( view );
            view.NetViews.Removed += netView => this.OnContentChanged( view );
            view.InternalConnectorViews.Added += connectorView => this.OnContentChanged( view );
            view.InternalConnectorViews.Removed += connectorView => this.OnContentChanged( view );
            view.CommentBoxViews.Added += commentBoxView => this.OnContentChanged( view );
            view.CommentBoxViews.Removed += commentBoxView => this.OnContentChanged( view );

            // Sub-diagrams that exist now are tracked at once; later ones arrive through
            // SubDiagramViewAdded.
            foreach( BlockDiagramView subDiagram in view.SubDiagrams )
            {
                this.Track( subDiagram );
            }
        }

        private void Untrack( BlockDiagramView view )
        {
            // Removes the view and its sub-diagrams from the list, so they get no further settings
            // and count for no source lookups.
            this.diagramViews.Remove( view );

            foreach( BlockDiagramView subDiagram in view.SubDiagrams )
            {
                this.Untrack( subDiagram );
            }
        }

        /// <summary>
        /// When the shown diagram goes with its composite block, its sheet is shown instead.
        /// </summary>
        private void OnSubDiagramViewRemoved( BlockDiagramView diagramView, BlockDiagramView subDiagramView )
        {
            // The sub-diagram and its own sub-diagrams leave the tracked list.
            this.Untrack( subDiagramView );

            // Not contained means the shown view was the removed one or lay inside it.
            if( !this.diagramViews.Contains( this.currentView ) )
            {
                this.parentViews.Clear();
                this.ShowDiagram( (BlockDiagramView)this.sheetComboBox.SelectedItem );
            }
        }

        /// <summary>
        /// One action can add or remove many views (a paste, a delete), so the shown diagram is
        /// drawn again once, after the action.
        /// </summary>
        private void OnContentChanged( BlockDiagramView view )
        {
            // Changes to views not on the canvas are ignored, since ShowDiagram redraws whenever
            // the shown view changes.
            if( view == this.currentView && !this.isRedrawPending )
            {
                this.isRedrawPending = true;
                // BeginInvoke queues Redraw to run after the current handler returns, so the many
                // events of one action give one redraw.
                this.Dispatcher.BeginInvoke( DispatcherPriority.Normal, new Action( this.Redraw ) );
            }
        }

        private void OnChanged()
        {
            this.isModified = true;
        }

        /// <summary>
        /// Shown error marks are worked out again, as the change may have joined or cut nets.
        /// </summary>
        private void OnDiagramChanged( BlockDiagramView view )
        {
            // Every diagram change marks the program changed, whether or not errors are shown.
            this.OnChanged();

            // Only when errors are shown; hidden marks need no update.
            if( this.showErrors )
            {
                view.ShowErrors = true;
            }
        }

        /// <summary>
        /// Blocks added or removed anywhere renumber the sequence of the whole program.
        /// </summary>
        private void OnBlockCompositionChanged()
        {
            this.isModified = true;
            // The whole program is renumbered, not only the diagram that changed.
            this.system.UpdateSequenceNumbers();
        }

        private void OnRequestFindBlocks( BlockView blockView )
        {
            // Only the sheet views in the combo box are asked; null is what Hide Found Blocks
            // passes.
            foreach( BlockDiagramView sheetView in this.sheetComboBox.Items )
            {
                sheetView.FindBlocks( blockView );
            }
        }

        private void OnZoomChanged( BlockDiagramView view )
        {
            if( view == this.currentView )
            {
                // UpdateLayout makes the scroll extent follow the new size at once.
                this.diagramCanvas.LayoutTransform = new ScaleTransform( view.ZoomFactor, view.ZoomFactor );
                this.diagramScrollViewer.UpdateLayout();
            }
        }

        private void OnRequestPan( double distanceX, double distanceY )
        {
            // Subtracting moves the content with the drag: from offset 100 a pan of 10 scrolls to
            // 90.
            this.diagramScrollViewer.ScrollToHorizontalOffset( this.diagramScrollViewer.HorizontalOffset - distanceX );
            this.diagramScrollViewer.ScrollToVerticalOffset( this.diagramScrollViewer.VerticalOffset - distanceY );
        }

        private void OnPreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs eventArguments )
        {
            var position = eventArguments.GetPosition( this.diagramCanvas );
            // Checked in canvas coordinates against the canvas's own size: on a canvas 1000 wide,
            // x of -3 or 1001 is off the paper.
            var mouseWithinPaper = position.X >= 0 && position.Y >= 0 && position.X <= this.diagramCanvas.ActualWidth && position.Y <= this.diagramCanvas.ActualHeight;

            this.currentView.NotifyPreviewLeftMouseButtonReleased( position, mouseWithinPaper );
        }

        private void OnPreviewMouseWheel( object sender, MouseWheelEventArgs eventArguments )
        {
            this.currentView.NotifyMouseWheel( eventArguments.Delta, eventArguments.GetPosition( this.diagramCanvas ) );
            // Marked handled so the scroll viewer does not also scroll by the wheel.
            eventArguments.Handled = true;
        }

        /// <summary>
        /// A click on the diagram focuses the viewer, which would scroll with the arrow keys that
        /// move the selection and keep them from the main window; they go to the diagram instead.
        /// </summary>
        private void OnPreviewKeyDown( object sender, KeyEventArgs eventArguments )
        {
            var key = eventArguments.Key;

            // Only when the viewer itself has the focus; arrows aimed at a focused child keep
            // their normal effect.
            if( eventArguments.OriginalSource == this.diagramScrollViewer && ( key == Key.Left || key == Key.Right || key == Key.Up || key == Key.Down ) )
            {
                this.NotifyKeyDown( eventArguments );
                eventArguments.Handled = true;
            }
        }

        private void OnDragOver( object sender, DragEventArgs eventArguments )
        {
            // Only drags carrying "Block" data are accepted, and as a copy.
            if( eventArguments.Data.GetDataPresent( "Block" ) )
            {
                eventArguments.Effects = DragDropEffects.Copy;
                eventArguments.Handled = true;
            }
        }

        private void OnDrop( object sender, DragEventArgs eventArguments )
        {
            if( eventArguments.Data.GetDataPresent( "Block" ) )
            {
                // The block is made at the drop point in canvas coordinates on the shown diagram.
                this.currentView.CreateBlockFromDragData( (BlockDragData)eventArguments.Data.GetData( "Block" ), eventArguments.GetPosition( this.diagramCanvas ) );
                eventArguments.Handled = true;
            }
        }
    }
}
