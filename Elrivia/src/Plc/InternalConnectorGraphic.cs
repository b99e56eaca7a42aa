using System.Windows;
using System.Windows.Media;

namespace Elrivia.Plc
{
    /// <summary>
    /// Graphic of an internal connector: a tag with the connector's name, pointing the way its
    /// signal travels, and its connection point. Selection is blue, an error red and a running
    /// simulation tints it green.
    /// </summary>
    public class InternalConnectorGraphic : PlcGraphic
    {
        private const double TagWidth = InternalConnector.Width;
        private const double TagHeight = InternalConnector.Height;
        private const double TipLength = 1.5;
        private readonly InternalConnectorView view;

        public InternalConnectorGraphic( InternalConnectorView connectorView, bool isOnDiagram ) : base( isOnDiagram )
        {
            this.view = connectorView;
            this.Attach( connectorView, this.Draw );
        }

        protected override double Scaling => InternalConnectorView.Scaling;

        private void Draw()
        {
            var connector = this.view.Connector;
            var fill = this.view.IsSimulationRunning ? Brushes.LightGreen : Brushes.White;

            this.Begin( connector.Position, TagWidth, TagHeight );
            this.Stroke = this.view.ConnectionPoint.IsShowingError ? Brushes.Red : this.view.IsSelected ? Brushes.Blue : Brushes.Black;

            // A signal coming into the composite leaves the tag on its right, one going out enters
            // it on its left.
            if( connector.ExternalConnector.Direction == SignalDirection.Input )
            {
                this.AddPolygon( fill, 0, 0, TagWidth - TipLength, 0, TagWidth, TagHeight / 2, TagWidth - TipLength, TagHeight, 0, TagHeight );
            }
            else
            {
                this.AddPolygon( fill, 0, 0, TagWidth, 0, TagWidth, TagHeight, 0, TagHeight, TipLength, TagHeight / 2 );
            }

            this.AddText( connector.Name, TagWidth / 2, TagHeight / 2, 1.8, TextAlignment.Center );
            this.AddConnectionPoint( this.view.ConnectionPoint,
                                     this.view.NotifyConnectionMouseLeftButtonPressed,
                                     this.view.NotifyConnectionMouseLeftButtonReleased );
        }
    }
}
