/*
 * Checks BlockInstantiation geometry and upkeep: block size and connection point positions for
 * each block type, mirroring on flip, following moves, and adding or removing points within
 * connector limits. It also checks that property instantiations stay in step with the block's
 * properties, and that shuffles are bounded by MaxSequenceNumber. The three connector fields are
 * shared by FunctionBlock and used as keys for GetConnectionPoint, so assertions can find specific
 * points by connector and index.
 */
using System;
using Elrivia.Plc;
using Xunit;
using static Elrivia.Tests.Plc;

namespace Elrivia.Tests
{
    public class BlockInstantiationTests
    {
        private readonly Connector enable = Input( "EN", enable: true );
        /// <summary>
        /// The block starts with three points for this connector; the limits test confirms the
        /// count is 3.
        /// </summary>
        private readonly Connector input = Input( "In", 3 );
        private readonly Connector output = Output( "Out" );

        private BlockInstantiation FunctionBlock()
        {
            return new BlockInstantiation( Block( BlockType.Function, this.enable, this.input, this.output ), new Position( 10, 20 ) );
        }

        [Fact]
        public void FunctionBlockCentresInputsAndOutputsBelowTheTitle()
        {
            BlockInstantiation block = FunctionBlock();

            // 3 inputs: height 3 + 3*4 + 2 = 17, centre (17 + 3) / 2 = 10
            Assert.Equal( (18, 17), (block.Width, block.Height) );
            // The enable point sits at y 2, above the inputs. Input points follow every 4 from y 6
            // (6, 10, 14). The output sits on the right edge at x 18, at the centre height. Its
            // absolute Position adds the block origin (10, 20), giving (28, 30).
            Assert.Equal( (0, 2), At( block.GetConnectionPoint( this.enable, 0 ).RelativePosition ) );
            Assert.Equal( (0, 6), At( block.GetConnectionPoint( this.input, 0 ).RelativePosition ) );
            Assert.Equal( (0, 14), At( block.GetConnectionPoint( this.input, 2 ).RelativePosition ) );
            Assert.Equal( (18, 10), At( block.GetConnectionPoint( this.output, 0 ).RelativePosition ) );
            Assert.Equal( (28, 30), At( block.GetConnectionPoint( this.output, 0 ).Position ) );
        }

        [Fact]
        public void InputOutputBlockPutsItsPointOnTheSignalSide()
        {
            var source = new BlockInstantiation( Block( BlockType.Input, Output( "Out" ) ), new Position() );
            var sink = new BlockInstantiation( Block( BlockType.Output, Input( "In" ) ), new Position() );

            // Input and output blocks are 8 by 4, with the single point at mid-height 2. An
            // Input-type block puts its point on the right edge, at x 8. An Output-type block puts
            // its point on the left edge, at x 0.
            Assert.Equal( (8, 4), (source.Width, source.Height) );
            Assert.Equal( (8, 2), At( source.ConnectionPoints[0].RelativePosition ) );
            Assert.Equal( (0, 2), At( sink.ConnectionPoints[0].RelativePosition ) );

            source.IsFlipped = true;

            Assert.Equal( (0, 2), At( source.ConnectionPoints[0].RelativePosition ) );
        }

        [Fact]
        public void LinkBlockPutsItsPointOnTheSignalSide()
        {
            var linkTo = new BlockInstantiation( Block( BlockType.LinkTo, Input( "In" ) ), new Position() );
            var linkFrom = new BlockInstantiation( Block( BlockType.LinkFrom, Output( "Out" ) ), new Position() );

            // Link blocks are 4 by 4. LinkTo puts its point on the left edge and LinkFrom on the
            // right edge; flipping moves LinkTo's point to x 4.
            Assert.Equal( (4, 4), (linkTo.Width, linkTo.Height) );
            Assert.Equal( (0, 2), At( linkTo.ConnectionPoints[0].RelativePosition ) );
            Assert.Equal( (4, 2), At( linkFrom.ConnectionPoints[0].RelativePosition ) );

            linkTo.IsFlipped = true;

            Assert.Equal( (4, 2), At( linkTo.ConnectionPoints[0].RelativePosition ) );
        }

        [Fact]
        public void FlippingSwapsTheEdgesOfAFunctionBlock()
        {
            BlockInstantiation block = FunctionBlock();

            block.IsFlipped = true;

            // Flipping mirrors the points across the width of 18 and leaves their heights alone.
            // Inputs move to x 18 and the output moves to x 0, and every point reports IsFlipped.
            Assert.Equal( (18, 2), At( block.GetConnectionPoint( this.enable, 0 ).RelativePosition ) );
            Assert.Equal( (18, 6), At( block.GetConnectionPoint( this.input, 0 ).RelativePosition ) );
            Assert.Equal( (0, 10), At( block.GetConnectionPoint( this.output, 0 ).RelativePosition ) );
            Assert.All( block.ConnectionPoints, point => Assert.True( point.IsFlipped ) );
        }

        [Fact]
        public void MovingCarriesTheConnectionPoints()
        {
            BlockInstantiation block = FunctionBlock();
            int moves = 0;
            block.Moved += ( moved, position ) => moves++;

            block.Position = new Position( 30, 40 );
            Assert.Equal( (48, 50), At( block.GetConnectionPoint( this.output, 0 ).Position ) );

            // Changing X on the current Position object in place still moves the points: 50 + 18
            // gives 68.
            block.Position.X = 50;
            Assert.Equal( (68, 50), At( block.GetConnectionPoint( this.output, 0 ).Position ) );

            block.Position = new Position( 50, 40 );
            // Across these three position changes, Moved is raised twice.
            Assert.Equal( 2, moves );
        }

        [Fact]
        public void SetConnectionPointCountAddsAndRemovesTheHighestPoints()
        {
            BlockInstantiation block = FunctionBlock();

            // Raising the count to 4 appends index 3 at y 18 (6 + 3 × 4). Height grows to 21 (3 +
            // 4 × 4 + 2).
            block.SetConnectionPointCount( this.input, 4 );
            Assert.Equal( (0, 18), At( block.GetConnectionPoint( this.input, 3 ).RelativePosition ) );
            Assert.Equal( 21, block.Height );

            // Lowering the count to 1 removes the highest indices. That leaves enable, input 0 and
            // output, and height 12, so index 1 no longer resolves.
            block.SetConnectionPointCount( this.input, 1 );
            Assert.Equal( 3, block.ConnectionPoints.Count );
            Assert.Equal( 0, block.GetConnectionPoint( this.input, 0 ).Index );
            Assert.Equal( 12, block.Height );
            Assert.Throws<UnknownConnectionPointException>( () => block.GetConnectionPoint( this.input, 1 ) );
        }

        [Fact]
        public void SetConnectionPointCountKeepsToTheConnectorLimits()
        {
            BlockInstantiation block = FunctionBlock();

            // Both 5 and 0 lie outside this connector's limits, while 4 and 1 are accepted
            // elsewhere. A connector the block does not own throws UnknownConnectorException, and
            // none of these failed calls changes the count of 3.
            Assert.Throws<InvalidConnectionPointCountException>( () => block.SetConnectionPointCount( this.input, 5 ) );
            Assert.Throws<InvalidConnectionPointCountException>( () => block.SetConnectionPointCount( this.input, 0 ) );
            Assert.Throws<UnknownConnectorException>( () => block.SetConnectionPointCount( Input( "Other" ), 1 ) );
            Assert.Equal( 3, block.GetConnectionPointCount( this.input ) );
        }

        [Fact]
        public void PropertyInstantiationsFollowTheBlockProperties()
        {
            SimpleBlock block = Block( BlockType.Function );
            var gain = new RealProperty( "Gain" ) { Minimum = 0, Maximum = 10, Default = 2 };
            block.Properties.Add( gain );
            var instance = new BlockInstantiation( block, new Position() );
            PropertyInstantiation changed = null;
            instance.PropertyValueChanged += ( b, property ) => changed = property;

            // The instance was built before these changes, yet its Properties follow them. The new
            // Label gains a StringPropertyInstantiation, and removing Gain drops its
            // instantiation.
            block.Properties.Add( new StringProperty( "Label" ) );
            block.Properties.Remove( gain );

            var label = Assert.IsType<StringPropertyInstantiation>( Assert.Single( instance.Properties ) );
            label.Value = "x";
            // Setting Value raises PropertyValueChanged, passing the very instantiation that
            // changed.
            Assert.Same( label, changed );
        }

        [Fact]
        public void ShuffleOutsideTheSequenceIsRefused()
        {
            BlockInstantiation block = FunctionBlock();
            block.MaxSequenceNumber = 2;

            // With MaxSequenceNumber at 2, a shuffle to 3 is refused with ApplicationException.
            Assert.Throws<ApplicationException>( () => block.ShuffleSequenceNumber( 3 ) );
        }
    }
}
