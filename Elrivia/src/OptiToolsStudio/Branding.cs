using System.Diagnostics.CodeAnalysis;

namespace Elrivia.OptiToolsStudio
{	
    /// <summary>
    /// Class Branding
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    public class Branding
    {
	    /// <summary>
        /// The key version
        /// </summary>
        public static int KeyVersion = 0;
        
        /// <summary>
        /// The signing key public
        /// </summary>
        internal static readonly string signingKeyPublic = "<RSAKeyValue><Modulus>jFb3FKz7c0DegSuS+Ci/Ew93EtT2ck0fo2NYbkovRhVTLROUbf50aSFbKi+ghZBVDyepTsTxOSsQSQT9maPsWwrzMRmWexoJElDjHRDIiUuyuLQECAymMQNEqlkt0lb2vK5vAuoRYkj0H86ER/mA7rIb5HQ6nfejkc+GrdMXc1k=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// The initial license key
        /// </summary>
        internal static readonly string initialLicenseKey = "<INITIAL_LICENSE_KEY>";
        
        /// <summary>
        /// The registration URL
        /// </summary>
        internal static readonly string registrationUrl = "http://www.drives-vendor.example/OptiToolsStudio/OTSReg.aspx?RegKey=";

        /// <summary>
        /// The service registration URL
        /// </summary>
        internal static readonly string serviceRegistrationUrl = "http://www.drives-vendor.example/OptiToolsStudio/OTSReg.aspx?ServiceRegKey=";
        
        /// <summary>
        /// The destroy license URL
        /// </summary>
        internal static readonly string destroyLicenseUrl = "http://www.drives-vendor.example/OptiToolsStudio/OTSReg.aspx?DestKey=";
        
        /// <summary>
        /// The help file URL
        /// </summary>
        internal static readonly string helpFileUrl = @"http://www.drives-vendor.example/optitoolsstudio/application-notes/default.aspx";
        
        /// <summary>
        /// The company URL
        /// </summary>
        internal static readonly string companyUrl = "http://www.drives-vendor.example";
        
        /// <summary>
        /// The license program identifier
        /// </summary>
        public static int licenseProgramID => 0;
        
        /// <summary>
        /// The firmware badge
        /// </summary>
        public static int firmwareBadge => 0;
        
        /// <summary>
        /// The firmware badge e2 maximum
        /// </summary>
        public static int firmwareBadgeE2Max => 1;
        
        /// <summary>
        /// The firmware badge e2 minimum
        /// </summary>
        public static int firmwareBadgeE2Min => 0;
        
        /// <summary>
        /// The firmware badge c2
        /// </summary>
        public static int firmwareBadgeC2 => 0;
        
        /// <summary>
        /// The copy from e3 to e2 limit
        /// </summary>
        public static int copyFromE3ToE2Limit => 0;
        
        /// <summary>
        /// The splash screen width
        /// </summary>
        public static int splashScreenWidth => 640;
        
        /// <summary>
        /// The splash screen height
        /// </summary>
        public static int splashScreenHeight => 380;
        
        /// <summary>
        /// The splash screen close button x
        /// </summary>
        public static int splashScreenCloseButtonX => 597;
        
        /// <summary>
        /// The splash screen close button y
        /// </summary>
        public static int splashScreenCloseButtonY => 13;
        
        /// <summary>
        /// The splash screen selection buttons x
        /// </summary>
        public static int splashScreenSelectionButtonsX => 5;
        
        /// <summary>
        /// The splash screen selection buttons y
        /// </summary>
        public static int splashScreenSelectionButtonsY => 124;
        
        /// <summary>
        /// The splash screen selection button width
        /// </summary>
        public static int splashScreenSelectionButtonWidth => 350;
        
        /// <summary>
        /// The splash screen selection button height
        /// </summary>
        public static int splashScreenSelectionButtonHeight => 38;
        
        /// <summary>
        /// The splash screen background labels x
        /// </summary>
        public static int splashScreenBackgroundLabelsX => 70;
        
        /// <summary>
        /// The splash screen background labels y
        /// </summary>
        public static int splashScreenBackgroundLabelsY => 125;
        
        /// <summary>
        /// The splash screen background label width
        /// </summary>
        public static int splashScreenBackgroundLabelWidth => 320;
        
        /// <summary>
        /// The splash screen background label height
        /// </summary>
        public static int splashScreenBackgroundLabelHeight => 39;
        
        /// <summary>
        /// The splash screen label font size
        /// </summary>
        public static int splashScreenLabelFontSize => 21;
        
        /// <summary>
        /// The about box width
        /// </summary>
        public static int aboutBoxWidth => 300;
        
        /// <summary>
        /// The about box height
        /// </summary>
        public static int aboutBoxHeight => 220;
        
        /// <summary>
        /// Gets the drive monitor digital parameter index.
        /// </summary>
        /// <value>The drive monitor digital parameter index.</value>
        public static int DriveMonitorDigitalParamIndex => 13;
        
        /// <summary>
        /// Gets the new p2 s6 minimum version.
        /// </summary>
        /// <value>The new p2 s6 minimum version.</value>
        public static int newP2S6MinimumVersion => 250;
        
        /// <summary>
        /// Gets the drive user definition parameter index.
        /// </summary>
        /// <value>The drive user definition parameter index.</value>
        public static int DriveUserDefParamIndex => 29;
        
        /// <summary>
        /// Gets the E3 minimum version.
        /// </summary>
        /// <value>The e3 minimum version.</value>
        public static int e3MinimumVersion => 300;
        
        /// <summary>
        /// Gets a value indicating whether [fw convert enable].
        /// </summary>
        /// <value><c>true</c> if [fw convert enable]; otherwise, <c>false</c>.</value>
        public static bool fwConvertEnable => true;
        
        /// <summary>
        /// Gets a value indicating whether [fw convert P2 solar].
        /// </summary>
        /// <value><c>true</c> if [fw convert P2 solar]; otherwise, <c>false</c>.</value>
        public static bool fwConvertP2Solar => true;
        
        /// <summary>
        /// Gets a value indicating whether [fw convert P2 eco].
        /// </summary>
        /// <value><c>true</c> if [fw convert P2 eco]; otherwise, <c>false</c>.</value>
        public static bool fwConvertP2Eco => true;
        
        /// <summary>
        /// The p drive supported
        /// </summary>
        public static bool PDriveSupported => false;

        /// <summary>
        /// The switch default messages_ p2
        /// </summary>
        public static bool SwitchDefaultMessages_P2 => false;

        /// <summary>
        /// The ble supported
        /// </summary>
        public static bool BLESupported => true;
        
        /// <summary>
        /// The b le drive supported
        /// </summary>
        public static bool BLEDriveSupported => true;

        /// <summary>
        /// The b le optistick supported
        /// </summary>
        public static bool BLEOptistickSupported => true;

        /// <summary>
        /// The NFC supported
        /// </summary>
        public static bool NFCSupported => true;

        /// <summary>
        /// The ethernet supported
        /// </summary>
        public static bool EthernetSupported => true;

        /// <summary>
        /// The bt standard supported
        /// </summary>
        public static bool BTStandardSupported => true; 
        
        /// <summary>
        /// Gets a value indicating whether [firmware version check].
        /// </summary>
        /// <value><c>true</c> if [firmware version check]; otherwise, <c>false</c>.</value>
        public static bool FirmwareVersionCheck => true;

        /// <summary>
        /// Gets a value indicating whether [allow hp setting].
        /// </summary>
        /// <value><c>true</c> if [allow hp setting]; otherwise, <c>false</c>.</value>
        public static bool allowHpSetting => true;
        
        /// <summary>
        /// Gets a value indicating whether [display selector icon].
        /// </summary>
        /// <value><c>true</c> if [display selector icon]; otherwise, <c>false</c>.</value>
        public static bool displaySelectorIcon => true;
        
        /// <summary>
        /// Gets a value indicating whether [show monitor virtual drive].
        /// </summary>
        /// <value><c>true</c> if [show monitor virtual drive]; otherwise, <c>false</c>.</value>
        public static bool showMonitorVirtualDrive => true;
        
        /// <summary>
        /// Gets a value indicating whether [drive control mode handled].
        /// </summary>
        /// <value><c>true</c> if [drive control mode handled]; otherwise, <c>false</c>.</value>
        public static bool driveCtrlModeHandled => false;
        
        /// <summary>
        /// Gets a value indicating whether [show language menu].
        /// </summary>
        /// <value><c>true</c> if [show language menu]; otherwise, <c>false</c>.</value>
        public static bool showLanguageMenu => true;

        /// <summary>
        /// Gets a value indicating whether [enable parameter project menu].
        /// </summary>
        /// <value><c>true</c> if [enable parameter project menu]; otherwise, <c>false</c>.</value>
        public static bool enableParameterProjectMenu => true;

        /// <summary>
        /// Gets a value indicating whether [enable export difference parameter menu].
        /// </summary>
        /// <value><c>true</c> if [enable export difference parameter menu]; otherwise, <c>false</c>.</value>
        public static bool enableExportDiffParamMenu => true;

        /// <summary>
        /// Gets a value indicating whether [enable popup control button].
        /// </summary>
        /// <value><c>true</c> if [enable popup control button]; otherwise, <c>false</c>.</value>
        public static bool enablePopupCtrlButton => true;

        /// <summary>
        /// Gets a value indicating whether [show special unlicense warning].
        /// </summary>
        /// <value><c>true</c> if [show special unlicense warning]; otherwise, <c>false</c>.</value>
        public static bool showSpecialUnlicenseWarning => false;
        
        /// <summary>
        /// Gets a value indicating whether [allow read PLC from drive unlicense].
        /// </summary>
        /// <value><c>true</c> if [allow read PLC from drive unlicense]; otherwise, <c>false</c>.</value>
        public static bool allowReadPLCFromDriveUnlicense => false;
        
        /// <summary>
        /// Gets a value indicating whether [no PLC data file to drive unlicense and security].
        /// </summary>
        /// <value><c>true</c> if [no PLC data file to drive unlicense and security]; otherwise, <c>false</c>.</value>
        public static bool noPLCDataFileToDriveUnlicenseAndSecurity => false;
        
        /// <summary>
        /// Gets a value indicating whether [allow download PLC data in parameter tool].
        /// </summary>
        /// <value><c>true</c> if [allow download PLC data in parameter tool]; otherwise, <c>false</c>.</value>
        public static bool allowDownloadPLCDataInParameterTool => false;
        
        /// <summary>
        /// Gets a value indicating whether [show PLC firmware version mis match warning].
        /// </summary>
        /// <value><c>true</c> if [show PLC firmware version mis match warning]; otherwise, <c>false</c>.</value>
        public static bool showPLCFirmwareVersionMisMatchWarning => true;
        
        /// <summary>
        /// Gets a value indicating whether [support save as user parameter warning].
        /// </summary>
        /// <value><c>true</c> if [support save as user parameter warning]; otherwise, <c>false</c>.</value>
        public static bool supportSaveAsUserParameterWarning => true;
        
        /// <summary>
        /// Gets a value indicating whether [show evaluation request box].
        /// </summary>
        /// <value><c>true</c> if [show evaluation request box]; otherwise, <c>false</c>.</value>
        public static bool showEvaluationRequestBox => true;
        
        /// <summary>
        /// Gets a value indicating whether [show license agreement].
        /// </summary>
        /// <value><c>true</c> if [show license agreement]; otherwise, <c>false</c>.</value>
        public static bool showLicenseAgreement => true;
        
        /// <summary>
        /// Gets a value indicating whether [enable parameter tool].
        /// </summary>
        /// <value><c>true</c> if [enable parameter tool]; otherwise, <c>false</c>.</value>
        public static bool enableParameterTool => true;

        /// <summary>
        /// Gets a value indicating whether [enable plc tool].
        /// </summary>
        /// <value><c>true</c> if [enable plc tool]; otherwise, <c>false</c>.</value>
        public static bool enablePlcTool => true;

        /// <summary>
        /// Gets a value indicating whether [enable scope tool].
        /// </summary>
        /// <value><c>true</c> if [enable scope tool]; otherwise, <c>false</c>.</value>
        public static bool enableScopeTool => true;

        /// <summary>
        /// Gets a value indicating whether [enable monitor tool].
        /// </summary>
        /// <value><c>true</c> if [enable monitor tool]; otherwise, <c>false</c>.</value>
        public static bool enableMonitorTool => true;
        
        /// <summary>
        /// Gets a value indicating whether [show licensing menu items].
        /// </summary>
        /// <value><c>true</c> if [show licensing menu items]; otherwise, <c>false</c>.</value>
        public static bool showLicensingMenuItems => true;

        /// <summary>
        /// Gets a value indicating whether [show service licensing menu items].
        /// </summary>
        /// <value><c>true</c> if [show service licensing menu items]; otherwise, <c>false</c>.</value>
        public static bool showServiceLicensingMenuItems => true;

        /// <summary>
        /// Gets a value indicating whether [show application notes menu item].
        /// </summary>
        /// <value><c>true</c> if [show application notes menu item]; otherwise, <c>false</c>.</value>
        public static bool showApplicationNotesMenuItem => true;
        
        /// <summary>
        /// Gets a value indicating whether [splash screen allow selections].
        /// </summary>
        /// <value><c>true</c> if [splash screen allow selections]; otherwise, <c>false</c>.</value>
        public static bool splashScreenAllowSelections => true;
        
        /// <summary>
        /// Gets a value indicating whether [splash screen display version no].
        /// </summary>
        /// <value><c>true</c> if [splash screen display version no]; otherwise, <c>false</c>.</value>
        public static bool splashScreenDisplayVersionNO => false;
        
        /// <summary>
        /// Gets a value indicating whether this instance is splash screen version number bottom.
        /// </summary>
        /// <value><c>true</c> if this instance is splash screen version number bottom; otherwise, <c>false</c>.</value>
        public static bool IsSplashScreenVersionNumberBottom => true;
        
        /// <summary>
        /// Gets a value indicating whether [parameter tab show bold].
        /// </summary>
        /// <value><c>true</c> if [parameter tab show bold]; otherwise, <c>false</c>.</value>
        public static bool parameterTabShowBold => false;
        
        /// <summary>
        /// The allow power unit change
        /// </summary>
        public static bool AllowPowerUnitChange = true;

        /// <summary>
        /// Gets a value indicating whether [HasWindowsXPVersion].
        /// </summary>
        /// <value><c>true</c> if [enable windowsXPversion]; otherwise, <c>false</c>.</value>
        public static bool hasWindowsXpVersion => true;	
	
        /// <summary>
        /// Gets a value indicating whether [displays usage agreement every time on start up].
        /// </summary>
        /// <value><c>true</c> if [enable]; otherwise, <c>false</c>.</value>
        public static bool showsUsageAgreementEveryStartup => false;

        /// <summary>
        /// Gets a value indicating whether [check if drive type of HID connected].
        /// </summary>
        /// <value><c>true</c> if [enable]; otherwise, <c>false</c>.</value>
        public static bool CheckDDFSBranding => false;
    }
}
