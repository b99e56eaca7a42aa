using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of a net: its lines, placed at the origin of the diagram's Canvas. A selected net is
    /// blue, one in a running simulation green. Presses name the line that was hit.
    /// </summary>
    public class NetGraphic : UserControl
    {
        private readonly Canvas drawing = new Canvas();
        private readonly NetView view;

        public NetGraphic( NetView netView )
        {
            this.view = netView;
            this.Content = this.drawing;
            netView.FollowWhileShown( this, this.Draw );
            this.Draw();
        }

        /// <summary>
        /// Positions passed on are in canvas units; the second press of a double click is passed on
        /// as a press and then as a double click.
        /// </summary>
        private void Draw()
        {
            var scaling = NetView.Scaling;

            this.drawing.Children.Clear();

            foreach( NetView.LineView line in this.view.Lines )
            {
                var shape = new Line
                            {
                                X1 = line.Start.X * scaling,
                                Y1 = line.Start.Y * scaling,
                                X2 = line.End.X * scaling,
                                Y2 = line.End.Y * scaling,
                                Stroke = this.view.IsSelected ? Brushes.Blue : this.view.IsSimulationRunning ? Brushes.Green : Brushes.Black,
                                StrokeThickness = this.view.IsSelected ? 3 : 2
                            };

                shape.MouseLeftButtonDown += ( sender, eventArguments ) =>
                {
                    var position = eventArguments.GetPosition( this.drawing );

                    this.view.NotifyMouseLeftButtonPressed( line, position );

                    if( eventArguments.ClickCount == 2 )
                    {
                        this.view.NotifyMouseDoubleClicked( line, position );
                    }
                };
                shape.MouseLeftButtonUp += ( sender, eventArguments ) => this.view.NotifyMouseLeftButtonReleased( line, eventArguments.GetPosition( this.drawing ) );
                this.drawing.Children.Add( shape );
            }
        }
    }
}
