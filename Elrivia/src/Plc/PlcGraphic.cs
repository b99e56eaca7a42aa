using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrivia.Plc
{
    /// <summary>
    /// Base of the block and connector graphics: a drawing whose origin is the view's Position,
    /// in diagram units times Scaling. On a diagram the graphic places itself on its Canvas; in the
    /// block library it is a preview.
    /// </summary>
    public abstract class PlcGraphic : UserControl
    {
        private readonly Canvas drawing = new Canvas { Background = Brushes.Transparent };

        protected PlcGraphic( bool isOnDiagram )
        {
            this.IsOnDiagram = isOnDiagram;
            this.Content = this.drawing;

            if( !isOnDiagram )
            {
                this.Margin = new Thickness( 10 );
                this.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        private bool IsOnDiagram { get; }

        /// <summary>
        /// Canvas units per diagram unit.
        /// </summary>
        protected abstract double Scaling { get; }

        /// <summary>
        /// The outline brush of the shapes added next; outlines in another colour than black are
        /// drawn thicker.
        /// </summary>
        protected Brush Stroke { get; set; } = Brushes.Black;

        /// <summary>
        /// Clears the drawing and sizes it; on a diagram the graphic moves to the position.
        /// </summary>
        protected void Begin( Position position, double width, double height )
        {
            this.drawing.Children.Clear();
            this.drawing.Width = width * this.Scaling;
            this.drawing.Height = height * this.Scaling;

            if( this.IsOnDiagram )
            {
                Canvas.SetLeft( this, position.X * this.Scaling );
                Canvas.SetTop( this, position.Y * this.Scaling );
            }
        }

        /// <summary>
        /// Draws the view now and, while the graphic is shown, on each change; passes presses and
        /// releases on the graphic to the view, a double click instead of its second press.
        /// </summary>
        protected void Attach<TView>( ConnectableView<TView> view, AppearanceChangedEventHandler draw ) where TView : ConnectableView<TView>
        {
            this.MouseLeftButtonDown += ( sender, eventArguments ) =>
            {
                if( eventArguments.ClickCount == 2 )
                {
                    view.NotifyMouseDoubleClicked();
                }
                else
                {
                    view.NotifyMouseLeftButtonPressed( this.ClickPosition( eventArguments ) );
                }
            };
            this.MouseLeftButtonUp += ( sender, eventArguments ) => view.NotifyMouseLeftButtonReleased( this.ClickPosition( eventArguments ) );
            view.FollowWhileShown( this, draw );
            draw();
        }

        /// <summary>
        /// Relative to the view's Position: in diagram units on a diagram, where the handlers add
        /// it to that Position; in canvas units in the library, where it is the grab point of a
        /// drag.
        /// </summary>
        protected Point ClickPosition( MouseEventArgs eventArguments )
        {
            var position = eventArguments.GetPosition( this.drawing );

            return this.IsOnDiagram ? new Point( position.X / this.Scaling, position.Y / this.Scaling ) : position;
        }

        protected void AddShape( Shape shape, double x, double y, double width, double height, Brush fill )
        {
            shape.Width = width * this.Scaling;
            shape.Height = height * this.Scaling;
            shape.Fill = fill;
            this.Add( this.Outline( shape ), x, y );
        }

        /// <summary>
        /// The coordinates are x, y pairs.
        /// </summary>
        protected void AddPolygon( Brush fill, params double[] coordinates )
        {
            var polygon = new Polygon { Fill = fill };

            for( var i = 0; i < coordinates.Length; i += 2 )
            {
                polygon.Points.Add( new Point( coordinates[i] * this.Scaling, coordinates[i + 1] * this.Scaling ) );
            }

            this.drawing.Children.Add( this.Outline( polygon ) );
        }

        protected void AddLine( double x1, double y1, double x2, double y2, bool isDashed )
        {
            var line = new Line { X1 = x1 * this.Scaling, Y1 = y1 * this.Scaling, X2 = x2 * this.Scaling, Y2 = y2 * this.Scaling };

            if( isDashed )
            {
                line.StrokeDashArray = new DoubleCollection { 4, 2 };
            }

            this.drawing.Children.Add( this.Outline( line ) );
        }

        /// <summary>
        /// Text of the given height, vertically centred on y; x is its left end, centre or right end
        /// as the alignment says.
        /// </summary>
        protected void AddText( string text, double x, double y, double size, TextAlignment alignment )
        {
            const double Width = 100;
            var left = alignment == TextAlignment.Left ? x : alignment == TextAlignment.Right ? x - Width : x - Width / 2;

            this.Add( new TextBlock
                      {
                          Text = text,
                          FontSize = size * this.Scaling,
                          Width = Width * this.Scaling,
                          TextAlignment = alignment,
                          IsHitTestVisible = false
                      },
                      left,
                      y - size * 0.67 );
        }

        /// <summary>
        /// A dot, red while the point shows an error. On a diagram, presses on it go to the given
        /// handlers instead of the graphic.
        /// </summary>
        protected void AddConnectionPoint( ConnectionPointView connectionPointView,
                                           Action<ConnectionPointView> pressed,
                                           Action<ConnectionPointView> released )
        {
            const double Radius = 1;
            var relative = connectionPointView.ConnectionPoint.RelativePosition;
            var dot = new Ellipse { Fill = connectionPointView.IsShowingError ? Brushes.Red : this.Stroke };

            if( this.IsOnDiagram )
            {
                dot.Cursor = Cursors.Cross;
                dot.MouseLeftButtonDown += ( sender, eventArguments ) =>
                {
                    pressed( connectionPointView );
                    eventArguments.Handled = true;
                };
                dot.MouseLeftButtonUp += ( sender, eventArguments ) =>
                {
                    released( connectionPointView );
                    eventArguments.Handled = true;
                };
            }

            this.AddShape( dot, relative.X - Radius, relative.Y - Radius, 2 * Radius, 2 * Radius, dot.Fill );
        }

        private Shape Outline( Shape shape )
        {
            shape.Stroke = this.Stroke;
            shape.StrokeThickness = this.Stroke == Brushes.Black ? 1 : 2;
            return shape;
        }

        private void Add( UIElement element, double x, double y )
        {
            Canvas.SetLeft( element, x * this.Scaling );
            Canvas.SetTop( element, y * this.Scaling );
            this.drawing.Children.Add( element );
        }
    }
}
