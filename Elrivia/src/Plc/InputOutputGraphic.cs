using System.Windows;
using System.Windows.Shapes;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of an input, output or constant block: a box showing the value of its property, such
    /// as the drive input it reads or the constant's value.
    /// </summary>
    public class InputOutputGraphic : BlockGraphic
    {
        public InputOutputGraphic( BlockView blockView, bool isOnDiagram ) : base( blockView, isOnDiagram )
        {
        }

        protected override void DrawBody()
        {
            var block = this.View.Block;

            this.AddShape( new Rectangle(), 0, 0, block.Width, block.Height, this.Fill );
            this.AddText( this.ValueText, block.Width / 2.0, block.Height / 2.0, 1.8, TextAlignment.Center );
        }
    }
}
