/*
 * Round-trips a built program through PlcProgramFile. A sheet holding wired, flipped, resized and
 * parameterised blocks, a nested composite block, nets and a borderless comment is saved. It is
 * then loaded back through an id lookup into a small block library and saved again, and the two
 * files must have identical text. A second test checks that a file with only an empty Sheet under
 * its root is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elrivia.Plc;
using Elrivia.Utilities;
using Xunit;
using static Elrivia.Tests.Plc;

namespace Elrivia.Tests
{
    public class PlcProgramFileTests
    {
        [Fact]
        public void ProgramReadBackIsWrittenAgainUnchanged()
        {
            var and = new SimpleBlock( "AND", 1, BlockType.Function );
            and.Connectors.Add( Input( "In", 2 ) );
            and.Connectors.Add( Output( "Out" ) );
            var table = new SimpleBlock( "TABLE", 20, BlockType.Function );
            table.Connectors.Add( Input( "In" ) );
            table.Properties.Add( new TableProperty( "Table" ) { MaxRowCount = 8, DefaultRowCount = 2, MaxValue = 100, SignFlag = "U" } );
            table.Properties.Add( new RealProperty( "Gain" ) { Minimum = -10, Maximum = 10 } );
            var readModbus = new SimpleBlock( "READ MODBUS", 112, BlockType.Function );
            readModbus.Properties.Add( new ReadModbusProperty( "Poll" ) { CurrentPollIndex = 3 } );
            // Load resolves each saved block id through this map, so the keys must match the ids
            // passed to the SimpleBlock constructors above.
            var library = new Dictionary<int, SimpleBlock> { { 1, and }, { 20, table }, { 112, readModbus } };

            var system = new BlockDiagramSystem( "Program", "Drive", 1.5m ) { Author = "Author" };
            // The new system already holds one sheet, which serves as the top level here.
            CompositeBlock sheet = system.Blocks[0];
            sheet.Connectors.Add( Input( "In 1" ) );
            // Adding a connector to the sheet gives it an internal connector, which is placed here
            // so that nets inside the sheet can reach the input.
            sheet.InternalConnectors[0].Position = new Position( 2, 4 );
            var andBlock = new BlockInstantiation( and, new Position( 10, 20 ) ) { IsFlipped = true };
            // Widens the two-point input to three points, so the point index 2 used by the input
            // net below exists.
            andBlock.SetConnectionPointCount( and.Connectors[0], 3 );
            var tableBlock = new BlockInstantiation( table, new Position( 40, 20 ) );
            ( (TablePropertyInstantiation)tableBlock.Properties[0] ).SetValue( 1, 42 );
            ( (RealPropertyInstantiation)tableBlock.Properties[1] ).Value = 2.5;
            var inner = new CompositeBlock( "Inner" ) { PaperSize = PaperSizes.A3Portrait };
            sheet.SubBlocks.Add( andBlock );
            sheet.SubBlocks.Add( tableBlock );
            sheet.SubBlocks.Add( new BlockInstantiation( inner, new Position( 70, 20 ) ) );
            sheet.SubBlocks.Add( new BlockInstantiation( readModbus, new Position( 90, 20 ) ) );
            var net = new Net();
            net.ConnectionPoints.Add( andBlock.GetConnectionPoint( and.Connectors[1], 0 ) );
            net.ConnectionPoints.Add( tableBlock.GetConnectionPoint( table.Connectors[0], 0 ) );
            net.RouteX = 30;
            sheet.Nets.Add( net );
            var input = new Net();
            input.ConnectionPoints.Add( sheet.InternalConnectors[0].ConnectionPoint );
            input.ConnectionPoints.Add( andBlock.GetConnectionPoint( and.Connectors[0], 2 ) );
            sheet.Nets.Add( input );
            sheet.CommentBoxes.Add( new CommentBox( "Note" ) { Position = new Position( 3, 50 ), Width = 30, IsBorderVisible = false } );
            // A second, empty sheet makes the file carry more than one top-level block.
            system.AddBlock( "Second" );
            system.UpdateSequenceNumbers();

            string first = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".plc" );
            string second = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".plc" );
            try
            {
                PlcProgramFile.Save( system, first );
                ( (ReadModbusProperty)readModbus.Properties[0] ).CurrentPollIndex = 1;
                BlockDiagramSystem loaded = PlcProgramFile.Load( first, id => library[id] );
                PlcProgramFile.Save( loaded, second );

                Assert.Equal( File.ReadAllText( first ), File.ReadAllText( second ) );
                // Expected text: two rows, row 0 zero and row 1 the 42 set above, then maximum
                // 100, minimum 0 and sign flag U from the definition.
                Assert.Equal( "2,0,42,100,0,U", ( (TablePropertyInstantiation)loaded.Blocks[0].SubBlocks[1].Properties[0] ).TableAsString );
                // Loading must rebuild shared references, so the net holds the very connection
                // point object of the sheet's internal connector and not an equal copy.
                Assert.Same( loaded.Blocks[0].InternalConnectors[0].ConnectionPoint, loaded.Blocks[0].Nets[1].ConnectionPoints[0] );
            }
            finally
            {
                File.Delete( first );
                File.Delete( second );
            }
        }

        [Fact]
        public void FileThatIsNoProgramIsRefused()
        {
            string fileName = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".plc" );
            File.WriteAllText( fileName, "<PlcProgram><Sheet /></PlcProgram>" );
            try
            {
                // Loading throws PlcFileLoadException for this file instead of returning a system,
                // and the lookup here never supplies a block.
                Assert.Throws<PlcFileLoadException>( () => PlcProgramFile.Load( fileName, id => null ) );
            }
            finally
            {
                File.Delete( fileName );
            }
        }
    }
}
