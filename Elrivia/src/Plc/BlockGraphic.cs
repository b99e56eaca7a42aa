/*
 * Base for drawing one PLC block as a WPF graphic. It registers Draw with the block view through
 * Attach; Draw sets up the frame at the block's position and size, picks the outline colour from
 * the view state, lets the derived class draw the body, then adds the library symbol around the
 * block centre and the connection points. Graphics placed on a diagram also get a context menu
 * that is rebuilt on every opening, whose items change the block or raise requests on its view.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrivia.Plc
{
    /// <summary>
    /// Base of the block graphics. Draws the body that the derived graphic gives, then the block's
    /// symbol and connection points; shows selection (blue), errors (red), found blocks (yellow)
    /// and a running simulation (green). On a diagram it offers the block's context menu.
    /// </summary>
    public abstract class BlockGraphic : PlcGraphic
    {
        /// <summary>
        /// Library previews pass false and get no context menu; only graphics on a diagram are
        /// editable through one.
        /// </summary>
        protected BlockGraphic( BlockView blockView, bool isOnDiagram ) : base( isOnDiagram )
        {
            this.View = blockView;

            if( isOnDiagram )
            {
                this.ContextMenu = new ContextMenu();
                this.ContextMenuOpening += this.OnContextMenuOpening;
            }

            // View is set above before Attach, because Draw reads it.
            this.Attach( blockView, this.Draw );
        }

        protected BlockView View { get; }

        /// <summary>
        /// Scaling comes from the static BlockView.Scaling, so every block graphic uses the same
        /// pixels per diagram unit.
        /// </summary>
        protected override double Scaling => BlockView.Scaling;

        /// <summary>
        /// Found outranks a running simulation: a found block stays yellow while simulating, and
        /// white is used only when neither holds.
        /// </summary>
        protected Brush Fill => this.View.ShowFound ? Brushes.Yellow : this.View.IsSimulationRunning ? Brushes.LightGreen : Brushes.White;

        /// <summary>
        /// The value of the block's first real, string or selection property as text, or the block
        /// name when it has none.
        /// </summary>
        protected string ValueText
        {
            get
            {
                // Properties are tried in the block's order and the first of a handled kind wins;
                // tables and other kinds are passed over.
                foreach( PropertyInstantiation property in this.View.Block.Properties )
                {
                    if( property is RealPropertyInstantiation )
                    {
                        return ( (RealPropertyInstantiation)property ).Value.ToString( CultureInfo.CurrentCulture );
                    }
                    else if( property is StringPropertyInstantiation )
                    {
                        return ( (StringPropertyInstantiation)property ).Value;
                    }
                    else if( property is SelectionPropertyInstantiation )
                    {
                        // The selection value is an index into the options of the property's
                        // definition.
                        var options = ( (SelectionProperty)property.Property ).Options;
                        var index = ( (SelectionPropertyInstantiation)property ).Value;

                        // Example: value 2 with options A, B, C shows C; value 5 or -1 with three
                        // options shows the number itself instead of failing.
                        return index >= 0 && index < options.Count ? options[index] : index.ToString( CultureInfo.CurrentCulture );
                    }
                }

                // Reached only when no property is a real, string or selection property, including
                // when the block has none.
                return this.View.Block.Block.Name;
            }
        }

        /// <summary>
        /// Draws the body of the block, Block.Width by Block.Height diagram units.
        /// </summary>
        protected abstract void DrawBody();

        private void Draw()
        {
            var block = this.View.Block;
            // A flipped block uses the flipped symbol when the library gave one, and otherwise its
            // normal symbol.
            var symbol = block.IsFlipped && block.Block.FlippedSymbol != null ? block.Block.FlippedSymbol : block.Block.Symbol;
            // Symbol coordinates are relative to the block centre: in a 20 by 10 block a line
            // starting at (-5, 0) starts at (5, 5) in block space.
            var centreX = block.Width / 2.0;
            var centreY = block.Height / 2.0;

            this.Begin( block.Position, block.Width, block.Height );
            // Error red outranks selection blue, and black is used when neither holds.
            this.Stroke = this.View.IsShowingError ? Brushes.Red : this.View.IsSelected ? Brushes.Blue : Brushes.Black;
            this.ToolTip = this.View.SourceDescription;
            // The derived class draws its body between the frame setup above and the symbol and
            // connection points below.
            this.DrawBody();

            // A symbol can be null here, so a block may show only its body and connection points.
            if( symbol != null )
            {
                foreach( var line in symbol.Lines )
                {
                    this.AddLine( centreX + line.StartX, centreY + line.StartY, centreX + line.EndX, centreY + line.EndY,
                                  line.Style == Elrivia.Geometry.LineGeometry.LineStyle.Dashed );
                }

                foreach( var circle in symbol.Circles )
                {
                    // A circle is placed by its bounding box, top-left at centre minus radius and
                    // sized by the diameter: a circle at (0, 0) with radius 3 in a 20 by 10 block
                    // spans x 7 to 13 and y 2 to 8.
                    this.AddShape( new Ellipse(), centreX + circle.CentreX - circle.Radius, centreY + circle.CentreY - circle.Radius,
                                   2 * circle.Radius, 2 * circle.Radius, null );
                }

                foreach( var label in symbol.Labels )
                {
                    // Labels are centred on their point, offset from the block centre like the
                    // lines.
                    this.AddText( label.Text, centreX + label.CentreX, centreY + label.CentreY, label.FontSize, TextAlignment.Center );
                }
            }

            // Each connection point passes its left button presses and releases to the block
            // view's notify methods.
            foreach( ConnectionPointView connectionPointView in this.View.ConnectionPoints )
            {
                this.AddConnectionPoint( connectionPointView,
                                         this.View.NotifyConnectionMouseLeftButtonPressed,
                                         this.View.NotifyConnectionMouseLeftButtonReleased );
            }
        }

        /// <summary>
        /// Built on each opening from the block's current state. No menu while a simulation runs.
        /// </summary>
        private void OnContextMenuOpening( object sender, ContextMenuEventArgs eventArguments )
        {
            // The lambdas below capture this block instance, so each click acts on the block's
            // state at the time of the click.
            var block = this.View.Block;
            var items = this.ContextMenu.Items;

            // Marking the opening as handled keeps the menu from showing, so a block cannot be
            // changed while a simulation runs.
            if( this.View.IsSimulationRunning )
            {
                eventArguments.Handled = true;
                return;
            }

            // Items are cleared and rebuilt so that checks and enabled states match the block as
            // it is now.
            items.Clear();
            // The Flip item toggles and is shown checked while the block is flipped.
            AddMenuItem( items, "Flip", () => block.IsFlipped = !block.IsFlipped ).IsChecked = block.IsFlipped;
            AddMenuItem( items, "Bring to Front", this.View.NotifyRequestBringToFront );
            AddMenuItem( items, "Find Similar Blocks", this.View.NotifyRequestFindBlocks );
            AddMenuItem( items, "Hide Found Blocks", this.View.NotifyRequestHideFoundBlocks );

            if( block.HasSequenceNumber )
            {
                var sequenceItem = AddMenuItem( items, "Sequence Number", null );

                // Sequence numbers run from 1 to MaxSequenceNumber inclusive, and the block's
                // current number is checked.
                for( var number = 1; number <= block.MaxSequenceNumber; number++ )
                {
                    // A copy per pass, because a for loop shares one variable and every lambda
                    // would otherwise see its final value.
                    var sequenceNumber = number;

                    AddMenuItem( sequenceItem.Items, sequenceNumber.ToString( CultureInfo.CurrentCulture ),
                                 () => block.ShuffleSequenceNumber( sequenceNumber ) ).IsChecked = sequenceNumber == block.SequenceNumber;
                }
            }

            foreach( Connector connector in block.Block.Connectors )
            {
                // Connectors with a fixed count get no submenu: min 2 and max 4 offers 2, 3 and 4,
                // while min 1 and max 1 offers nothing.
                if( connector.MinConnectionPoints < connector.MaxConnectionPoints )
                {
                    var countItem = AddMenuItem( items, "Connection Points of " + connector.Name, null );

                    for( var count = connector.MinConnectionPoints; count <= connector.MaxConnectionPoints; count++ )
                    {
                        // The same per-pass copy as for the sequence numbers, for the count each
                        // item sets.
                        var pointCount = count;

                        AddMenuItem( countItem.Items, pointCount.ToString( CultureInfo.CurrentCulture ),
                                     () => block.SetConnectionPointCount( connector, pointCount ) ).IsChecked = pointCount == block.GetConnectionPointCount( connector );
                    }
                }
            }

            // Properties is disabled for a block with no properties; the dialog is owned by the
            // window holding this graphic so it stays in front of it, and ShowDialog blocks until
            // it closes.
            AddMenuItem( items, "Properties...",
                         () => new BlockPropertiesWindow( block ) { Owner = Window.GetWindow( this ) }.ShowDialog() ).IsEnabled = block.Properties.Count > 0;
        }

        /// <summary>
        /// An item that runs the action when clicked; with no action it only holds sub-items.
        /// </summary>
        private static MenuItem AddMenuItem( ItemCollection items, string header, Action action )
        {
            var item = new MenuItem { Header = header };

            if( action != null )
            {
                item.Click += ( sender, eventArguments ) => action();
            }

            // The item is returned so callers can set IsChecked or IsEnabled or hang sub-items on
            // it.
            items.Add( item );
            return item;
        }
    }
}
