/*
 * Holds a comment's text, size, position and border visibility, and raises a separate event for
 * each kind of change. Setters compare with the current value and stay silent when nothing
 * changes, except Position, which always reports. The border may only be hidden while the text has
 * non-blank content, and a text change that leaves it blank turns the border back on. In-place
 * changes of the current Position object are relayed through PositionChanged as well.
 */
using System;

namespace Elrivia.Plc
{
    /// <summary>
    /// Explanatory text provided along with signals and blocks
    /// </summary>
    public class CommentBox
    {
        public delegate void TextChangedEventHandler( CommentBox commentBox, string text );
        public delegate void SizeChangedEventHandler( CommentBox commentBox, int width, int height );
        public delegate void PositionChangedEventHandler( CommentBox commentBox, Position position );
        public delegate void BorderVisibilityChangedEventHandler( CommentBox commentBox, bool isVisible );

        private int height = 15;
        private bool isBorderVisible = true;
        private Position position = new Position( 0, 0 );
        private string text = "Text";
        private int width = 20;

        public event PositionChangedEventHandler PositionChanged;
        public event SizeChangedEventHandler SizeChanged;
        public event TextChangedEventHandler TextChanged;
        public event BorderVisibilityChangedEventHandler BorderVisibilityChanged;

        /// <summary>
        /// Instatiate a new comment box with a given text
        /// </summary>
        /// <param name="text">Comment text</param>
        public CommentBox( string text )
        {
            this.text = text;
            // Subscribing here makes moves of the default Position object reach PositionChanged;
            // the Position setter moves this subscription to each new object.
            this.position.Changed += OnPositionChanged;
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if ( value != this.text )
                {
                    this.text = value;

                    // If there is no option to hide border, then it is visible again
                    if ( !this.IsBorderVisible && !this.CanHideBorder )
                        this.IsBorderVisible = true;

                    // Border restoration runs before this, so listeners see
                    // BorderVisibilityChanged(true) ahead of TextChanged. For example, a hidden
                    // border plus new text "  " trims to empty, so the border is shown again.
                    if ( this.TextChanged != null )
                    {
                        TextChanged( this, this.text );
                    }
                }
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if ( value != this.width )
                {
                    this.width = value;
                    // Width and Height both report the full size: changing Width from 20 to 30
                    // raises SizeChanged(this, 30, 15) with the default height.
                    if ( this.SizeChanged != null )
                    {
                        SizeChanged( this, this.width, this.height );
                    }
                }
            }
        }

        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if ( value != this.height )
                {
                    this.height = value;
                    if ( this.SizeChanged != null )
                    {
                        SizeChanged( this, this.width, this.height );
                    }
                }
            }
        }

        public Position Position
        {
            get
            {
                return this.position;
            }
            set
            {
                // Detaching from the old object first means later edits to it no longer move this
                // box. No equality check is made, so assigning the same object still raises
                // PositionChanged.
                this.position.Changed -= OnPositionChanged;
                this.position = value;
                this.position.Changed += OnPositionChanged;
                if ( this.PositionChanged != null )
                {
                    this.PositionChanged( this, this.position );
                }
            }
        }

        /// <summary>
        /// Determines if border should be visible. The border can only be hidden 
        /// if there is an explanatory text, else exception is thrown.
        /// </summary>
        public bool IsBorderVisible
        {
            get
            {
                return this.isBorderVisible;
            }
            set
            {
                if ( value != this.isBorderVisible )
                {
                    // Showing the border is always allowed. Hiding it needs CanHideBorder; if that
                    // fails, nothing changes and no event fires.
                    if ( !value && ! this.CanHideBorder )
                        throw new ApplicationException( "Cannot hide border");
                    this.isBorderVisible = value;
                    if ( this.BorderVisibilityChanged != null )
                    {
                        this.BorderVisibilityChanged( this, this.isBorderVisible );
                    }
                }
            }
        }

        public bool CanHideBorder 
        {
            get
            {
                // Whitespace counts as empty: "  " trims to length 0, so the border must stay
                // visible.
                return this.text.Trim ().Length != 0;
            }
        }

        private void OnPositionChanged( Position position )
        {
            if ( this.PositionChanged != null )
            {
                PositionChanged( this, position );
            }
        }
    }
}
