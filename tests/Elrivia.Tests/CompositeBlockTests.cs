using Elrivia.Plc;
using Xunit;
using static Elrivia.Tests.Plc;

namespace Elrivia.Tests
{
    public class CompositeBlockTests
    {
        [Fact]
        public void EachConnectorHasAnInternalConnectorInside()
        {
            var composite = new CompositeBlock( "Inner" );
            var placed = new BlockInstantiation( composite, new Position() );
            Connector connector = Input( "In 1" );

            composite.Connectors.Add( connector );
            InternalConnector inside = Assert.Single( composite.InternalConnectors );
            inside.Position = new Position( 10, 20 );
            inside.Position.Y = 30;

            Assert.Same( connector, inside.ExternalConnector );
            Assert.Equal( (18, 32), At( inside.ConnectionPoint.Position ) );
            Assert.Equal( 1, placed.GetConnectionPointCount( connector ) );

            composite.Connectors.Remove( connector );

            Assert.Empty( composite.InternalConnectors );
        }
    }
}
