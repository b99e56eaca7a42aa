/*
 * Checks the static NodeReader helpers that read typed values from XML attributes and single child
 * elements, including hex integers and enum names, and that refuse missing or repeated items.
 */
using System.Globalization;
using System.Xml;
using Elrivia.Plc;
using Elrivia.Xml;
using Xunit;

namespace Elrivia.Tests
{
    public class NodeReaderTests
    {
        /// <summary>
        /// Parses the text and returns its root element, which the readers take as their node.
        /// </summary>
        private static XmlNode Node( string xml )
        {
            var document = new XmlDocument();
            document.LoadXml( xml );
            return document.DocumentElement;
        }

        [Fact]
        public void TypedReads()
        {
            // A comma culture must not take the document's decimal point for a group separator.
            CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
            XmlNode node = Node( "<Block id='12' gain='2.5' type='LinkTo'><Name>Add</Name><Enabled>true</Enabled><Offset>0.25</Offset></Block>" );

            Assert.Equal( 12, NodeReader.GetIntAttribute( node, "id" ) );
            Assert.Equal( 2.5, NodeReader.GetDoubleAttribute( node, "gain" ) );
            Assert.Equal( 0.25, NodeReader.GetDoubleFromSingleChildNode( node, "Offset" ) );
            // The attribute text is matched to the enum member named LinkTo.
            Assert.Equal( BlockType.LinkTo, NodeReader.GetEnumAttribute( typeof( BlockType ), node, "type" ) );
            Assert.Equal( "Add", NodeReader.GetStringFromSingleChildNode( node, "Name" ) );
            Assert.True( NodeReader.GetBoolFromSingleChildNode( node, "Enabled" ) );
        }

        [Fact]
        public void HexFormsAreReadAsHex()
        {
            // A trailing h and a leading 0x both mark hex, and plain digits stay decimal.
            XmlNode node = Node( "<V><A>1Fh</A><B>0x1F</B><C>10</C><D>FFFFFFFFh</D></V>" );

            Assert.Equal( 31, NodeReader.GetIntFromSingleChildNode( node, "A" ) );
            Assert.Equal( 31, NodeReader.GetIntFromSingleChildNode( node, "B" ) );
            Assert.Equal( 10, NodeReader.GetIntFromSingleChildNode( node, "C" ) );
            // FFFFFFFFh is 4294967295 unsigned but comes back as -1, so the hex text is taken as a
            // 32-bit pattern instead of failing on overflow.
            Assert.Equal( -1, NodeReader.GetIntFromSingleChildNode( node, "D" ) );
        }

        [Fact]
        public void MissingAttributeIsRefused()
        {
            // The element has a name attribute but no id, so the read throws the reader's own
            // exception type.
            Assert.Throws<NodeReader.Exception>( () => NodeReader.GetIntAttribute( Node( "<Block name='x'/>" ), "id" ) );
        }

        [Fact]
        public void DuplicateChildIsRefused()
        {
            // Two A children make the single-child lookup ambiguous, so it throws instead of
            // picking one.
            Assert.Throws<NodeReader.Exception>( () => NodeReader.GetSingleChildNode( Node( "<V><A>1</A><A>2</A></V>" ), "A" ) );
        }
    }
}
