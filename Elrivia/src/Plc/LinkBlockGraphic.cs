/*
 * Draws a link block as an arrow that fills the block's width and height, tip on the right or on
 * the left when flipped, with the value text centred.
 */
using System.Windows;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of a link block: an arrow, pointing the other way when flipped, showing the link's
    /// label.
    /// </summary>
    public class LinkBlockGraphic : BlockGraphic
    {
        /// <summary>
        /// How far, in diagram units, the slanted edges of the tip reach back from its point.
        /// </summary>
        private const double TipLength = 1.5;

        public LinkBlockGraphic( BlockView blockView, bool isOnDiagram ) : base( blockView, isOnDiagram )
        {
        }

        protected override void DrawBody()
        {
            // The casts make the halving below work in floating point.
            var width = (double)this.View.Block.Width;
            var height = (double)this.View.Block.Height;

            if( this.View.Block.IsFlipped )
            {
                // Mirror image: the point sits at x 0, half height, and the square end at x width.
                this.AddPolygon( this.Fill, width, 0, TipLength, 0, 0, height / 2, TipLength, height, width, height );
            }
            else
            {
                this.AddPolygon( this.Fill, 0, 0, width - TipLength, 0, width, height / 2, width - TipLength, height, 0, height );
            }

            this.AddText( this.ValueText, width / 2, height / 2, 2, TextAlignment.Center );
        }
    }
}
