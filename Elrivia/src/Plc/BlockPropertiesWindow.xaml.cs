/*
 * Builds one editor per block property, then commits in two steps on OK: every stored check runs
 * first, parsing its editor and returning a write action, and only when all have returned are the
 * writes run. So a refused value leaves every property of the block unchanged, not only the bad
 * one. Values are shown and parsed in the current culture, and parse or row-count errors reach the
 * user as a message while the window stays open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio;

namespace Elrivia.Plc
{
    /// <summary>
    /// Edits the property values of a placed block: reals and strings in text boxes, selections in
    /// a combo box, table rows as one value per line and interpolation rows as "index, value" per
    /// line. The values are written to the block when OK is pressed and every edit is good.
    /// </summary>
    internal partial class BlockPropertiesWindow : Window
    {
        /// <summary>
        /// Each checks its edit, on a copy of the property where the block checks it, and returns
        /// the action that writes it to the block.
        /// </summary>
        private readonly List<Func<Action>> editChecks = new List<Func<Action>>();

        /// <summary>
        /// The title is the library name of the block, and editors follow the order of the block's
        /// properties, each a label above its control.
        /// </summary>
        internal BlockPropertiesWindow( BlockInstantiation block )
        {
            this.InitializeComponent();
            this.Title = block.Block.Name;

            foreach( PropertyInstantiation property in block.Properties )
            {
                this.AddEditor( property );
            }
        }

        /// <summary>
        /// Properties of other kinds get no editor.
        /// </summary>
        private void AddEditor( PropertyInstantiation property )
        {
            // A text box is the default editor; the selection case swaps in a combo box while the
            // other kinds keep this box.
            var textBox = new TextBox();
            Control editor = textBox;
            var header = property.Property.Name;

            if( property is RealPropertyInstantiation )
            {
                var real = (RealPropertyInstantiation)property;

                textBox.Text = real.Value.ToString( CultureInfo.CurrentCulture );
                this.editChecks.Add( () =>
                {
                    // Text that is not a number in the current culture makes double.Parse throw
                    // FormatException, which OK reports; the parsed value goes into a copy first,
                    // so the block is not touched here.
                    var edited = new RealPropertyInstantiation( (RealProperty)real.Property ) { Value = double.Parse( textBox.Text, CultureInfo.CurrentCulture ) };

                    // The write takes the copy's value, so the block gets exactly the value that
                    // passed.
                    return () => real.Value = edited.Value;
                } );
            }
            else if( property is StringPropertyInstantiation )
            {
                var text = (StringPropertyInstantiation)property;

                textBox.Text = text.Value;
                // A string needs no check, so the check returns the write action at once.
                this.editChecks.Add( () => () => text.Value = textBox.Text );
            }
            else if( property is SelectionPropertyInstantiation )
            {
                var selection = (SelectionPropertyInstantiation)property;
                // The combo box starts on the stored index and lists the options of the property's
                // definition.
                var comboBox = new ComboBox { ItemsSource = ( (SelectionProperty)property.Property ).Options, SelectedIndex = selection.Value };

                editor = comboBox;
                // The written value is the chosen option's index, or -1 when nothing is chosen.
                this.editChecks.Add( () => () => selection.Value = comboBox.SelectedIndex );
            }
            else if( property is TablePropertyInstantiation )
            {
                var table = (TablePropertyInstantiation)property;

                header += " (one value per line)";
                // Each row is shown on its own line, formatted in the current culture to match how
                // it is parsed back.
                SetRows( textBox, Enumerable.Range( 0, table.RowCount ).Select( row => table.GetValue( row ).ToString( CultureInfo.CurrentCulture ) ) );
                this.editChecks.Add( () =>
                {
                    var rows = GetRows( textBox, table.Property.MinRowCount );
                    // The copy starts from the table's current text and is sized to the number of
                    // entered lines before each row is set.
                    var edited = new TablePropertyInstantiation( table.Property ) { TableAsString = table.TableAsString, RowCount = rows.Count };

                    for( var row = 0; row < rows.Count; row++ )
                    {
                        // int.Parse takes whole numbers only: "12" stores 12, while "1.5" or "abc"
                        // throws FormatException.
                        edited.SetValue( row, int.Parse( rows[row], CultureInfo.CurrentCulture ) );
                    }

                    // The block's table receives the copy's whole text in one write.
                    return () => table.TableAsString = edited.TableAsString;
                } );
            }
            else if( property is InterpolationPropertyInstantiation )
            {
                var curve = (InterpolationPropertyInstantiation)property;

                header += " (index, value per line)";
                // Rows are shown as "index, value", the same form the check below splits apart.
                SetRows( textBox, Enumerable.Range( 0, curve.RowCount ).Select( row => curve.GetIndex( row ) + ", " + curve.GetValue( row ) ) );
                this.editChecks.Add( () =>
                {
                    var rows = GetRows( textBox, curve.Property.MinRowCount );
                    var edited = new InterpolationPropertyInstantiation( curve.Property ) { TableAsString = curve.TableAsString, RowCount = rows.Count };

                    for( var row = 0; row < rows.Count; row++ )
                    {
                        // Example: "3, 40" splits into "3" and " 40", and int.Parse allows the
                        // space, giving index 3 and value 40; "3" alone or "3, 4, 5" fails the
                        // count test.
                        var parts = rows[row].Split( ',' );

                        if( parts.Length != 2 )
                        {
                            throw new FormatException( "Each row needs an index and a value" );
                        }

                        edited.SetValue( row, int.Parse( parts[0], CultureInfo.CurrentCulture ), int.Parse( parts[1], CultureInfo.CurrentCulture ) );
                    }

                    // As for tables, the whole text of the checked copy replaces the curve's text.
                    return () => curve.TableAsString = edited.TableAsString;
                } );
            }
            else
            {
                return;
            }

            // Only properties given an editor reach here, so every label has a control under it.
            this.propertiesStackPanel.Children.Add( new Label { Content = header } );
            this.propertiesStackPanel.Children.Add( editor );
        }

        private static void SetRows( TextBox textBox, IEnumerable<string> rows )
        {
            // Sets the box up for many lines: Enter adds a line, the box shows 4 to 16 lines and
            // scrolls beyond that.
            textBox.AcceptsReturn = true;
            textBox.MinLines = 4;
            textBox.MaxLines = 16;
            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            textBox.Text = string.Join( Environment.NewLine, rows );
        }

        /// <summary>
        /// The non-blank lines; fewer than the minimum row count is refused.
        /// </summary>
        private static List<string> GetRows( TextBox textBox, int minimumRowCount )
        {
            // Splitting on both CR and LF with empty entries removed copes with CRLF line ends,
            // and the Where drops lines of spaces: "1\r\n\r\n  \r\n2" gives "1" and "2".
            var rows = textBox.Text.Split( new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries )
                                   .Where( row => row.Trim().Length > 0 )
                                   .ToList();

            // Example: with a minimum of 2, a box holding one value line is refused.
            if( rows.Count < minimumRowCount )
            {
                throw new ApplicationException( "At least " + minimumRowCount + " rows are needed" );
            }

            return rows;
        }

        /// <summary>
        /// A value that is refused is reported, nothing is written and the window stays open.
        /// </summary>
        private void OkButton_OnClick( object sender, RoutedEventArgs e )
        {
            List<Action> applyActions;

            try
            {
                // ToList makes every check run here inside the try; a lazy Select would only run
                // them in the loop below, after the catch.
                applyActions = this.editChecks.Select( editCheck => editCheck() ).ToList();
            }
            catch( Exception exception ) when( exception is FormatException || exception is OverflowException || exception is ApplicationException )
            {
                // Only these three exception types are turned into a message; any other exception
                // passes on to the caller.
                MainWindow.ShowErrorMessage( exception.Message, this.Title, this );
                return;
            }

            // Reached only when every check has passed, so the writes run all together.
            foreach( var applyAction in applyActions )
            {
                applyAction();
            }

            // Setting DialogResult closes the window and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
