using System.Globalization;
using System.Windows;
using System.Windows.Shapes;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of a function or composite block: a box with the block name in its title bar, the
    /// names of its connection points along its edges and its sequence number in a corner.
    /// </summary>
    public class FunctionBlockGraphic : BlockGraphic
    {
        private const double TitleHeight = 3;
        private const double SmallTextSize = 1.6;

        public FunctionBlockGraphic( BlockView blockView, bool isOnDiagram ) : base( blockView, isOnDiagram )
        {
        }

        /// <summary>
        /// Enable inputs sit in the title bar and are not named.
        /// </summary>
        protected override void DrawBody()
        {
            var block = this.View.Block;

            this.AddShape( new Rectangle(), 0, 0, block.Width, block.Height, this.Fill );
            this.AddLine( 0, TitleHeight, block.Width, TitleHeight, false );
            this.AddText( block.Block.Name, block.Width / 2.0, TitleHeight / 2, 2, TextAlignment.Center );

            if( block.HasSequenceNumber )
            {
                this.AddText( block.SequenceNumber.ToString( CultureInfo.CurrentCulture ), block.Width - 0.5, block.Height - 1.2, SmallTextSize, TextAlignment.Right );
            }

            foreach( ConnectionPoint connectionPoint in block.ConnectionPoints )
            {
                if( !connectionPoint.Connector.IsEnableInput )
                {
                    var name = block.GetConnectionPointCount( connectionPoint.Connector ) > 1
                        ? connectionPoint.Connector.Name + " " + ( connectionPoint.Index + 1 )
                        : connectionPoint.Connector.Name;
                    var isOnLeft = connectionPoint.RelativePosition.X == 0;

                    this.AddText( name, isOnLeft ? 1.5 : block.Width - 1.5, connectionPoint.RelativePosition.Y, SmallTextSize,
                                  isOnLeft ? TextAlignment.Left : TextAlignment.Right );
                }
            }
        }
    }
}
