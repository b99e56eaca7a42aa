/*
 * Checks the Elrivia.Xml.File helpers that load and save XML against an XSD. Loading strips
 * comments, and schema violations and null file names raise the class's own exceptions. Saving
 * puts the root element in the schema's namespace.
 */
using System;
using System.IO;
using System.Xml;
using Elrivia.Xml;
using File = Elrivia.Xml.File;
using Xunit;

namespace Elrivia.Tests
{
    public class XmlFileTests
    {
        /// <summary>
        /// The schema and the sample data are read from a Data folder beside the test assembly.
        /// </summary>
        private static readonly string Schema = Path.Combine( AppContext.BaseDirectory, "Data", "Sample.xsd" );

        private static string DataFile( string name )
        {
            return Path.Combine( AppContext.BaseDirectory, "Data", name );
        }

        [Fact]
        public void LoadRemovesEveryComment()
        {
            XmlDocument document = File.LoadDocumentWithSchema( Schema, DataFile( "Commented.xml" ) );

            Assert.Empty( document.SelectNodes( "//comment()" ) );
            // Count 3 can still be read after the comments are gone, so stripping them leaves the
            // data intact.
            XmlNode sample = NodeReader.GetMandatorySingleChildNode( document, "Sample" );
            Assert.Equal( 3, NodeReader.GetIntFromSingleChildNode( sample, "Count" ) );
        }

        [Fact]
        public void DocumentBreakingItsSchemaIsRefused()
        {
            Assert.Throws<File.SchemaValidationException>( () => File.LoadDocumentWithSchema( Schema, DataFile( "BrokenSchema.xml" ) ) );
        }

        [Fact]
        public void SaveWithSchemaSetsTheNamespaceOfTheRoot()
        {
            var document = new XmlDocument();
            document.LoadXml( "<Sample><Count>4</Count></Sample>" );
            string fileName = Path.Combine( Path.GetTempPath(), Guid.NewGuid() + ".xml" );

            try
            {
                File.SaveDocumentWithSchema( Schema, fileName, document );

                // The input root had no namespace, and after saving and reloading it carries the
                // schema's namespace.
                Assert.Equal( "urn:elrivia:sample", File.LoadDocumentWithSchema( Schema, fileName ).DocumentElement.NamespaceURI );
            }
            finally
            {
                // File is aliased to the Elrivia.Xml class, so the System.IO one is named in full.
                System.IO.File.Delete( fileName );
            }
        }

        [Fact]
        public void NullFileNameIsRefused()
        {
            Assert.Throws<File.NullFileException>( () => File.LoadDocument( null ) );
        }
    }
}
