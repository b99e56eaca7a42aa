using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// View of one comment box. Text, size and border edits made in its graphic are applied to
    /// the comment box and announced by events.
    /// </summary>
    public class CommentBoxView : PlcView
    {
        public CommentBoxView( CommentBox commentBox )
        {
            this.CommentBox = commentBox;
            commentBox.PositionChanged += ( changedBox, position ) => this.OnAppearanceChanged();
            commentBox.SizeChanged += ( changedBox, width, height ) => this.OnAppearanceChanged();
            commentBox.TextChanged += ( changedBox, text ) => this.OnAppearanceChanged();
            commentBox.BorderVisibilityChanged += ( changedBox, isVisible ) => this.OnAppearanceChanged();
        }

        public delegate void MouseButtonEventHandler( CommentBoxView commentBoxView, Point clickPosition );

        public delegate void TextChangedEventHandler( CommentBoxView commentBoxView, string text );

        public delegate void ResizeCompleteEventHandler( CommentBoxView commentBoxView );

        public delegate void BorderVisibilityChangedEventHandler( CommentBoxView commentBoxView, bool isVisible );

        public event MouseButtonEventHandler MouseLeftButtonPressed;

        public event MouseButtonEventHandler MouseLeftButtonReleased;

        public event TextChangedEventHandler TextChanged;

        public event ResizeCompleteEventHandler ResizeComplete;

        public event BorderVisibilityChangedEventHandler BorderVisibilityChanged;

        /// <summary>
        /// Canvas units per diagram unit that the comment boxes are drawn with.
        /// </summary>
        public static double Scaling { get; set; }

        public CommentBox CommentBox { get; }

        /// <summary>
        /// The comment box's position in diagram units.
        /// </summary>
        public Position Position => this.CommentBox.Position;

        /// <summary>
        /// Set by the graphic while its text is being edited.
        /// </summary>
        public bool IsTextEditInProgress { get; set; }

        /// <summary>
        /// The click position is relative to the comment box's Position, as the handlers add it
        /// to that.
        /// </summary>
        public void NotifyMouseLeftButtonPressed( Point clickPosition )
        {
            if( this.MouseLeftButtonPressed != null )
            {
                this.MouseLeftButtonPressed( this, clickPosition );
            }
        }

        public void NotifyMouseLeftButtonReleased( Point clickPosition )
        {
            if( this.MouseLeftButtonReleased != null )
            {
                this.MouseLeftButtonReleased( this, clickPosition );
            }
        }

        public void NotifyTextChanged( string text )
        {
            this.CommentBox.Text = text;

            if( this.TextChanged != null )
            {
                this.TextChanged( this, text );
            }
        }

        /// <summary>
        /// Called once a resize of the comment box's Width and Height has ended.
        /// </summary>
        public void NotifyResizeComplete()
        {
            if( this.ResizeComplete != null )
            {
                this.ResizeComplete( this );
            }
        }

        /// <summary>
        /// The border can be hidden only when CommentBox.CanHideBorder.
        /// </summary>
        public void NotifyBorderVisibilityChanged( bool isVisible )
        {
            this.CommentBox.IsBorderVisible = isVisible;

            if( this.BorderVisibilityChanged != null )
            {
                this.BorderVisibilityChanged( this, isVisible );
            }
        }
    }
}
