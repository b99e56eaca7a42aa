namespace Elrivia.Plc
{
    /// <summary>
    /// View of the title block printed with a diagram.
    /// </summary>
    public class TitleBlockView
    {
        public TitleBlockView( BlockDiagramView blockDiagramView )
        {
            this.BlockDiagramView = blockDiagramView;
        }

        /// <summary>
        /// The diagram whose title block this is.
        /// </summary>
        public BlockDiagramView BlockDiagramView { get; }
    }
}
