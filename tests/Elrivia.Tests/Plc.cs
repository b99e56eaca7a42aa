/*
 * Provides small factories the tests use to build digital connectors and simple blocks, and to
 * compare positions as tuples.
 */
using Elrivia.Plc;

namespace Elrivia.Tests
{
    /// <summary>
    /// Builds the model pieces the tests place
    /// </summary>
    internal static class Plc
    {
        /// <summary>
        /// Instances of this digital input start with the given number of connection points and may
        /// be set from 1 to 4. The enable argument marks the input as the block's enable input.
        /// </summary>
        public static Connector Input( string name, int points = 1, bool enable = false )
        {
            return new Connector( name, SignalDirection.Input, SignalType.Digital )
            {
                DefaultConnectionPoints = points, MinConnectionPoints = 1, MaxConnectionPoints = 4, IsEnableInput = enable
            };
        }

        public static Connector Output( string name )
        {
            return new Connector( name, SignalDirection.Output, SignalType.Digital );
        }

        /// <summary>
        /// Names the block after its type, gives it id 1 and adds the connectors in the order
        /// passed.
        /// </summary>
        public static SimpleBlock Block( BlockType type, params Connector[] connectors )
        {
            var block = new SimpleBlock( type.ToString(), 1, type );
            foreach( Connector connector in connectors )
            {
                block.Connectors.Add( connector );
            }
            return block;
        }

        /// <summary>
        /// Turns a position into an (X, Y) tuple so that Assert.Equal can compare it in one step.
        /// </summary>
        public static (int, int) At( Position position )
        {
            return (position.X, position.Y);
        }
    }
}
