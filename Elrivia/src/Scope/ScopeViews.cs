using DriveSupport;
using System.Linq;

namespace Elrivia.Scope
{
    /// <summary>
    /// This class contains all of the top-level classes associated with the scope,
    /// so that they can all be easily recreated dynamically if the number of channels
    /// supported by the drive is changed
    /// </summary>
    public class ScopeViews
    {
        /// <summary>
        /// Create the drive views with the given information from the drive.
        /// </summary>
        /// <param name="drive">the drive containing the scope information</param>
        public ScopeViews(Drive drive)
        {
            int scopeChannels = drive.ScopeProperty.NumbersScopeChannel;
            int triggerDatas = drive.ScopeProperty.NumbersTriggerDatas;
            int gridIntervals = drive.ScopeProperty.NumbersGridIntervals;
            int maxDisplayWidth = drive.ScopeProperty.MaxDisplayWidth;
            // The drive code goes in the upper 16 bits and the parsed type code is added below it.
            // Drive code 3 with a type value of 26 gives 3 * 65536 + 26 = 196634. The two fields
            // stay separate only while the type value is below 65536.
            DriveIDAndCode = (drive.DriveCode << 16) + DriveSupport.DriveSupport.ParseHexValue(drive.Definition.driveTypeCode);
            DriveCommsProtocol = drive.DriveCommsProtocol;
            // Every view is built from the same channel and grid counts so they agree. A changed
            // channel count is handled by building a new ScopeViews.
            ScopeView = new ScopeView(scopeChannels, gridIntervals);
            // TriggerDataCount is set by the initializer after the MiniScopeView constructor has
            // run.
            MiniScopeView = new MiniScopeView(scopeChannels, gridIntervals, maxDisplayWidth) { TriggerDataCount = triggerDatas };
            LoggingController = new LoggingController(drive, maxDisplayWidth, scopeChannels, triggerDatas);
            // The view takes the controller, so the controller must be created first.
            LoggingControllerView = new LoggingControllerView(LoggingController, scopeChannels, drive);
            LoggableItemList = drive.ScopeItemList;
            LoggingTripCodeList = drive.ScopeTripCodeList;
        }

        /// <summary>
        /// This object contains the UI ScopeView associated with the scope
        /// </summary>
        public ScopeView ScopeView { get; }

        /// <summary>
        /// This object contains the UI MiniScopeView associated with the scope
        /// </summary>
        public MiniScopeView MiniScopeView { get; }

        /// <summary>
        /// This object contains the UI LoggingControllerView associated with the scope
        /// </summary>
        public LoggingControllerView LoggingControllerView { get; }

        /// <summary>
        /// This object contains the LoggingController associated with the scope
        /// </summary>
        public LoggingController LoggingController { get; }

        /// <summary>
        /// This object contains the list of items that can be logged by the drive scope
        /// </summary>
        public LoggableItemList LoggableItemList { get; }

        /// <summary>
        /// This object contains the list of trip codes that can be logged by the 
        /// drive scope
        /// </summary>
        public LoggingTripCodeList LoggingTripCodeList { get; }

        /// <summary>
        /// This property returns the integer drive id and type code in the form: driveId|driveIsolationCode.driveTypeCode
        /// </summary>
        public int DriveIDAndCode { get; }

        /// <summary>
        /// This property returns the user's drive comms protocol
        /// </summary>
        public string DriveCommsProtocol { get; }
    }
}
