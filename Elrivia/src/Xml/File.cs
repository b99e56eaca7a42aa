using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace Elrivia.Xml
{
    /// <summary>
    /// This class provides basic file support when working with xml documents
    /// </summary>
    public class File
    {
        #region Classes

        /// <summary>
        /// This exception thrown in the event of a <c>null</c> file name
        /// </summary>
        public class NullFileException : ApplicationException
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="message"></param>
            public NullFileException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// This exception thrown in the event of a file failing validation
        /// </summary>
        public class SchemaValidationException : ApplicationException
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="message"></param>
            public SchemaValidationException(string message) : base(message)
            {
            }
        }

        #endregion

        #region Constants

        private const string NamespaceAttributeName = "xmlns";

        #endregion

        #region Public Members

        /// <summary>
        /// This functions reads an XML schema document and returns the associated XmlSchema object
        /// </summary>
        /// <param name="fileName">name of the file containing the schema</param>
        /// <returns></returns>
        public static XmlSchema GetSchema(string fileName)
        {
            // Only a null or empty name is rejected here. A missing or unreadable file surfaces
            // later as an exception from the schema set.
            CheckFileName(fileName);

            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // A null target namespace makes the set use the namespace declared inside the schema
            // file itself.
            schemaSet.Add(null, fileName);
            // Compile throws if the schema, or anything it includes or imports, is invalid.
            schemaSet.Compile();

            XmlSchema result = null;
            // Keeps whichever schema is enumerated last, so with imported schemas in the set the
            // result depends on the set's order. It would be null only for an empty set.
            foreach (XmlSchema tempSchema in schemaSet.Schemas())
            {
                result = tempSchema;
            }
            return result;
        }

        /// <summary>
        /// This function reads an XML document and returns an XmlDocument object
        /// </summary>
        /// <param name="fileName">the name of the file from which to load the document</param>
        /// <returns></returns>
        public static XmlDocument LoadDocument(string fileName)
        {
            CheckFileName(fileName);

            XmlDocument document = new XmlDocument();

            // Option needed to stop merged nodes from overwriting the inline whitespace 
            // formatting. The whitespace formatting is 
            // only needed to ensure the files are formatted for ease of reading/editing.
            document.PreserveWhitespace = true;
            // With no resolver, the loader fetches no external DTDs or entities referenced by the
            // file.
            document.XmlResolver = null;
            document.Load(fileName);

            // remove comment nodes
            RemoveComments(document);

            // Documents returned here never contain comment nodes, which matters because the
            // NodeReader value readers take the first child and reject a leading comment.
            return document;
        }

        /// <summary>
        /// This function saves an XmlDocument object to the named file
        /// </summary>
        /// <param name="fileName">the file name to which the document should be saved</param>
        /// <param name="doc">the document to be saved</param>
        public static void SaveDocument(string fileName, XmlDocument doc)
        {
            CheckFileName(fileName);
            // A document loaded by LoadDocument keeps PreserveWhitespace set, so Save writes its
            // original spacing back.
            doc.Save(fileName);
        }

        /// <summary>
        /// This function loads an xml document from file while verifying the file against the 
        /// provided schema
        /// </summary>
        /// <param name="schemaFilename">schema file to validate against</param>
        /// <param name="docFilename">document to load</param>
        /// <returns>xmlDocument object</returns>
        public static XmlDocument LoadDocumentWithSchema(string schemaFilename, string docFilename)
        {
            // The file is read twice, first only to validate and then again to build the document.
            // A validation problem throws before any load.
            ValidateXmlAgainstSchema(schemaFilename, docFilename);
            return LoadDocument(docFilename);
        }

        /// <summary>
        /// This function saves the given xml document, setting the document to reference the schema
        /// </summary>
        /// <param name="schemaFilename"></param>
        /// <param name="docFilename"></param>
        /// <param name="doc"></param>
        public static void SaveDocumentWithSchema(string schemaFilename, string docFilename, XmlDocument doc)
        {
            // check that the schema file is accessible
            CheckFileName(schemaFilename);

            // read the schema file
            XmlSchema schema;
            using (XmlReader schemaReader = XmlReader.Create(schemaFilename))
                schema = XmlSchema.Read(schemaReader, null);
            string targetNamespace = null;
            if (schema.TargetNamespace != null)
            {
                targetNamespace = schema.TargetNamespace;
            }
            else
            {
                // A schema without a targetNamespace cannot supply the xmlns value, so the save is
                // refused.
                throw new XmlSchemaException("Schema does not contain mandatory target namespace");
            }

            // find the name of the top level element and make sure it is a single element
            XmlSchemaObjectEnumerator items = schema.Items.GetEnumerator();
            // Only the first top-level schema item is examined, and it must be an element
            // declaration, otherwise the cast throws InvalidCastException.
            items.MoveNext();
            string topElement = ((XmlSchemaElement)items.Current).Name;

            // set the namespace of this node (which will be the root)
            XmlNode node = NodeReader.GetMandatorySingleChildNode(doc, topElement);
            XmlAttribute newAttribute = doc.CreateAttribute(NamespaceAttributeName);
            newAttribute.InnerText = targetNamespace;
            // Append replaces an existing attribute of the same name, so saving twice does not
            // duplicate xmlns. The caller's document is modified in place.
            node.Attributes.Append(newAttribute);

            // save the document
            SaveDocument(docFilename, doc);
        }

        /// <summary>
        /// This function crudely verifies an XML data file using the supplied schema
        /// </summary>
        /// <param name="schemaFileName">the file name containing the schema to be used</param>
        /// <param name="dataFileName">the file name containing the data to verify against the schema</param>
        public static void ValidateXmlAgainstSchema(string schemaFileName, string dataFileName)
        {
            CheckFileName(schemaFileName);
            CheckFileName(dataFileName);

            XmlReaderSettings settings = new XmlReaderSettings();
            // Warnings are reported too, and the handler throws on every event, so a warning fails
            // validation just like an error.
            settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.Schemas.Add(null, schemaFileName);
            settings.ValidationType = ValidationType.Schema;
            settings.IgnoreComments = true;
            settings.ValidationEventHandler += SchemaValidationHandler;

            XmlReader reader = XmlReader.Create(dataFileName, settings);
            try
            {
                // Reading to the end is what drives validation. The handler's exception ends the
                // loop at the first problem.
                while (reader.Read()) { }
            }
            finally
            {
                // Closes the data file even when validation throws.
                reader.Close();
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// This function handles any issues found during the validation of an XML file against its schema
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void SchemaValidationHandler(object sender, ValidationEventArgs args)
        {
            // Severity is not checked, so warnings and errors both throw.
            throw new SchemaValidationException(args.Message);
        }

        /// <summary>
        /// This function removes comment nodes from the document, the programmatically 
        /// constructed tree under comment nodes causes some complications that are neatly
        /// avoided by simply removing, or ignoring, the comments
        /// </summary>
        /// <param name="node">node from which to remove comments</param>
        static void RemoveComments(XmlNode node)
        {
            // Comments are collected first and removed afterwards, because removing children while
            // enumerating ChildNodes would disturb the enumeration.
            List<XmlNode> removeNodes = new List<XmlNode>();

            // go through the nodes removing comments from the list and recursively,
            // removing comments from non-comment nodes
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Comment) { removeNodes.Add(child); }
                else { RemoveComments(child); }
            }

            // remove the comments from this node
            foreach (XmlNode removeNode in removeNodes)
            {
                node.RemoveChild(removeNode);
            }
        }

        private static void CheckFileName(string fileName)
        {
            // Null and empty names both throw here.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new NullFileException("<null> file name parameter supplied");
            }
            if (fileName.Length == 0)
            {
                throw new NullFileException("Zero length file name parameter supplied");
            }
        }
        #endregion
    }
}
