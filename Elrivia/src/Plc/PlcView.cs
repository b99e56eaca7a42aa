using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// Base of the views of a diagram's elements: the selection, and the AppearanceChanged event
    /// that their graphics redraw on.
    /// </summary>
    public abstract class PlcView
    {
        private bool isSelected;

        public event AppearanceChangedEventHandler AppearanceChanged;

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.SetAndNotify( ref this.isSelected, value ); }
        }

        /// <summary>
        /// Redraws the graphic on each change only while it is shown, so a graphic that a redraw
        /// has taken off its canvas, or one drawn for a printed page, no longer follows the view.
        /// </summary>
        internal void FollowWhileShown( FrameworkElement graphic, AppearanceChangedEventHandler draw )
        {
            graphic.Loaded += ( sender, eventArguments ) =>
            {
                this.AppearanceChanged -= draw;
                this.AppearanceChanged += draw;
                draw();
            };
            graphic.Unloaded += ( sender, eventArguments ) => this.AppearanceChanged -= draw;
        }

        /// <summary>
        /// Stores a display flag and raises AppearanceChanged.
        /// </summary>
        protected void SetAndNotify( ref bool field, bool value )
        {
            field = value;
            this.OnAppearanceChanged();
        }

        protected void OnAppearanceChanged()
        {
            if( this.AppearanceChanged != null )
            {
                this.AppearanceChanged();
            }
        }
    }
}
