/*
 * Checks how BlockDiagramSystem numbers blocks across its sheets and nested composites, and that
 * its first sheet is protected. Place adds a BlockInstantiation with a preset SequenceNumber to a
 * composite's SubBlocks, and PlaceComposite nests a fresh CompositeBlock the same way. Each test
 * builds a diagram, calls UpdateSequenceNumbers or ShuffleSequenceNumber, and then reads the
 * resulting numbers back from the instantiations.
 */
using System;
using System.Linq;
using Elrivia.Plc;
using Xunit;
using static Elrivia.Tests.Plc;

namespace Elrivia.Tests
{
    public class BlockDiagramSystemTests
    {
        private static BlockInstantiation Place( CompositeBlock diagram, int sequenceNumber )
        {
            var block = new BlockInstantiation( Block( BlockType.Function ), new Position() ) { SequenceNumber = sequenceNumber };
            diagram.SubBlocks.Add( block );
            return block;
        }

        private static CompositeBlock PlaceComposite( CompositeBlock diagram )
        {
            var composite = new CompositeBlock( "Inner" );
            diagram.SubBlocks.Add( new BlockInstantiation( composite, new Position() ) );
            return composite;
        }

        [Fact]
        public void UpdateSequenceNumbersNumbersAllDiagramsFromOne()
        {
            var system = new BlockDiagramSystem( "Program", "Drive", 1m );
            // The constructor already supplies one sheet, so Blocks[0] exists without an AddBlock
            // call.
            CompositeBlock sheet = system.Blocks[0];
            BlockInstantiation nine = Place( sheet, 9 );
            BlockInstantiation two = Place( sheet, 2 );
            CompositeBlock inner = PlaceComposite( sheet );
            BlockInstantiation fiveA = Place( inner, 5 );
            BlockInstantiation fiveB = Place( inner, 5 );

            system.UpdateSequenceNumbers();

            // Renumbering sorts by the old numbers across nesting: 2 becomes 1, the inner 5s
            // become 2 and 3, and 9 becomes 4. The nested composite's own instantiation takes no
            // number, since four leaf blocks end at 4.
            Assert.Equal( (1, 4), (two.SequenceNumber, nine.SequenceNumber) );
            // The two inner blocks start out tied at 5, so the test only checks that they end up
            // with 2 and 3 between them, in either order.
            Assert.Equal( new[] { 2, 3 }, new[] { fiveA.SequenceNumber, fiveB.SequenceNumber }.OrderBy( n => n ) );
            // Every block and every composite, the inner one included, carries the same
            // system-wide maximum.
            Assert.Equal( (4, 4, 4), (fiveA.MaxSequenceNumber, sheet.MaxSequenceNumber, inner.MaxSequenceNumber) );
        }

        [Fact]
        public void ShuffleOfABlockInsideACompositeRenumbersTheSystem()
        {
            var system = new BlockDiagramSystem( "Program", "Drive", 1m );
            CompositeBlock sheet = system.Blocks[0];
            BlockInstantiation a = Place( sheet, 1 );
            BlockInstantiation b = Place( sheet, 2 );
            CompositeBlock inner = PlaceComposite( sheet );
            BlockInstantiation c = Place( inner, 3 );
            BlockInstantiation d = Place( inner, 4 );
            system.UpdateSequenceNumbers();
            int notices = 0;
            c.AllSequenceNumberChanged += () => notices++;

            // d moves from 4 to 1, and the blocks ahead of it each shift up one: a becomes 2, b 3,
            // c 4. This reaches a and b on the outer sheet even though d sits in the inner
            // composite.
            d.ShuffleSequenceNumber( 1 );

            Assert.Equal( new[] { 2, 3, 4, 1 }, new[] { a, b, c, d }.Select( block => block.SequenceNumber ) );
            // c's number changed, yet AllSequenceNumberChanged fired only once for the whole
            // shuffle.
            Assert.Equal( 1, notices );
        }

        [Fact]
        public void FirstSheetCannotBeRemoved()
        {
            var system = new BlockDiagramSystem( "Program", "Drive", 1m );
            system.AddBlock( "Sheet 2" );

            // Removing the first sheet throws ApplicationException. A sheet added later can be
            // removed, which brings the count back to one.
            Assert.Throws<ApplicationException>( () => system.RemoveBlock( system.Blocks[0] ) );
            system.RemoveBlock( system.Blocks[1] );
            Assert.Equal( 1, system.Blocks.Count );
        }
    }
}
