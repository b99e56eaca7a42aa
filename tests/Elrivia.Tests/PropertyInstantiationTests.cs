using System;
using Elrivia.Plc;
using Xunit;
using static Elrivia.Tests.Plc;

namespace Elrivia.Tests
{
    public class PropertyInstantiationTests
    {
        [Fact]
        public void RealValueOutsideItsRangeIsRefused()
        {
            var value = new RealPropertyInstantiation( new RealProperty( "Gain" ) { Minimum = 0, Maximum = 10, Default = 2 } );

            Assert.Throws<ApplicationException>( () => value.Value = 11 );
            Assert.Equal( 2, value.Value );
        }

        [Fact]
        public void ModbusBlocksKeepThePollSlotSetWhenPlaced()
        {
            var read = new ReadModbusProperty( "Read" ) { RegisterLengths = 2, CurrentPollIndex = 3 };
            var write = new WriteModbusProperty( "Write" ) { CurrentPollIndex = 4 };
            SimpleBlock readBlock = Block( BlockType.Function );
            SimpleBlock writeBlock = Block( BlockType.Function );
            readBlock.Properties.Add( read );
            writeBlock.Properties.Add( write );

            var first = new BlockInstantiation( readBlock, new Position() );
            var written = new BlockInstantiation( writeBlock, new Position() );
            read.CurrentPollIndex = 5;
            var second = new BlockInstantiation( readBlock, new Position() );

            var firstPoll = (ReadModbusPropertyInstantiation)first.Properties[0];
            Assert.Equal( (3, 2), (firstPoll.CurrentPollCount, firstPoll.RegisterLengths) );
            Assert.Equal( 5, ( (ReadModbusPropertyInstantiation)second.Properties[0] ).CurrentPollCount );
            Assert.Equal( 4, ( (WriteModbusPropertyInstantiation)written.Properties[0] ).CurrentPollCount );
        }
    }
}
