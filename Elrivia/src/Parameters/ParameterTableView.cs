using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using DriveSupport;
using Elrivia.OptiToolsStudio;
using Elrivia.Utilities;
using Elrivia.Xml;

namespace Elrivia.Parameters
{
    /// <summary>
    /// The parameter table of one drive, with its parameter and project files.
    /// </summary>
    /// <remarks>
    /// Parameter file: &lt;ParameterFile DriveType="..."&gt; with one &lt;Parameter Number="..."
    /// Value="..."/&gt; per parameter (values in invariant culture). Project file: &lt;Project&gt;
    /// holding one such ParameterFile element per drive.
    /// </remarks>
    public class ParameterTableView
    {
        private const string ParameterFileNodeName = "ParameterFile";
        private const string ProjectNodeName = "Project";
        private const string ParameterNodeName = "Parameter";

        public ParameterTableView(DriveView driveView)
        {
            DriveView = driveView;
        }

        /// <summary>
        /// Reports the loading and saving of parameter and project files.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// The drive whose parameters the table holds.
        /// </summary>
        public DriveView DriveView { get; }

        /// <summary>
        /// The drive's parameters.
        /// </summary>
        public IList<DriveParameter> Parameters => DriveView.Drive.Parameters;

        /// <summary>
        /// True when a value was changed since the table was last loaded or saved.
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// Loads the values of a parameter file; a file that cannot be read, is for another drive
        /// type or holds a value out of range raises ParameterFileAccessException and changes nothing.
        /// </summary>
        public void Load(string fileName)
        {
            Run("Loading " + fileName, () =>
                Apply(Read(NodeReader.GetMandatorySingleChildNode(File.LoadDocument(fileName), ParameterFileNodeName))));
        }

        /// <summary>
        /// Loads a project file into the tables of its drive types; fails like Load, and when the
        /// project holds a drive type none of the tables has.
        /// </summary>
        public static void LoadProject(string fileName, IList<ParameterTableView> tables)
        {
            Run("Loading " + fileName, () =>
            {
                XmlNode projectNode = NodeReader.GetMandatorySingleChildNode(File.LoadDocument(fileName), ProjectNodeName);
                var readTables = new List<Tuple<ParameterTableView, Dictionary<DriveParameter, double>>>();
                foreach (XmlNode setNode in NodeReader.GetMultipleChildNodes(projectNode, ParameterFileNodeName))
                {
                    string driveType = NodeReader.GetStringAttribute(setNode, "DriveType");
                    ParameterTableView table = tables.FirstOrDefault(t => t.DriveView.Description.DriveType == driveType);
                    if (table == null)
                    {
                        throw new ParameterFileAccessException("The project holds drive type " + driveType + ", which is not in the drive system.");
                    }

                    readTables.Add(Tuple.Create(table, table.Read(setNode)));
                }

                foreach (var readTable in readTables)
                {
                    readTable.Item1.Apply(readTable.Item2);
                }
            });
        }

        /// <summary>
        /// Writes the values to a parameter file; a failure raises ParameterFileAccessException.
        /// </summary>
        public void Save(string fileName)
        {
            Write(fileName, new[] { this }, ParameterFileNodeName);
        }

        /// <summary>
        /// Writes the values of the tables to a project file; fails like Save.
        /// </summary>
        public static void SaveProject(string fileName, IList<ParameterTableView> tables)
        {
            Write(fileName, tables, ProjectNodeName);
        }

        /// <summary>
        /// Raises ArgumentException when the value is outside the parameter's limits.
        /// </summary>
        internal static void CheckRange(DriveParameter parameter, double value)
        {
            if (value < parameter.Minimum || value > parameter.Maximum)
            {
                throw new ArgumentException(
                    "P" + parameter.Number + " " + parameter.Name + " must be between " + parameter.Minimum + " and " + parameter.Maximum + ".");
            }
        }

        private Dictionary<DriveParameter, double> Read(XmlNode setNode)
        {
            string driveType = NodeReader.GetStringAttribute(setNode, "DriveType");
            if (driveType != DriveView.Description.DriveType)
            {
                throw new ParameterFileAccessException("The parameters are for drive type " + driveType + ", not " + DriveView.Description.DriveType + ".");
            }

            List<XmlNode> parameterNodes = NodeReader.GetMultipleChildNodes(setNode, ParameterNodeName);
            ProgressIndicator.Maximum = parameterNodes.Count;
            var values = new Dictionary<DriveParameter, double>();
            foreach (XmlNode parameterNode in parameterNodes)
            {
                int number = NodeReader.GetIntAttribute(parameterNode, "Number");
                DriveParameter parameter = Parameters.FirstOrDefault(p => p.Number == number);
                if (parameter == null)
                {
                    throw new ParameterFileAccessException(DriveView.Description.DriveType + " has no parameter P" + number + ".");
                }

                double value = double.Parse(NodeReader.GetStringAttribute(parameterNode, "Value"), CultureInfo.InvariantCulture);
                CheckRange(parameter, value);
                values[parameter] = value;
                ProgressIndicator.Current = values.Count;
            }

            return values;
        }

        /// <summary>
        /// Writes one ParameterFile element per table, the root element itself for a parameter file.
        /// </summary>
        private static void Write(string fileName, IList<ParameterTableView> tables, string rootName)
        {
            Run("Saving " + fileName, () =>
            {
                var document = new XmlDocument();
                XmlElement root = document.CreateElement(rootName);
                document.AppendChild(root);
                foreach (ParameterTableView table in tables)
                {
                    XmlElement setNode = rootName == ParameterFileNodeName ? root : (XmlElement)root.AppendChild(document.CreateElement(ParameterFileNodeName));
                    setNode.SetAttribute("DriveType", table.DriveView.Description.DriveType);
                    foreach (DriveParameter parameter in table.Parameters)
                    {
                        XmlElement parameterNode = document.CreateElement(ParameterNodeName);
                        parameterNode.SetAttribute("Number", parameter.Number.ToString(CultureInfo.InvariantCulture));
                        parameterNode.SetAttribute("Value", parameter.Value.ToString("R", CultureInfo.InvariantCulture));
                        setNode.AppendChild(parameterNode);
                    }
                }

                File.SaveDocument(fileName, document);
                foreach (ParameterTableView table in tables)
                {
                    table.IsModified = false;
                }
            });
        }

        private void Apply(Dictionary<DriveParameter, double> values)
        {
            foreach (KeyValuePair<DriveParameter, double> entry in values)
            {
                entry.Key.Value = entry.Value;
            }

            IsModified = false;
        }

        /// <summary>
        /// Runs a file job while the progress indicator is shown; any failure surfaces as
        /// ParameterFileAccessException.
        /// </summary>
        private static void Run(string message, Action job)
        {
            ProgressIndicator.IsEnabled = true;
            ProgressIndicator.Message = message;
            try
            {
                job();
            }
            catch (Exception exception) when (!(exception is ParameterFileAccessException))
            {
                throw new ParameterFileAccessException(exception.Message);
            }
            finally
            {
                ProgressIndicator.IsEnabled = false;
            }
        }
    }
}
