/*
 * Reads, when made, the PLC firmware version and drive type of the drive and loads the block
 * library from an XML file in the program's base directory. Loading walks each Group under the
 * BlockLibrary root and turns its Block, Composite and InternalConnector children into library
 * entries, reading connectors, properties and symbol geometry for each simple block. Progress is
 * reported through the static ProgressIndicator, which the loader uses without a null check, so it
 * has to be set before an instance is made. Any failure while reading reaches the caller as
 * PlcFileLoadException carrying the original message.
 */
using System;
using System.Xml;
using Elrivia.Geometry;
using Elrivia.OptiToolsStudio;
using Elrivia.Utilities;
using Elrivia.Xml;

namespace Elrivia.Plc
{
    /// <summary>
    /// The PLC data of a drive: its PLC firmware version and the block library that its programs
    /// are built from, read from PlcBlockLibrary.xml beside the program.
    /// </summary>
    public class PlcDataView
    {
        /// <summary>
        /// The file is looked for in the application base directory, not in the working directory,
        /// so it is found however the program is started.
        /// </summary>
        private const string BlockLibraryFileName = "PlcBlockLibrary.xml";

        /// <summary>
        /// The library is read in the constructor, so a bad or missing file makes construction
        /// throw PlcFileLoadException.
        /// </summary>
        public PlcDataView( DriveSupport.Drive drive )
        {
            this.FirmwareVersion = drive.PlcFirmwareVersion;
            this.DriveType = drive.DriveType;
            this.BlockLibrary = LoadBlockLibrary( System.IO.Path.Combine( AppDomain.CurrentDomain.BaseDirectory, BlockLibraryFileName ) );
        }

        /// <summary>
        /// Shows the progress of reading the block library.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        public string FirmwareVersion { get; }

        /// <summary>
        /// The drive type that new programs are written for.
        /// </summary>
        public string DriveType { get; }

        public BlockLibrary BlockLibrary { get; }

        /// <summary>
        /// Each group holds simple blocks, composite blocks and internal connectors in file order.
        /// A file that cannot be read raises PlcFileLoadException.
        /// </summary>
        private static BlockLibrary LoadBlockLibrary( string fileName )
        {
            var library = new BlockLibrary();

            try
            {
                // The BlockLibrary root element is required; its Group children are the groups of
                // the library.
                var groupNodes = NodeReader.GetMultipleChildNodes( NodeReader.GetMandatorySingleChildNode( File.LoadDocument( fileName ), "BlockLibrary" ), "Group" );

                // The maximum is the number of groups and Current moves after each group, so
                // progress advances one whole group at a time.
                ProgressIndicator.IsEnabled = true;
                ProgressIndicator.Maximum = groupNodes.Count;

                foreach( XmlNode groupNode in groupNodes )
                {
                    var group = new BlockLibraryGroup( NodeReader.GetStringAttribute( groupNode, "name" ), null );

                    // Children are matched by element name, so comments, whitespace and unknown
                    // elements are passed over.
                    foreach( XmlNode entryNode in groupNode.ChildNodes )
                    {
                        if( entryNode.Name == "Block" )
                        {
                            group.Entries.Add( new SimpleBlockLibraryEntry( ReadSimpleBlock( entryNode ) ) );
                        }
                        else if( entryNode.Name == "Composite" )
                        {
                            // A composite entry is made from its name alone.
                            group.Entries.Add( new CompositeBlockLibraryEntry( new CompositeBlock( NodeReader.GetStringAttribute( entryNode, "name" ) ) ) );
                        }
                        else if( entryNode.Name == "InternalConnector" )
                        {
                            // An internal connector entry holds only a signal direction and type,
                            // both read as enumeration values.
                            group.Entries.Add( new InternalConnectorLibraryEntry(
                                (SignalDirection)NodeReader.GetEnumAttribute( typeof( SignalDirection ), entryNode, "direction" ),
                                (SignalType)NodeReader.GetEnumAttribute( typeof( SignalType ), entryNode, "type" ) ) );
                        }
                    }

                    library.Groups.Add( group );
                    // Current equals the number of groups finished so far, reaching Maximum after
                    // the last one.
                    ProgressIndicator.Current = library.Groups.Count;
                }
            }
            catch( Exception exception )
            {
                // Only the message of the first failure is kept, and the groups read before it are
                // dropped with the library.
                throw new PlcFileLoadException( exception.Message );
            }
            finally
            {
                // The finally block turns the indicator off on success and on failure alike.
                ProgressIndicator.IsEnabled = false;
            }

            return library;
        }

        private static SimpleBlock ReadSimpleBlock( XmlNode node )
        {
            // Name, id and block type are read first; the description is then taken as a further
            // attribute.
            var block = new SimpleBlock( NodeReader.GetStringAttribute( node, "name" ),
                                         NodeReader.GetIntAttribute( node, "id" ),
                                         (BlockType)NodeReader.GetEnumAttribute( typeof( BlockType ), node, "type" ) );
            block.Description = NodeReader.GetStringAttribute( node, "description" );

            // Connectors are added in file order, the order the connector menus of BlockGraphic
            // list them in.
            foreach( XmlNode connectorNode in NodeReader.GetMultipleChildNodes( node, "Connector" ) )
            {
                var connector = new Connector( NodeReader.GetStringAttribute( connectorNode, "name" ),
                                               (SignalDirection)NodeReader.GetEnumAttribute( typeof( SignalDirection ), connectorNode, "direction" ),
                                               (SignalType)NodeReader.GetEnumAttribute( typeof( SignalType ), connectorNode, "type" ) );

                // Without default/min/max a connector keeps its single connection point.
                if( NodeReader.AttributeExists( connectorNode, "max" ) )
                {
                    // Only the presence of max is tested; min and default are then read along with
                    // it.
                    connector.MaxConnectionPoints = NodeReader.GetIntAttribute( connectorNode, "max" );
                    connector.MinConnectionPoints = NodeReader.GetIntAttribute( connectorNode, "min" );
                    connector.DefaultConnectionPoints = NodeReader.GetIntAttribute( connectorNode, "default" );
                }

                // Any enable attribute marks the connector, whatever its value, and the block has
                // an enable input when any of its connectors is one.
                connector.IsEnableInput = NodeReader.AttributeExists( connectorNode, "enable" );
                block.HasEnableInput |= connector.IsEnableInput;
                block.Connectors.Add( connector );
            }

            // Every child is offered to ReadProperty, which returns null for connectors, symbols
            // and other non-property nodes, so properties keep their file order.
            foreach( XmlNode propertyNode in node.ChildNodes )
            {
                var property = ReadProperty( propertyNode );

                if( property != null )
                {
                    block.Properties.Add( property );
                }
            }

            // A block without a flipped symbol shows its symbol when flipped too.
            var symbolNode = NodeReader.GetSingleChildNode( node, "Symbol" );
            var flippedSymbolNode = NodeReader.GetSingleChildNode( node, "FlippedSymbol" );
            // A block with no Symbol element gets an empty symbol, so Symbol is never null for a
            // library block.
            block.Symbol = symbolNode == null ? new SymbolGeometry() : ReadSymbol( symbolNode );
            // Without a FlippedSymbol element both properties refer to the same symbol object.
            block.FlippedSymbol = flippedSymbolNode == null ? block.Symbol : ReadSymbol( flippedSymbolNode );

            return block;
        }

        /// <summary>
        /// Returns null for a node that is not a property.
        /// </summary>
        private static Property ReadProperty( XmlNode node )
        {
            // Each kind reads its own attributes; real bounds and defaults go through GetDouble,
            // counts and limits through the integer reader.
            switch( node.Name )
            {
                case "RealProperty":

                    return new RealProperty( NodeReader.GetStringAttribute( node, "name" ) )
                    {
                        Minimum = GetDouble( node, "minimum" ),
                        Maximum = GetDouble( node, "maximum" ),
                        Default = GetDouble( node, "default" )
                    };

                case "StringProperty":

                    return new StringProperty( NodeReader.GetStringAttribute( node, "name" ) ) { Default = NodeReader.GetStringAttribute( node, "default" ) };

                case "SelectionProperty":

                    // The default of a selection is an index into the options read below, not an
                    // option text.
                    var selectionProperty = new SelectionProperty( NodeReader.GetStringAttribute( node, "name" ) ) { Default = NodeReader.GetIntAttribute( node, "default" ) };

                    foreach( XmlNode optionNode in NodeReader.GetMultipleChildNodes( node, "Option" ) )
                    {
                        selectionProperty.Options.Add( NodeReader.GetStringAttribute( optionNode, "text" ) );
                    }

                    return selectionProperty;

                case "TableProperty":

                    // Table and interpolation properties read the same set of row-count, sign and
                    // value-range attributes.
                    return new TableProperty( NodeReader.GetStringAttribute( node, "name" ) )
                    {
                        MinRowCount = NodeReader.GetIntAttribute( node, "minRows" ),
                        MaxRowCount = NodeReader.GetIntAttribute( node, "maxRows" ),
                        DefaultRowCount = NodeReader.GetIntAttribute( node, "defaultRows" ),
                        SignFlag = NodeReader.GetStringAttribute( node, "signFlag" ),
                        MinValue = NodeReader.GetIntAttribute( node, "minValue" ),
                        MaxValue = NodeReader.GetIntAttribute( node, "maxValue" )
                    };

                case "InterpolationProperty":

                    return new InterpolationProperty( NodeReader.GetStringAttribute( node, "name" ) )
                    {
                        MinRowCount = NodeReader.GetIntAttribute( node, "minRows" ),
                        MaxRowCount = NodeReader.GetIntAttribute( node, "maxRows" ),
                        DefaultRowCount = NodeReader.GetIntAttribute( node, "defaultRows" ),
                        SignFlag = NodeReader.GetStringAttribute( node, "signFlag" ),
                        MinValue = NodeReader.GetIntAttribute( node, "minValue" ),
                        MaxValue = NodeReader.GetIntAttribute( node, "maxValue" )
                    };

                case "ReadModbusProperty":

                    // A read property takes its register lengths as one whole number; a write
                    // property takes only a name.
                    return new ReadModbusProperty( NodeReader.GetStringAttribute( node, "name" ) ) { RegisterLengths = NodeReader.GetIntAttribute( node, "registerLengths" ) };

                case "WriteModbusProperty":

                    return new WriteModbusProperty( NodeReader.GetStringAttribute( node, "name" ) );

                default:

                    // Null tells ReadSimpleBlock that the node is not a property, and it is
                    // skipped.
                    return null;
            }
        }

        private static SymbolGeometry ReadSymbol( XmlNode node )
        {
            // Lines, circles and labels are read in file order within each kind, in coordinates
            // relative to the block centre, which is how BlockGraphic draws them.
            var symbol = new SymbolGeometry();

            foreach( XmlNode lineNode in NodeReader.GetMultipleChildNodes( node, "Line" ) )
            {
                symbol.Lines.Add( new LineGeometry( GetDouble( lineNode, "x1" ), GetDouble( lineNode, "y1" ), GetDouble( lineNode, "x2" ), GetDouble( lineNode, "y2" ) ) );
            }

            foreach( XmlNode circleNode in NodeReader.GetMultipleChildNodes( node, "Circle" ) )
            {
                symbol.Circles.Add( new CircleGeometry( GetDouble( circleNode, "x" ), GetDouble( circleNode, "y" ), GetDouble( circleNode, "radius" ) ) );
            }

            foreach( XmlNode labelNode in NodeReader.GetMultipleChildNodes( node, "Label" ) )
            {
                symbol.Labels.Add( new LabelGeometry( GetDouble( labelNode, "x" ), GetDouble( labelNode, "y" ), GetDouble( labelNode, "size" ), NodeReader.GetStringAttribute( labelNode, "text" ) ) );
            }

            return symbol;
        }

        /// <summary>
        /// Numbers in the library are written with a decimal point whatever the culture.
        /// </summary>
        private static double GetDouble( XmlNode node, string attributeName )
        {
            // Example: "2.5" gives 2.5 on any machine, while "2,5" makes XmlConvert throw
            // FormatException, which the loader turns into PlcFileLoadException.
            return XmlConvert.ToDouble( NodeReader.GetStringAttribute( node, attributeName ) );
        }
    }
}
