using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace Elrivia.Xml
{
    /// <summary>
    /// This class implements methods to read nodes and node attributes from a document in
    /// a way that reduces repeated special case handling code checks. All functions will
    /// throw an exception if they fail to return a node/attribute.
    /// </summary>
    public class NodeReader
    {
        #region Nested Types

        /// <summary>
        /// A simple exception class to carry any errors from the node parsing
        /// </summary>
        public class Exception : ApplicationException
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="message">the error message</param>
            public Exception(string message)
                : base(message)
            {
            }
        }
        #endregion

        #region Public Members

        /// <summary>
        /// This function returns a string attribute or throws
        /// </summary>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns></returns>
        static public string GetStringAttribute(XmlNode node, string attributeName)
        {
            bool attributeFound = false;
            string value = "";
            // node.Attributes is null for anything other than an element, so node must be an
            // element or this line throws NullReferenceException.
            if (node.Attributes.Count != 0)
            {
                // Lookup is by exact, case-sensitive qualified name.
                XmlAttribute attribute = node.Attributes[attributeName];
                if (attribute != null)
                {
                    // A present but empty attribute returns an empty string; only a missing one
                    // throws.
                    value = attribute.Value;
                    attributeFound = true;
                }
            }

            if (!attributeFound)
            {
                // This is the nested NodeReader.Exception, an ApplicationException, not
                // System.Exception itself.
                throw new Exception("Attribute <" + attributeName + "> not found in <" + node.Name + ">");
            }
            return value;
        }

        /// <summary>
        /// This returns true if the named attribute exists
        /// </summary>
        /// <param name="node">the node to search</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns></returns>
        static public bool AttributeExists(XmlNode node, string attributeName)
        {
            bool attributeFound = false;
            // The indexer already returns null for a missing name, so the Count test is only a
            // shortcut.
            if (node.Attributes.Count != 0 && node.Attributes[attributeName] != null)
            {
                attributeFound = true;
            }
            return attributeFound;
        }

        /// <summary>
        /// This returns an int attribute from the given node, or throws
        /// if the attribute does not exist or is not an integer
        /// </summary>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns>the attribute value, in the range [int.MinValue,int.MaxValue]</returns>
        static public int GetIntAttribute(XmlNode node, string attributeName)
        {
            int value = 0;
            // Parsing uses the current culture with integer style: surrounding whitespace and a
            // leading sign are accepted, hex and thousands separators are not, and out-of-range
            // values fail.
            if (!int.TryParse(GetStringAttribute(node, attributeName), out value))
            {
                throw new Exception("Attribute <" + attributeName + "> in <" + node.Name + "> is not an integer");
            }
            return value;
        }

        /// <summary>
        /// This returns an unsigned integer attribute from the given node, or throws
        /// if the attribute does not exist or is not an unsigned integer
        /// </summary>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns>the attribute value, in the range [uint.MinValue,uint.MaxValue]</returns>
        static public uint GetUIntAttribute(XmlNode node, string attributeName)
        {
            uint value = 0;
            // A negative value such as "-1" fails here and throws.
            if (!uint.TryParse(GetStringAttribute(node, attributeName), out value))
            {
                throw new Exception("Attribute <" + attributeName + "> in <" + node.Name + "> is not an unsigned integer");
            }
            return value;
        }

        /// <summary>
        /// This returns an double attribute from the given node, or throws
        /// if the attribute does not exist or is not a double
        /// </summary>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns>the attribute value, in the range [DoubleMin,DoubleMax]</returns>
        static public double GetDoubleAttribute(XmlNode node, string attributeName)
        {
            double value = 0;
            // Documents are written with a decimal point whatever the culture.
            if (!double.TryParse(GetStringAttribute(node, attributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Attribute <" + attributeName + "> in <" + node.Name + "> is not an double");
            }
            return value;
        }

        /// <summary>
        /// This returns an float attribute from the given node, or throws
        /// if the attribute does not exist or is not a float
        /// </summary>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns>the attribute value, in the range [FloatMin,FloatMax]</returns>
        static public float GetFloatAttribute(XmlNode node, string attributeName)
        {
            float value = 0;
            // The same culture rule as the double reader applies here.
            if (!float.TryParse(GetStringAttribute(node, attributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Attribute <" + attributeName + "> in <" + node.Name + "> is not an float");
            }
            return value;
        }

        /// <summary>
        /// This returns an enum attribute from the given node, or throws
        /// if the attribute does not exist or is not an enum
        /// </summary>
        /// <param name="type">the enum type</param>
        /// <param name="node">the node containing the attribute of interest</param>
        /// <param name="attributeName">the name of the attribute to read</param>
        /// <returns>the attribute value, in the range [EnumMin,EnumMax]</returns>
        static public Object GetEnumAttribute(Type type, XmlNode node, string attributeName)
        {
            Object value = null;
            bool parseError = false;
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric strings, even for
                // undefined values, and comma-separated names for flag enums.
                value = System.Enum.Parse(type, GetStringAttribute(node, attributeName));
            }
            catch (ArgumentException)
            {
                // Only ArgumentException (unknown name, blank text or a type that is not an enum)
                // is rewritten. A missing attribute already throws NodeReader.Exception, and an
                // OverflowException from too large a number passes through.
                parseError = true;
            }

            if (parseError)
            {
                throw new Exception("Attribute <" + attributeName + "> in <" + node.Name + "> is not a legal enumeration value");
            }
            return value;
        }

        /// <summary>
        /// This returns true if the node is an empty node
        /// </summary>
        /// <param name="node">the node to check</param>
        /// <returns>true if node is empty XmlNode object</returns>
        static public bool IsEmptyNode(XmlNode node)
        {
            // Whitespace text is a child node, so with whitespace preserved <a> </a> is not empty
            // while <a/> and <a></a> are.
            return !node.HasChildNodes && node.Attributes.Count == 0;
        }

        /// <summary>
        /// This returns the single child node of the given node, or null, 
        /// and throws if more than one node with the given name exists
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the single child node or null</returns>
        static public XmlNode GetSingleChildNode(XmlNode node, string childNodeName)
        {
            XmlNode childNode = null;
            // Only direct children are searched, matched by case-sensitive qualified name
            // including any prefix.
            foreach (XmlNode childNodeLoop in node.ChildNodes)
            {
                if (childNodeLoop.Name == childNodeName)
                {
                    // A second match throws even when the caller needs only one, so duplicates are
                    // always an error. No match returns null.
                    if (childNode != null)
                    {
                        throw new Exception("Node <" + node.Name + "> contains multiple <" + childNodeName + "> nodes");
                    }
                    childNode = childNodeLoop;
                }
            }
            return childNode;
        }

        /// <summary>
        /// This returns true iff the node contains a child node with the specified name.
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns></returns>
        static public bool ChildNodeExists(XmlNode node, string childNodeName)
        {
            bool exists = false;
            // Stops at the first match and, unlike GetSingleChildNode, does not check for
            // duplicates.
            for (int childI = 0; childI < node.ChildNodes.Count && !exists; ++childI)
            {
                if (node.ChildNodes[childI].Name == childNodeName) exists = true;
            }
            return exists;
        }

        /// <summary>
        /// This returns the single child node of the given node or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the child node</returns>
        static public XmlNode GetMandatorySingleChildNode(XmlNode node, string childNodeName)
        {
            // Throws here for zero matches, and inside GetSingleChildNode for two or more.
            XmlNode childNode = GetSingleChildNode(node, childNodeName);
            if (childNode == null)
            {
                throw new Exception("Node <" + childNodeName + "> does not exist in node <" + node.Name + ">");
            }
            return childNode;
        }

        /// <summary>
        /// This returns a list of child nodes of the given node or an empty list
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the list of child nodes</returns>
        static public List<XmlNode> GetMultipleChildNodes(XmlNode node, string childNodeName)
        {
            List<XmlNode> childNodes = new List<XmlNode>();
            // Keeps document order and returns an empty list, never null, when nothing matches.
            foreach (XmlNode childNodeLoop in node.ChildNodes)
            {
                if (childNodeLoop.Name == childNodeName)
                {
                    childNodes.Add(childNodeLoop);
                }
            }
            return childNodes;
        }

        /// <summary>
        /// This returns a string for the child node, or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the string value of the child</returns>
        static public string GetStringFromSingleChildNode(XmlNode node, string childNodeName)
        {
            // The child must exist exactly once and start with a text or whitespace node.
            return GetStringFromNode(GetMandatorySingleChildNode(node, childNodeName));
        }

        /// <summary>
        /// This returns a long integer value for the child node, or throws
        /// acceptable syntax:
        /// int.value (value is read in decimal)
        /// or
        /// hex_digit[hex_digit]*(h|H|0x)? (value is read in hex)
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public long GetLongFromSingleChildNode(XmlNode node, string childNodeName)
        {
            long value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            // IsHexString strips the marker from valueString. "1Fh" and "0x1F" both parse as hex
            // to 31, while "31" is decimal 31 and "10h" is 16, not 10.
            if (IsHexString(ref valueString))
            {
                // HexNumber parsing allows no sign or prefix and fills all 64 bits, so
                // "FFFFFFFFFFFFFFFFh" reads as -1.
                if (!long.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    // The message names the parent node, not the child that failed to parse.
                    throw new Exception("Node <" + node.Name + "> is not a 64 bit integer node");
                }
            }
            else if (!long.TryParse(valueString, out value))
            {
                // The decimal path uses the current culture and allows a leading sign.
                throw new Exception("Node <" + node.Name + "> is not a 64 bit integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns an unsigned long integer value for the child node, or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public ulong GetULongFromSingleChildNode(XmlNode node, string childNodeName)
        {
            ulong value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            if (IsHexString(ref valueString))
            {
                // A hex value above FFFFFFFFFFFFFFFF overflows and throws.
                if (!ulong.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    throw new Exception("Node <" + node.Name + "> is not an unsigned 64 bit integer node");
                }
            }
            else if (!ulong.TryParse(valueString, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an unsigned 64 bit integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns an integer value for the child node, or throws
        /// acceptable syntax:
        /// int.value (value is read in decimal)
        /// or
        /// hex_digit[hex_digit]*(h|H|0x)? (value is read in hex)
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public int GetIntFromSingleChildNode(XmlNode node, string childNodeName)
        {
            int value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            if (IsHexString(ref valueString))
            {
                // A hex value with the top bit set becomes negative: "FFFFFFFFh" gives -1 and
                // "80000000h" gives int.MinValue.
                if (!int.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    throw new Exception("Node <" + node.Name + "> is not an integer node");
                }
            }
            else if (!int.TryParse(valueString, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns an unsigned integer value for the child node, or throws
        /// acceptable syntax:
        /// int.value (value is read in decimal)
        /// or
        /// hex_digit[hex_digit]*(h|H|0x)? (value is read in hex)
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public uint GetUIntFromSingleChildNode(XmlNode node, string childNodeName)
        {
            uint value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            if (IsHexString(ref valueString))
            {
                // Hex covers the full range, so "FFFFFFFFh" gives 4294967295. A leading '-' fails
                // in both paths.
                if (!uint.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    throw new Exception("Node <" + node.Name + "> is not an unsigned integer node");
                }
            }
            else if (!uint.TryParse(valueString, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an unsigned integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns a short value for the child node, or throws
        /// acceptable syntax:
        /// int.value (value is read in decimal)
        /// or
        /// hex_digit[hex_digit]*(h|H|0x)? (value is read in hex)
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public short GetShortFromSingleChildNode(XmlNode node, string childNodeName)
        {
            short value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            if (IsHexString(ref valueString))
            {
                // As with int, hex fills all 16 bits: "8000h" gives -32768 and "FFFFh" gives -1,
                // while decimal "40000" fails.
                if (!short.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    throw new Exception("Node <" + node.Name + "> is not an 16 bit integer node");
                }
            }
            else if (!short.TryParse(valueString, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an 16 bit integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns an unsigned short value for the child node, or throws
        /// acceptable syntax:
        /// int.value (value is read in decimal)
        /// or
        /// hex_digit[hex_digit]*(h|H|0x)? (value is read in hex)
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public ushort GetUShortFromSingleChildNode(XmlNode node, string childNodeName)
        {
            ushort value = 0;
            string valueString = GetStringFromSingleChildNode(node, childNodeName);
            if (IsHexString(ref valueString))
            {
                // "FFFFh" gives 65535, while "10000h" overflows and throws.
                if (!ushort.TryParse(valueString, System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    throw new Exception("Node <" + node.Name + "> is not an unsigned 16 bit integer node");
                }
            }
            else if (!ushort.TryParse(valueString, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an unsigned 16 bit integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns a bool value for the child node, or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public bool GetBoolFromSingleChildNode(XmlNode node, string childNodeName)
        {
            bool value = false;
            // bool.TryParse accepts only "True" or "False", in any case and with surrounding
            // whitespace; "1" and "0" throw.
            if (!bool.TryParse(GetStringFromSingleChildNode(node, childNodeName), out value))
            {
                throw new Exception("Node <" + node.Name + "> is not a boolean node");
            }
            return value;
        }

        /// <summary>
        /// This returns an enum value for the child node, or throws
        /// </summary>
        /// <param name="type">the enum type</param>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public Object GetEnumFromSingleChildNode(Type type, XmlNode node, string childNodeName)
        {
            Object value = false;
            bool parseError = false;
            try
            {
                // The same Enum.Parse rules as GetEnumAttribute apply, and only ArgumentException
                // is rewritten.
                value = System.Enum.Parse(type, GetStringFromSingleChildNode(node, childNodeName));
            }
            catch (ArgumentException)
            {
                parseError = true;
            }

            if (parseError)
            {
                throw new Exception("Node <" + node.Name + "> is not an enum node");
            }
            return value;
        }

        /// <summary>
        /// This returns a double value for the child node, or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public double GetDoubleFromSingleChildNode(XmlNode node, string childNodeName)
        {
            double value = 0;
            if (!double.TryParse(GetStringFromSingleChildNode(node, childNodeName), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not a double node");
            }
            return value;
        }

        /// <summary>
        /// This returns a float value for the child node, or throws
        /// </summary>
        /// <param name="node">the node of interest</param>
        /// <param name="childNodeName">the child node name of interest</param>
        /// <returns>the value of the child</returns>
        static public float GetFloatFromSingleChildNode(XmlNode node, string childNodeName)
        {
            float value = 0;
            if (!float.TryParse(GetStringFromSingleChildNode(node, childNodeName), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not a float node");
            }
            return value;
        }

        /// <summary>
        /// This returns a string from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public string GetStringFromNode(XmlNode node)
        {
            string value = "";
            // Only the first child is read. A CDATA section, element or comment there throws, and
            // an empty element such as <a/> throws rather than returning an empty string.
            XmlNode textNode = node.FirstChild;
            if (textNode != null)
            {
                if (textNode.NodeType == XmlNodeType.Text || textNode.NodeType == XmlNodeType.Whitespace)
                {
                    // A whitespace-only first child is returned as is, so <a> </a> yields " ",
                    // which the numeric readers then reject.
                    value = textNode.Value;
                }
                else
                {
                    throw new Exception("Node <" + node.Name + "> is not a text node");
                }
            }
            else
            {
                throw new Exception("Node <" + node.Name + "> is not a text node");
            }
            return value;
        }

        /// <summary>
        /// This returns an integer from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public int GetIntFromNode(XmlNode node)
        {
            int value = 0;
            // Decimal only: unlike the child-node readers, "0x1F" and "1Fh" are not read as hex
            // here.
            if (!int.TryParse(GetStringFromNode(node), out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns a double from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public double GetDoubleFromNode(XmlNode node)
        {
            double value = 0;
            if (!double.TryParse(GetStringFromNode(node), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an double node");
            }
            return value;
        }

        /// <summary>
        /// This returns a float from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public float GetFloatFromNode(XmlNode node)
        {
            float value = 0;
            if (!float.TryParse(GetStringFromNode(node), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an float node");
            }
            return value;
        }

        /// <summary>
        /// This returns an unsigned integer from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public uint GetUIntFromNode(XmlNode node)
        {
            uint value = 0;
            if (!uint.TryParse(GetStringFromNode(node), out value))
            {
                throw new Exception("Node <" + node.Name + "> is not an unsigned integer node");
            }
            return value;
        }

        /// <summary>
        /// This returns a boolean from the given node, or throws
        /// </summary>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public bool GetBoolFromNode(XmlNode node)
        {
            bool value = false;
            if (!bool.TryParse(GetStringFromNode(node), out value))
            {
                throw new Exception("Node <" + node.Name + "> is not a boolean node");
            }
            return value;
        }

        /// <summary>
        /// This returns an enum from the given node, or throws
        /// </summary>
        /// <param name="type">the enum to containing the value of interest</param>
        /// <param name="node">the node containing the value of interest</param>
        /// <returns>the node value</returns>
        static public Object GetEnumFromNode(Type type, XmlNode node)
        {
            Object value = false;
            bool parseError = false;
            try
            {
                value = System.Enum.Parse(type, GetStringFromNode(node));
            }
            catch (ArgumentException)
            {
                parseError = true;
            }

            if (parseError)
            {
                throw new Exception("Node <" + node.Name + "> is not an enum node");
            }
            return value;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// This returns true if the supplied number is hex, and strips off the 'h|H|0x'
        /// from the string. Syntax is:
        /// (f|F|e|E|d|D|c|C|b|B|a|A|9|8|7|6|5|4|3|2|1|0)[hex_digit]*(h|H|0x)?
        /// </summary>
        /// <param name="valueString">the string to parse</param>
        /// <returns>true if hex valid integer</returns>
        static private bool IsHexString(ref string valueString)
        {
            bool result = false;
            // The suffix is checked first and only one marker is stripped, so "0x1Fh" leaves
            // "0x1F", which the hex parse then rejects.
            if (valueString.EndsWith("h") || valueString.EndsWith("H"))
            {
                result = true;
                // A lone "h" becomes an empty string and then fails to parse.
                valueString = valueString.Remove(valueString.Length - 1);
            }
            else if (valueString.StartsWith("0x"))
            {
                result = true;
                valueString = valueString.Remove(0, 2);
            }

            return result;
        }

        #endregion
    }
}
