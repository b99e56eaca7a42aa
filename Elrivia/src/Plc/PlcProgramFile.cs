namespace Elrivia.Plc
{
using Elrivia.Utilities ;
using Elrivia.Xml ;
using System ;
using System.Collections.Generic ;
using System.Xml ;

/// <summary>
/// Reads and writes a PLC program: the sheets of a block diagram system, kept as XML checked
/// against the schema PlcProgram.xsd beside the program
/// </summary>
public static class PlcProgramFile
{
    #region Public properties

    /// <summary>
    /// Gets the schema file that program files are written with and checked against
    /// </summary>
    public static string SchemaFileName
    {
        get { return System.IO.Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "PlcProgram.xsd") ; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Writes a block diagram system to a program file
    /// </summary>
    /// <param name="system">The block diagram system</param>
    /// <param name="fileName">The program file</param>
    public static void Save (BlockDiagramSystem system, string fileName)
    {
        try
        {
            XmlDocument document = new XmlDocument () ;
            XmlElement programElement = AddElement (document, "PlcProgram") ;
            programElement.SetAttribute ("name", system.Name) ;
            programElement.SetAttribute ("author", system.Author) ;
            programElement.SetAttribute ("revision", system.Revision) ;
            programElement.SetAttribute ("id", system.Id) ;
            programElement.SetAttribute ("dateLastModified", system.DateLastModified) ;
            programElement.SetAttribute ("driveType", system.DriveType) ;
            programElement.SetAttribute ("firmwareVersion", XmlConvert.ToString (system.FirmwareVersion)) ;
            programElement.SetAttribute ("badge", system.BadgeName) ;

            foreach (CompositeBlock sheet in system.Blocks)
                SaveDiagram (AddElement (programElement, "Sheet"), sheet) ;

            File.SaveDocumentWithSchema (SchemaFileName, fileName, document) ;
        }
        catch (Exception exception)
        {
            throw new PlcFileSaveException (exception.Message) ;
        }
    }

    /// <summary>
    /// Reads a block diagram system from a program file
    /// </summary>
    /// <param name="fileName">The program file</param>
    /// <param name="simpleBlockFinder">Finds the library block of each placed block by its ID</param>
    /// <returns>The block diagram system</returns>
    public static BlockDiagramSystem Load (string fileName, FindSimpleBlockDelegate simpleBlockFinder)
    {
        try
        {
            XmlNode programNode = NodeReader.GetMandatorySingleChildNode (File.LoadDocumentWithSchema (SchemaFileName, fileName), "PlcProgram") ;
            List<XmlNode> sheetNodes = NodeReader.GetMultipleChildNodes (programNode, "Sheet") ;

            BlockDiagramSystem system = new BlockDiagramSystem (NodeReader.GetStringAttribute (programNode, "name"),
                                                                LoadDiagram (sheetNodes[0], simpleBlockFinder),
                                                                NodeReader.GetStringAttribute (programNode, "driveType"),
                                                                XmlConvert.ToDecimal (NodeReader.GetStringAttribute (programNode, "firmwareVersion"))) ;
            for (int index = 1 ; index < sheetNodes.Count ; ++index)
                system.AddBlock (LoadDiagram (sheetNodes[index], simpleBlockFinder)) ;

            system.Author = NodeReader.GetStringAttribute (programNode, "author") ;
            system.Revision = NodeReader.GetStringAttribute (programNode, "revision") ;
            system.Id = NodeReader.GetStringAttribute (programNode, "id") ;
            system.DateLastModified = NodeReader.GetStringAttribute (programNode, "dateLastModified") ;

            // Gives every diagram the maximum that new and shuffled blocks are numbered against
            system.UpdateSequenceNumbers () ;
            return system ;
        }
        catch (Exception exception)
        {
            throw new PlcFileLoadException (exception.Message) ;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Writes a diagram: its internal connectors, blocks (composites with their own diagram), nets and comment boxes
    /// </summary>
    /// <param name="element">The element to write into</param>
    /// <param name="diagram">The diagram</param>
    private static void SaveDiagram (XmlElement element, CompositeBlock diagram)
    {
        element.SetAttribute ("name", diagram.Name) ;
        element.SetAttribute ("paperSize", diagram.PaperSize.ToString ()) ;

        foreach (InternalConnector connector in diagram.InternalConnectors)
        {
            XmlElement connectorElement = AddElement (element, "Connector") ;
            connectorElement.SetAttribute ("name", connector.Name) ;
            connectorElement.SetAttribute ("direction", connector.ExternalConnector.Direction.ToString ()) ;
            connectorElement.SetAttribute ("type", connector.ExternalConnector.Type.ToString ()) ;
            SetPositionAttributes (connectorElement, connector.Position) ;
        }

        foreach (BlockInstantiation block in diagram.SubBlocks)
        {
            XmlElement blockElement = AddElement (element, "Block") ;
            blockElement.SetAttribute ("id", XmlConvert.ToString (block.Block.ID)) ;
            SetPositionAttributes (blockElement, block.Position) ;
            blockElement.SetAttribute ("flipped", XmlConvert.ToString (block.IsFlipped)) ;
            blockElement.SetAttribute ("sequence", XmlConvert.ToString (block.HasSequenceNumber ? block.SequenceNumber : 0)) ;

            foreach (Connector connector in block.Block.Connectors)
            {
                XmlElement pointsElement = AddElement (blockElement, "Points") ;
                pointsElement.SetAttribute ("connector", connector.Name) ;
                pointsElement.SetAttribute ("count", XmlConvert.ToString (block.GetConnectionPointCount (connector))) ;
            }

            foreach (PropertyInstantiation property in block.Properties)
                AddElement (blockElement, "Property").SetAttribute ("value", GetPropertyValue (property)) ;

            if (block.Block is CompositeBlock)
                SaveDiagram (AddElement (blockElement, "Composite"), block.Block as CompositeBlock) ;
        }

        foreach (Net net in diagram.Nets)
        {
            XmlElement netElement = AddElement (element, "Net") ;
            netElement.SetAttribute ("routeX", XmlConvert.ToString (net.RouteX)) ;

            foreach (ConnectionPoint point in net.ConnectionPoints)
            {
                // A point on no block is the point of an internal connector, found again by name
                int blockIndex = -1 ;
                for (int index = 0 ; index < diagram.SubBlocks.Count ; ++index)
                {
                    if (diagram.SubBlocks[index].ConnectionPoints.Includes (point))
                        blockIndex = index ;
                }

                XmlElement pointElement = AddElement (netElement, "Point") ;
                pointElement.SetAttribute ("block", XmlConvert.ToString (blockIndex)) ;
                pointElement.SetAttribute ("connector", point.Connector.Name) ;
                pointElement.SetAttribute ("index", XmlConvert.ToString (point.Index)) ;
            }
        }

        foreach (CommentBox commentBox in diagram.CommentBoxes)
        {
            XmlElement commentBoxElement = AddElement (element, "CommentBox") ;
            commentBoxElement.SetAttribute ("text", commentBox.Text) ;
            SetPositionAttributes (commentBoxElement, commentBox.Position) ;
            commentBoxElement.SetAttribute ("width", XmlConvert.ToString (commentBox.Width)) ;
            commentBoxElement.SetAttribute ("height", XmlConvert.ToString (commentBox.Height)) ;
            commentBoxElement.SetAttribute ("border", XmlConvert.ToString (commentBox.IsBorderVisible)) ;
        }
    }

    /// <summary>
    /// Reads a diagram written by SaveDiagram
    /// </summary>
    /// <param name="node">The diagram node</param>
    /// <param name="simpleBlockFinder">Finds the library block of each placed block by its ID</param>
    /// <returns>The diagram as a composite block</returns>
    private static CompositeBlock LoadDiagram (XmlNode node, FindSimpleBlockDelegate simpleBlockFinder)
    {
        CompositeBlock diagram = new CompositeBlock (NodeReader.GetStringAttribute (node, "name")) ;
        diagram.PaperSize = (PaperSizes) NodeReader.GetEnumAttribute (typeof (PaperSizes), node, "paperSize") ;

        foreach (XmlNode connectorNode in NodeReader.GetMultipleChildNodes (node, "Connector"))
        {
            // Adding the connector makes the composite add its internal connector last
            diagram.Connectors.Add (new Connector (NodeReader.GetStringAttribute (connectorNode, "name"),
                                                   (SignalDirection) NodeReader.GetEnumAttribute (typeof (SignalDirection), connectorNode, "direction"),
                                                   (SignalType) NodeReader.GetEnumAttribute (typeof (SignalType), connectorNode, "type"))) ;
            diagram.InternalConnectors[diagram.InternalConnectors.Count - 1].Position = GetPosition (connectorNode) ;
        }

        foreach (XmlNode blockNode in NodeReader.GetMultipleChildNodes (node, "Block"))
        {
            XmlNode compositeNode = NodeReader.GetSingleChildNode (blockNode, "Composite") ;
            Block block = compositeNode != null ? LoadDiagram (compositeNode, simpleBlockFinder) : simpleBlockFinder (NodeReader.GetIntAttribute (blockNode, "id")) ;
            if (null == block)
                throw new PlcFileLoadException ("Unknown block " + NodeReader.GetStringAttribute (blockNode, "id")) ;

            List<XmlNode> propertyNodes = NodeReader.GetMultipleChildNodes (blockNode, "Property") ;

            // A Modbus block takes its poll index from the library block when it is placed
            for (int index = 0 ; index < block.Properties.Count ; ++index)
            {
                if (block.Properties[index] is ReadModbusProperty)
                    (block.Properties[index] as ReadModbusProperty).CurrentPollIndex = XmlConvert.ToInt32 (GetValue (propertyNodes[index])) ;
                else if (block.Properties[index] is WriteModbusProperty)
                    (block.Properties[index] as WriteModbusProperty).CurrentPollIndex = XmlConvert.ToInt32 (GetValue (propertyNodes[index])) ;
            }

            BlockInstantiation instance = new BlockInstantiation (block, GetPosition (blockNode)) ;
            instance.IsFlipped = XmlConvert.ToBoolean (NodeReader.GetStringAttribute (blockNode, "flipped")) ;

            foreach (XmlNode pointsNode in NodeReader.GetMultipleChildNodes (blockNode, "Points"))
                instance.SetConnectionPointCount (FindConnector (block, NodeReader.GetStringAttribute (pointsNode, "connector")), NodeReader.GetIntAttribute (pointsNode, "count")) ;

            for (int index = 0 ; index < instance.Properties.Count ; ++index)
                SetPropertyValue (instance.Properties[index], GetValue (propertyNodes[index])) ;

            if (instance.HasSequenceNumber)
                instance.SequenceNumber = NodeReader.GetIntAttribute (blockNode, "sequence") ;

            diagram.SubBlocks.Add (instance) ;
        }

        foreach (XmlNode netNode in NodeReader.GetMultipleChildNodes (node, "Net"))
        {
            Net net = new Net () ;
            foreach (XmlNode pointNode in NodeReader.GetMultipleChildNodes (netNode, "Point"))
            {
                int blockIndex = NodeReader.GetIntAttribute (pointNode, "block") ;
                string connectorName = NodeReader.GetStringAttribute (pointNode, "connector") ;

                if (blockIndex < 0)
                    net.ConnectionPoints.Add (FindInternalConnector (diagram, connectorName).ConnectionPoint) ;
                else
                {
                    BlockInstantiation block = diagram.SubBlocks[blockIndex] ;
                    net.ConnectionPoints.Add (block.GetConnectionPoint (FindConnector (block.Block, connectorName), NodeReader.GetIntAttribute (pointNode, "index"))) ;
                }
            }

            net.RouteX = NodeReader.GetIntAttribute (netNode, "routeX") ;
            diagram.Nets.Add (net) ;
        }

        foreach (XmlNode commentBoxNode in NodeReader.GetMultipleChildNodes (node, "CommentBox"))
        {
            CommentBox commentBox = new CommentBox (NodeReader.GetStringAttribute (commentBoxNode, "text")) ;
            commentBox.Position = GetPosition (commentBoxNode) ;
            commentBox.Width = NodeReader.GetIntAttribute (commentBoxNode, "width") ;
            commentBox.Height = NodeReader.GetIntAttribute (commentBoxNode, "height") ;
            commentBox.IsBorderVisible = XmlConvert.ToBoolean (NodeReader.GetStringAttribute (commentBoxNode, "border")) ;
            diagram.CommentBoxes.Add (commentBox) ;
        }

        return diagram ;
    }

    /// <summary>
    /// Gets the value of a property instantiation as text
    /// </summary>
    /// <param name="property">The property instantiation</param>
    /// <returns>The value</returns>
    private static string GetPropertyValue (PropertyInstantiation property)
    {
        if (property is RealPropertyInstantiation)
            return XmlConvert.ToString ((property as RealPropertyInstantiation).Value) ;
        else if (property is StringPropertyInstantiation)
            return (property as StringPropertyInstantiation).Value ;
        else if (property is SelectionPropertyInstantiation)
            return XmlConvert.ToString ((property as SelectionPropertyInstantiation).Value) ;
        else if (property is TablePropertyInstantiation)
            return (property as TablePropertyInstantiation).TableAsString ;
        else if (property is InterpolationPropertyInstantiation)
            return (property as InterpolationPropertyInstantiation).TableAsString ;
        else if (property is ReadModbusPropertyInstantiation)
            return XmlConvert.ToString ((property as ReadModbusPropertyInstantiation).CurrentPollCount) ;
        else if (property is WriteModbusPropertyInstantiation)
            return XmlConvert.ToString ((property as WriteModbusPropertyInstantiation).CurrentPollCount) ;
        else
            throw new ApplicationException ("Unknown property type") ;
    }

    /// <summary>
    /// Sets the value of a property instantiation from text; Modbus poll indexes are fixed when the block is placed
    /// </summary>
    /// <param name="property">The property instantiation</param>
    /// <param name="value">The value</param>
    private static void SetPropertyValue (PropertyInstantiation property, string value)
    {
        if (property is RealPropertyInstantiation)
            (property as RealPropertyInstantiation).Value = XmlConvert.ToDouble (value) ;
        else if (property is StringPropertyInstantiation)
            (property as StringPropertyInstantiation).Value = value ;
        else if (property is SelectionPropertyInstantiation)
            (property as SelectionPropertyInstantiation).Value = XmlConvert.ToInt32 (value) ;
        else if (property is TablePropertyInstantiation)
            (property as TablePropertyInstantiation).TableAsString = value ;
        else if (property is InterpolationPropertyInstantiation)
            (property as InterpolationPropertyInstantiation).TableAsString = value ;
    }

    /// <summary>
    /// Finds a connector of a block by name
    /// </summary>
    /// <param name="block">The block</param>
    /// <param name="name">The connector name</param>
    /// <returns>The connector</returns>
    private static Connector FindConnector (Block block, string name)
    {
        foreach (Connector connector in block.Connectors)
        {
            if (connector.Name == name)
                return connector ;
        }

        throw new UnknownConnectorException () ;
    }

    /// <summary>
    /// Finds an internal connector of a diagram by name
    /// </summary>
    /// <param name="diagram">The diagram</param>
    /// <param name="name">The connector name</param>
    /// <returns>The internal connector</returns>
    private static InternalConnector FindInternalConnector (CompositeBlock diagram, string name)
    {
        foreach (InternalConnector connector in diagram.InternalConnectors)
        {
            if (connector.Name == name)
                return connector ;
        }

        throw new UnknownConnectorException () ;
    }

    /// <summary>
    /// Adds a new element to a node
    /// </summary>
    /// <param name="parent">The node</param>
    /// <param name="name">The element name</param>
    /// <returns>The element</returns>
    private static XmlElement AddElement (XmlNode parent, string name)
    {
        XmlDocument document = parent as XmlDocument ?? parent.OwnerDocument ;
        return (XmlElement) parent.AppendChild (document.CreateElement (name)) ;
    }

    /// <summary>
    /// Writes a position as the x and y attributes of an element
    /// </summary>
    /// <param name="element">The element</param>
    /// <param name="position">The position</param>
    private static void SetPositionAttributes (XmlElement element, Position position)
    {
        element.SetAttribute ("x", XmlConvert.ToString (position.X)) ;
        element.SetAttribute ("y", XmlConvert.ToString (position.Y)) ;
    }

    /// <summary>
    /// Reads a position from the x and y attributes of a node
    /// </summary>
    /// <param name="node">The node</param>
    /// <returns>The position</returns>
    private static Position GetPosition (XmlNode node)
    {
        return new Position (NodeReader.GetIntAttribute (node, "x"), NodeReader.GetIntAttribute (node, "y")) ;
    }

    /// <summary>
    /// Reads the value attribute of a property node
    /// </summary>
    /// <param name="node">The property node</param>
    /// <returns>The value</returns>
    private static string GetValue (XmlNode node)
    {
        return NodeReader.GetStringAttribute (node, "value") ;
    }

    #endregion
}

}
