/*
 * Shows the groups of a BlockLibrary as items under a tree node and, for the selected group, fills
 * a stack panel with one block or connector graphic per library entry. Setting Library rebuilds
 * the tree and the treeItemGroupMap that ties each tree item back to its group, then loads the
 * first group. LoadSelectedGroup recreates every view and records it in blockViewEntryMap or
 * connectorViewEntryMap. A left-button press on a view then looks up its entry and starts a copy
 * drag that carries it. The control stays disabled while no library is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Elrivia.Plc
{
    /// <summary>
    /// Interaction logic for BlockLibraryControl.xaml
    /// </summary>
    public partial class BlockLibraryControl : UserControl
    {
        /// <summary>
        /// These two maps link each block view and each connector view now shown in the palette to
        /// the entry it was built from, so the press handlers can recover the entry; both are
        /// emptied and refilled on every group load.
        /// </summary>
        private readonly Dictionary<BlockView, BlockLibraryEntry> blockViewEntryMap = new Dictionary<BlockView, BlockLibraryEntry>();
        private readonly Dictionary<InternalConnectorView, BlockLibraryEntry> connectorViewEntryMap = new Dictionary<InternalConnectorView, BlockLibraryEntry>();
        private BlockLibrary library;
        private BlockLibraryGroup selectedGroup;
        /// <summary>
        /// Links each generated tree item to its group so selection events can be resolved; rebuilt
        /// together with the tree items in CreateSelectionTree.
        /// </summary>
        private readonly Dictionary<TreeViewItem, BlockLibraryGroup> treeItemGroupMap = new Dictionary<TreeViewItem, BlockLibraryGroup>();

        public BlockLibraryControl()
        {
            this.InitializeComponent();
            // Stays disabled until a non-null Library is assigned.
            this.IsEnabled = false;
        }

        public BlockLibrary Library
        {
            get
            {
                return this.library;
            }
            set
            {
                this.library = value;
                // Only the tree items are removed on null; the palette and the view maps keep
                // their content until the next group load.
                if ( this.library == null )
                {
                    this.IsEnabled = false;
                    this.blockGroupsTreeViewItem.Items.Clear();
                }
                else
                {
                    this.IsEnabled = true;
                    this.CreateSelectionTree();
                    // With at least one group, the first one becomes current. Selecting its tree
                    // item can raise Selected and reload through OnGroupSelected. The direct
                    // LoadSelectedGroup call still fills the palette if the reflection call in
                    // SelectItem has no effect.
                    if ( this.blockGroupsTreeViewItem.Items.Count > 0 )
                    {
                        this.selectedGroup = this.treeItemGroupMap[this.blockGroupsTreeViewItem.Items[0] as TreeViewItem];
                        this.SelectItem( this.blockGroupsTreeViewItem.Items[0] as TreeViewItem );
                        this.LoadSelectedGroup();
                    }
                }
            }
        }

        private void CreateSelectionTree()
        {
            // Clearing both first keeps the tree and the map in step, so each item added below has
            // exactly one map entry.
            this.blockGroupsTreeViewItem.Items.Clear();
            this.treeItemGroupMap.Clear();
            foreach ( BlockLibraryGroup group in this.library.Groups )
            {
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;
                panel.Margin = new System.Windows.Thickness( -20, 0, -20, 0 );
                panel.Width = 140;

                Image iconImage = new Image();
                iconImage.Source = group.Icon;
                panel.Children.Add( iconImage );

                Label textLabel = new Label();
                textLabel.Content = group.Name;
                textLabel.VerticalContentAlignment = VerticalAlignment.Center;
                panel.Children.Add( textLabel );

                TreeViewItem treeItem = new TreeViewItem();
                treeItem.Header = panel;
                // Every item shares one handler, which maps the sender back to its group through
                // treeItemGroupMap.
                treeItem.Selected += OnGroupSelected;
                this.blockGroupsTreeViewItem.Items.Add( treeItem );
                this.treeItemGroupMap.Add( treeItem, group );
            }
        }

        /// <summary>
        /// Current selected group changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void OnGroupSelected( object sender, RoutedEventArgs arguments )
        {
            // The sender must be an item created by CreateSelectionTree, otherwise the dictionary
            // lookup throws KeyNotFoundException.
            this.selectedGroup = this.treeItemGroupMap[sender as TreeViewItem];
            this.LoadSelectedGroup();
        }

        /// <summary>
        /// Load graphics for curretn selected group
        /// </summary>
        private void LoadSelectedGroup()
        {
            // Old views and their map entries are dropped before new ones are built, so the maps
            // only hold views that are on screen. With no selected group the palette stays empty,
            // and entries of any type other than the three handled below are skipped.
            this.blockSelectionStackPanel.Children.Clear();
            this.blockViewEntryMap.Clear();
            this.connectorViewEntryMap.Clear();

            if ( this.selectedGroup != null )
            {
                foreach ( BlockLibraryEntry entry in this.selectedGroup.Entries )
                {
                    if ( entry is SimpleBlockLibraryEntry )
                    {
                        this.blockSelectionStackPanel.Children.Add( this.CreateSimpleBlockGraphic( entry as SimpleBlockLibraryEntry ) );
                    }
                    else if ( entry is CompositeBlockLibraryEntry )
                    {
                        this.blockSelectionStackPanel.Children.Add( this.CreateCompositeBlockGraphic( entry as CompositeBlockLibraryEntry ) );
                    }
                    else if ( entry is InternalConnectorLibraryEntry )
                    {
                        this.blockSelectionStackPanel.Children.Add( this.CreateInternalConnectorGraphic( entry as InternalConnectorLibraryEntry ) );
                    }
                }
            }
        }

        private UserControl CreateSimpleBlockGraphic( SimpleBlockLibraryEntry entry )
        {
            // The block is placed at a default Position only to build a view for display; this
            // view is the map key that MouseLeftButtonPressed later hands back. Functions,
            // input/constant/output blocks and link blocks each get their own graphic. Any other
            // type throws ApplicationException, which also stops the rest of the group from
            // loading.
            BlockView blockView = new BlockView( new BlockInstantiation( entry.Block, new Position() ), null );
            this.blockViewEntryMap.Add( blockView, entry);
            blockView.MouseLeftButtonPressed += OnBlockMouseLeftButtonPressed;

            if ( blockView.Type == BlockType.Function )
            {
                return new FunctionBlockGraphic( blockView, false );
            }
            else if ( blockView.Type == BlockType.Input || blockView.Type == BlockType.Constant || blockView.Type == BlockType.Output )
            {
                return new InputOutputGraphic( blockView, false );
            }
            else if ( blockView.Type == BlockType.LinkFrom || blockView.Type == BlockType.LinkTo )
            {
                return new LinkBlockGraphic( blockView, false );
            }
            else
            {
                throw new ApplicationException( "Unknown block type" );
            }
        }

        private UserControl CreateCompositeBlockGraphic( CompositeBlockLibraryEntry entry )
        {
            // Composite entries are drawn from their template block and always with the
            // function-block graphic.
            BlockView blockView = new BlockView( new BlockInstantiation( entry.TemplateBlock, new Position() ), null );
            this.blockViewEntryMap.Add( blockView, entry );
            blockView.MouseLeftButtonPressed += OnBlockMouseLeftButtonPressed;

            return new FunctionBlockGraphic( blockView, false );
        }

        private UserControl CreateInternalConnectorGraphic( InternalConnectorLibraryEntry entry )
        {
            SignalType type = entry.Type;
            SignalDirection direction = entry.Direction;

            // A connector named "In" for input direction and "Out" otherwise, with the entry's
            // signal type, is built only to draw the entry.
            InternalConnectorView connectorView = new InternalConnectorView( new InternalConnector( new Connector( direction == SignalDirection.Input ? "In" : "Out", direction, type ) ) );
            this.connectorViewEntryMap.Add( connectorView, entry );
            connectorView.MouseLeftButtonPressed += this.OnConnectorMouseLeftButtonPressed;

            return new InternalConnectorGraphic( connectorView, false );
        }

        private void OnBlockMouseLeftButtonPressed( BlockView blockView, Point clickPosition )
        {
            // Both press handlers wrap the entry and the press position in BlockDragData under the
            // "Block" format, so a drop target reads blocks and connectors the same way.
            // DoDragDrop returns only once the drag ends, and only a copy is offered, so the
            // library entry stays in place.
            BlockDragData data = new BlockDragData( this.blockViewEntryMap[blockView], clickPosition );
            DataObject dataObject = new DataObject( "Block", data );
            DragDrop.DoDragDrop( this, dataObject, DragDropEffects.Copy );

        }

        private void OnConnectorMouseLeftButtonPressed( InternalConnectorView connectorView, Point clickPosition )
        {
            BlockDragData data = new BlockDragData( this.connectorViewEntryMap[connectorView], clickPosition );
            DataObject dataObject = new DataObject( "Block", data );
            DragDrop.DoDragDrop( this, dataObject, DragDropEffects.Copy );
        }

        /// <summary>
        /// Invokes TreeViewItem's non-public instance method Select with true through reflection.
        /// Any exception, for instance when no such method is found, is swallowed, so the caller
        /// carries on with the group it has already chosen.
        /// </summary>
        private void SelectItem( TreeViewItem item )
        {
            try
            {
                // Make ugly call to private method
                typeof( TreeViewItem ).GetMethod( "Select",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).Invoke( item, new object[] { true } );
            }
            catch
            {
            }
        }
    }
}
