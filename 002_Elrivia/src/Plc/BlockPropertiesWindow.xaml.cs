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
    /// line. The values are written to the block when OK is pressed.
    /// </summary>
    internal partial class BlockPropertiesWindow : Window
    {
        private readonly List<Action> applyActions = new List<Action>();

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
            var textBox = new TextBox();
            Control editor = textBox;
            var header = property.Property.Name;

            if( property is RealPropertyInstantiation )
            {
                var real = (RealPropertyInstantiation)property;

                textBox.Text = real.Value.ToString( CultureInfo.CurrentCulture );
                this.applyActions.Add( () => real.Value = double.Parse( textBox.Text, CultureInfo.CurrentCulture ) );
            }
            else if( property is StringPropertyInstantiation )
            {
                var text = (StringPropertyInstantiation)property;

                textBox.Text = text.Value;
                this.applyActions.Add( () => text.Value = textBox.Text );
            }
            else if( property is SelectionPropertyInstantiation )
            {
                var selection = (SelectionPropertyInstantiation)property;
                var comboBox = new ComboBox { ItemsSource = ( (SelectionProperty)property.Property ).Options, SelectedIndex = selection.Value };

                editor = comboBox;
                this.applyActions.Add( () => selection.Value = comboBox.SelectedIndex );
            }
            else if( property is TablePropertyInstantiation )
            {
                var table = (TablePropertyInstantiation)property;

                header += " (one value per line)";
                SetRows( textBox, Enumerable.Range( 0, table.RowCount ).Select( row => table.GetValue( row ).ToString( CultureInfo.CurrentCulture ) ) );
                this.applyActions.Add( () =>
                {
                    var rows = GetRows( textBox, table.Property.MinRowCount );

                    table.RowCount = rows.Count;

                    for( var row = 0; row < rows.Count; row++ )
                    {
                        table.SetValue( row, int.Parse( rows[row], CultureInfo.CurrentCulture ) );
                    }
                } );
            }
            else if( property is InterpolationPropertyInstantiation )
            {
                var curve = (InterpolationPropertyInstantiation)property;

                header += " (index, value per line)";
                SetRows( textBox, Enumerable.Range( 0, curve.RowCount ).Select( row => curve.GetIndex( row ) + ", " + curve.GetValue( row ) ) );
                this.applyActions.Add( () =>
                {
                    var rows = GetRows( textBox, curve.Property.MinRowCount );

                    curve.RowCount = rows.Count;

                    for( var row = 0; row < rows.Count; row++ )
                    {
                        var parts = rows[row].Split( ',' );

                        if( parts.Length != 2 )
                        {
                            throw new FormatException( "Each row needs an index and a value" );
                        }

                        curve.SetValue( row, int.Parse( parts[0], CultureInfo.CurrentCulture ), int.Parse( parts[1], CultureInfo.CurrentCulture ) );
                    }
                } );
            }
            else
            {
                return;
            }

            this.propertiesStackPanel.Children.Add( new Label { Content = header } );
            this.propertiesStackPanel.Children.Add( editor );
        }

        private static void SetRows( TextBox textBox, IEnumerable<string> rows )
        {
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
            var rows = textBox.Text.Split( new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries )
                                   .Where( row => row.Trim().Length > 0 )
                                   .ToList();

            if( rows.Count < minimumRowCount )
            {
                throw new ApplicationException( "At least " + minimumRowCount + " rows are needed" );
            }

            return rows;
        }

        /// <summary>
        /// A value that is refused is reported and the window stays open.
        /// </summary>
        private void OkButton_OnClick( object sender, RoutedEventArgs e )
        {
            try
            {
                foreach( var applyAction in this.applyActions )
                {
                    applyAction();
                }
            }
            catch( Exception exception ) when( exception is FormatException || exception is OverflowException || exception is ApplicationException )
            {
                MainWindow.ShowErrorMessage( exception.Message, this.Title, this );
                return;
            }

            this.DialogResult = true;
        }
    }
}
