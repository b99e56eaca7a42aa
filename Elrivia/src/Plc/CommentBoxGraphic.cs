using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of a comment box on a diagram. A double click (or the context menu) edits its text,
    /// the corner thumb of a selected box resizes it, and the context menu shows or hides its
    /// border. A selected box is outlined in blue.
    /// </summary>
    public class CommentBoxGraphic : UserControl
    {
        private const double TextSize = 2.5;
        private const int MinimumSize = 2;
        private readonly Border border = new Border { BorderThickness = new Thickness( 1 ) };
        private readonly TextBlock textBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness( 2 ) };
        private readonly TextBox textBox = new TextBox { TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, Visibility = Visibility.Collapsed };
        private readonly Thumb thumb = new Thumb
                                       {
                                           Width = 6,
                                           Height = 6,
                                           HorizontalAlignment = HorizontalAlignment.Right,
                                           VerticalAlignment = VerticalAlignment.Bottom,
                                           Cursor = Cursors.SizeNWSE
                                       };
        private readonly CommentBoxView view;

        public CommentBoxGraphic( CommentBoxView commentBoxView )
        {
            var grid = new Grid { Background = Brushes.Transparent };

            this.view = commentBoxView;
            grid.Children.Add( this.textBlock );
            grid.Children.Add( this.textBox );
            grid.Children.Add( this.thumb );
            this.border.Child = grid;
            this.Content = this.border;
            this.ContextMenu = new ContextMenu();

            this.ContextMenuOpening += this.OnContextMenuOpening;
            this.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            this.MouseLeftButtonUp += ( sender, eventArguments ) => this.view.NotifyMouseLeftButtonReleased( this.ClickPosition( eventArguments ) );
            this.textBox.LostKeyboardFocus += ( sender, eventArguments ) => this.EndTextEdit();
            this.thumb.DragDelta += this.OnThumbDragDelta;
            this.thumb.DragCompleted += ( sender, eventArguments ) => this.view.NotifyResizeComplete();
            commentBoxView.FollowWhileShown( this, this.Update );
            this.Update();
        }

        /// <summary>
        /// The controls are kept and only their properties follow the view, so a drag of the thumb
        /// or an edit of the text is not cut off.
        /// </summary>
        private void Update()
        {
            var scaling = CommentBoxView.Scaling;
            var commentBox = this.view.CommentBox;

            Canvas.SetLeft( this, commentBox.Position.X * scaling );
            Canvas.SetTop( this, commentBox.Position.Y * scaling );
            this.Width = commentBox.Width * scaling;
            this.Height = commentBox.Height * scaling;
            this.textBlock.Text = commentBox.Text;
            this.textBlock.FontSize = TextSize * scaling;
            this.textBox.FontSize = TextSize * scaling;
            this.border.BorderBrush = this.view.IsSelected ? Brushes.Blue : commentBox.IsBorderVisible ? Brushes.Black : Brushes.Transparent;
            this.thumb.Visibility = this.view.IsSelected ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Relative to the comment box's Position, in diagram units.
        /// </summary>
        private Point ClickPosition( MouseEventArgs eventArguments )
        {
            var position = eventArguments.GetPosition( this );

            return new Point( position.X / CommentBoxView.Scaling, position.Y / CommentBoxView.Scaling );
        }

        private void OnMouseLeftButtonDown( object sender, MouseButtonEventArgs eventArguments )
        {
            if( eventArguments.ClickCount == 2 )
            {
                this.StartTextEdit();
                eventArguments.Handled = true;
            }
            else
            {
                this.view.NotifyMouseLeftButtonPressed( this.ClickPosition( eventArguments ) );
            }
        }

        private void StartTextEdit()
        {
            this.view.IsTextEditInProgress = true;
            this.textBox.Text = this.view.CommentBox.Text;
            this.textBlock.Visibility = Visibility.Collapsed;
            this.textBox.Visibility = Visibility.Visible;
            // Focused once the shown text box takes part in input.
            this.Dispatcher.BeginInvoke( DispatcherPriority.Input, new Action( () => this.textBox.Focus() ) );
        }

        /// <summary>
        /// Ends when the text box loses the keyboard focus; only a changed text is passed on.
        /// </summary>
        private void EndTextEdit()
        {
            this.view.IsTextEditInProgress = false;
            this.textBox.Visibility = Visibility.Collapsed;
            this.textBlock.Visibility = Visibility.Visible;

            if( this.textBox.Text != this.view.CommentBox.Text )
            {
                this.view.NotifyTextChanged( this.textBox.Text );
            }
        }

        /// <summary>
        /// The thumb sits in the corner and moves with it, so each change is measured from the
        /// current size. Sizes are whole diagram units.
        /// </summary>
        private void OnThumbDragDelta( object sender, DragDeltaEventArgs eventArguments )
        {
            var scaling = CommentBoxView.Scaling;
            var commentBox = this.view.CommentBox;

            commentBox.Width = Math.Max( MinimumSize, (int)Math.Round( commentBox.Width + eventArguments.HorizontalChange / scaling ) );
            commentBox.Height = Math.Max( MinimumSize, (int)Math.Round( commentBox.Height + eventArguments.VerticalChange / scaling ) );
        }

        /// <summary>
        /// The border can be hidden only while the box has text.
        /// </summary>
        private void OnContextMenuOpening( object sender, ContextMenuEventArgs eventArguments )
        {
            var commentBox = this.view.CommentBox;
            var editItem = new MenuItem { Header = "Edit Text" };
            var borderItem = new MenuItem
                             {
                                 Header = commentBox.IsBorderVisible ? "Hide Border" : "Show Border",
                                 IsEnabled = !commentBox.IsBorderVisible || commentBox.CanHideBorder
                             };

            editItem.Click += ( itemSender, itemArguments ) => this.StartTextEdit();
            borderItem.Click += ( itemSender, itemArguments ) => this.view.NotifyBorderVisibilityChanged( !commentBox.IsBorderVisible );
            this.ContextMenu.Items.Clear();
            this.ContextMenu.Items.Add( editItem );
            this.ContextMenu.Items.Add( borderItem );
        }
    }
}
