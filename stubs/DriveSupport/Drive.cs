// Stand-in for the outside drive library DriveSupport: a drive built from its drive definition file.
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DriveSupport
{
    /// <summary>
    /// A drive of one drive type, described by that type's drive definition file.
    /// </summary>
    public class Drive
    {
        internal Drive(DriveSupport driveSupport, XmlElement ddf)
        {
            DriveSupport = driveSupport;
            DriveType = ddf.GetAttribute("DriveType");
            Definition = new DriveDefinition { driveTypeCode = ddf.GetAttribute("DriveTypeCode") };
            DriveCode = ReadInt(ddf, "DriveCode");
            DriveCommsProtocol = ddf.GetAttribute("CommsProtocol");
            FirmwareVersion = ddf.GetAttribute("FirmwareVersion");
            PlcFirmwareVersion = ddf.HasAttribute("PlcFirmwareVersion") ? ddf.GetAttribute("PlcFirmwareVersion") : null;

            var scope = (XmlElement) ddf.SelectSingleNode("Scope");
            ScopeProperty = new DriveScopeProperty
            {
                NumbersScopeChannel = ReadInt(scope, "Channels"),
                NumbersTriggerDatas = ReadInt(scope, "TriggerDatas"),
                NumbersGridIntervals = ReadInt(scope, "GridIntervals"),
                MaxDisplayWidth = ReadInt(scope, "MaxDisplayWidth")
            };

            foreach (XmlElement item in ddf.SelectNodes("Scope/Item"))
            {
                ScopeItemList.Add(new LoggableItem(item.GetAttribute("Name"), item.GetAttribute("Units")));
            }

            foreach (XmlElement parameter in ddf.SelectNodes("Parameters/Parameter"))
            {
                Parameters.Add(new DriveParameter(ReadInt(parameter, "Number"), parameter.GetAttribute("Name"),
                    parameter.GetAttribute("Units"), ReadDouble(parameter, "Minimum"), ReadDouble(parameter, "Maximum"),
                    ReadDouble(parameter, "Default")));
            }
        }

        /// <summary>
        /// The library the drive is reached through.
        /// </summary>
        public DriveSupport DriveSupport { get; }

        /// <summary>
        /// The drive type name.
        /// </summary>
        public string DriveType { get; }

        /// <summary>
        /// The identity of the drive type.
        /// </summary>
        public DriveDefinition Definition { get; }

        /// <summary>
        /// The drive code.
        /// </summary>
        public int DriveCode { get; }

        /// <summary>
        /// The protocol the drive talks.
        /// </summary>
        public string DriveCommsProtocol { get; }

        /// <summary>
        /// The drive firmware version.
        /// </summary>
        public string FirmwareVersion { get; }

        /// <summary>
        /// The PLC firmware version; null when the drive type has no PLC.
        /// </summary>
        public string PlcFirmwareVersion { get; }

        /// <summary>
        /// What the drive scope can record and show.
        /// </summary>
        public DriveScopeProperty ScopeProperty { get; }

        /// <summary>
        /// The items the drive scope can record.
        /// </summary>
        public LoggableItemList ScopeItemList { get; } = new LoggableItemList();

        /// <summary>
        /// The trips the drive scope can trigger on.
        /// </summary>
        public LoggingTripCodeList ScopeTripCodeList { get; } = new LoggingTripCodeList();

        /// <summary>
        /// The drive parameters.
        /// </summary>
        public List<DriveParameter> Parameters { get; } = new List<DriveParameter>();

        private static int ReadInt(XmlElement element, string name)
        {
            return int.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        private static double ReadDouble(XmlElement element, string name)
        {
            return double.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }
}
