/*
 * Builds and runs the application's main window, which hosts one drive tool at a time: parameter,
 * monitor, scope or PLC. The constructor runs a fixed startup sequence: culture, controls,
 * licence-version check, splash screen, Notification callbacks, DriveSupport and DriveSystemView
 * built from Branding flags, optional update checks, exit when LD3GTDVISLT yields nothing, tool
 * creation, and tool choice from a launch file or the splash. After startup, menu and toolbar
 * handlers set toolSelector.Selection, and OnSelectedToolChanged calls LoadSelectedTool to swap
 * the tool control into toolAreaGrid. Settings persist through Properties.Settings.Default. Static
 * helpers route message boxes through a window's dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Deployment.Application;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DriveSupport;
using Ekc.Comp;
using Microsoft;
using Microsoft.Win32;
using Branding_String = Elrivia.OptiToolsStudio.Resources.Branding_Resources.BrandingStrings;
using Language_String = Elrivia.OptiToolsStudio.Resources.StringResources.Strings;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Notification = DriveSupport.Notification;

namespace Elrivia.OptiToolsStudio
{
/// <summary>
/// OptiTools Studio main window class definition.
/// </summary>
public partial class MainWindow : Window
{
    #region Private Member Variables

    /// <summary>
    /// Used only by AdjustWindowSize, which shrinks the window when the screen is smaller than
    /// default plus offset. For example, a 768-pixel-high screen is below 750 + 50 = 800, so Height
    /// becomes 768 - 50 = 718. A 1024-pixel-wide screen is below 1000 + 50 = 1050, so Width becomes
    /// 974.
    /// </summary>
    private const double DefaultHeight = 750.0;
    private const double DefaultWidth = 1000.0;
    private const double DefaultOffset = 50.0;

    /// <summary>
    /// Created in the constructor with monitorToolBar. SetMonitorMode later moves its inner panels
    /// between its own dock panel and monitorGrid, so other code must not assume where those panels
    /// are parented.
    /// </summary>
    private readonly DriveSelectionControl driveSelectionControl;
    private readonly DriveSupport.DriveSupport driveSupport;
    private readonly DriveSystemView driveSystemView;
    /// <summary>
    /// Holds the language setting in effect. SetupLanguageAndCulture reads it from settings and
    /// SetUiLanguage replaces and persists it. The three language click handlers compare against it
    /// so that choosing the current language does nothing.
    /// </summary>
    private LanguageEnum languageIndex;
    private readonly LicenseMenuManager licenseManager;
    /// <summary>
    /// The four tool fields stay null when the matching toolSelector flag is false, because
    /// SetupTools only constructs available tools. Code that uses them either checks the flag first
    /// or uses the null-conditional operator.
    /// </summary>
    private Elrivia.Monitor.MonitorToolControl monitorTool;
    private Elrivia.Parameters.ParameterToolControl parameterTool;
    private Elrivia.Plc.PlcToolControl plcTool;
    private ProgressIndicator progressIndicator;
    private ProjectManager projectManager;
    private Elrivia.Scope.ScopeToolControl scopeTool;
    private readonly SplashScreen splashScreen;
    /// <summary>
    /// Culture name captured in SetupLanguageAndCulture before the thread culture is overridden.
    /// SetUiLanguage applies it for the Auto choice, so switching back to Auto restores the culture
    /// the process started with.
    /// </summary>
    private string systemLanguage;
    private readonly ToolSelector toolSelector;
    private readonly UpdateMenuManager updateMenuManager;

    #endregion

    #region Private Control Objects

    /// <summary>
    /// Controls built in code rather than XAML. driveSelectionControlGrid holds the drive selection
    /// control in column 0 and toolAreaGrid in column 1, where LoadSelectedTool places the active
    /// tool. In monitor mode, SetMonitorMode swaps the whole grid for monitorGrid, whose middle row
    /// scrolls monitorDriveGrid through monitorScrollViewer.
    /// </summary>
    private readonly Grid driveSelectionControlGrid = new Grid();
    private readonly Grid monitorDriveGrid = new Grid();
    private readonly Grid monitorGrid = new Grid();
    private readonly TextBlock monitorMessageTextBlock = new TextBlock();
    private readonly ScrollViewer monitorScrollViewer = new ScrollViewer();
    private readonly Grid toolAreaGrid = new Grid();

    #endregion

    #region Construction

    /// <summary>
    /// MainWindow constructor.
    /// </summary>
    public MainWindow()
    {
        // Determine whether the user has explicitly set the language for the tool to
        // use during its execution.
        SetupLanguageAndCulture();

        // Setup the UI and controls.
        InitializeComponent();
        // SetupLanguageAndCulture ran before InitializeComponent, so the thread culture and
        // Language_String.Culture are already set when the controls are built. SetupVisibility
        // reads named controls, so it has to come after InitializeComponent.
        SetupVisibility();

        // The drive selection control must exist before CreateMonitorToolSpecificControls, which
        // adds it to column 0 of driveSelectionControlGrid.
        driveSelectionControl = new DriveSelectionControl(monitorToolBar);
        CreateMonitorToolSpecificControls();

        // display Tool selector
        toolSelectionToolBar.Visibility = Branding.displaySelectorIcon
            ? Visibility.Visible
            : Visibility.Collapsed;
        toolsMenuItem.Visibility = Branding.displaySelectorIcon
            ? Visibility.Visible
            : Visibility.Collapsed;
        // Availability flags come from Branding. PlcToolAvailable can be cleared further down when
        // the drive system has no PLC data, and every later check of tool availability reads these
        // flags.
        toolSelector = new ToolSelector
        {
            ParameterToolAvailable = Branding.enableParameterTool,
            PlcToolAvailable = Branding.enablePlcTool,
            ScopeToolAvailable = Branding.enableScopeTool,
            MonitorToolAvailable = Branding.enableMonitorTool
        };

        // The handler runs after the window's first render. It can shut the application down if
        // the per-start usage notice is cancelled.
        ContentRendered += MainWindow_ContentRendered;

        bool newLicenseVersion = false;
        bool showLicenseAgrement = Branding.showLicenseAgreement;

        // Check whether the user has agreed to the latest license version
        if(Properties.Settings.Default.LicenseVersionAgreed != Assembly.GetExecutingAssembly().GetName().Version.ToString())
        {
            newLicenseVersion = true; // used to install driver
            // The agreement dialog is modal and runs before the main window is shown. It records
            // the new version only when accepted, and it may call Shutdown if the user declines.
            if(showLicenseAgrement)
                ShowUserAgreementWindow(true);
            else
            {
                // With agreements disabled, the version is recorded at once, so this branch runs
                // only on the first start after a version change.
                Properties.Settings.Default.LicenseVersionAgreed = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                Properties.Settings.Default.Save();
            }
        }

        // Hide the usage agreement info in the About box and Help menu if it
        // is not enabled.
        if(showLicenseAgrement == false)
        {
            // Remove the User agreement from menu item if usage agreements are disabled.
            userAgreementMenuItem.Visibility = Visibility.Collapsed;
            // Remove the third party information from About window and help menu if usage disabled
            thirdPartyMenuItem.Visibility = Visibility.Collapsed;
        }

        // Show the splash screen.
        splashScreen = new SplashScreen(Version);
        // The splash screen stays up during the long setup below, and each stage replaces its
        // StatusMessage. It is also used later as the tool picker and as the owner of update and
        // driver dialogs.
        splashScreen.Show();
        splashScreen.StatusMessage = Language_String.splashScreenLoadingApplicationText;

        // Register callback methods
        Notification.FormatString = FormatString;
        // These static delegates let DriveSupport.Notification call back into this window for
        // formatting, resource lookups and dialogs. They are assigned before DriveSupport is
        // constructed, so any notification raised from then on reaches these methods.
        Notification.ResourcedInt = ResourceInt;
        Notification.ResourcedBool = ResourceBool;
        Notification.ShowNotification = ShowNotification;
        Notification.ShowOpenFileNotification = ShowOpenFileNotification;
        Notification.ShowWarning = ShowFirmwareUpgradeWarningNotification;
        Notification.ShowReleaseNotes = ShowReleaseNotes;
        Notification.SelectNfcReader = SelectNfcReader;
        Notification.ShowFirmwareUpgradeInfo = ShowFirmwareUpgradeInfo;

        // The drive support object is configured entirely from Branding and Branding_String values
        // through the initializer. It is shared with DriveSystemView, the update manager and the
        // tools, and LoadSelectedTool toggles its mode flags.
        driveSupport = new DriveSupport.DriveSupport
        {
            AppName = Branding_String.applicationName,
            DefaultDriveType = Branding_String.defaultDriveType,
            IsPDriveSupported = Branding.PDriveSupported,
            S6SCKY = Branding.signingKeyPublic,
            FirmwareBadge = Branding.firmwareBadge,
            FirmwareManf = Branding_String.firmwareManufacturer,
            FirmwareBadgeE2Min = Branding.firmwareBadgeE2Min,
            FirmwareBadgeE2Max = Branding.firmwareBadgeE2Max,
            FirmwareBadgeC2 = Branding.firmwareBadgeC2,
            IsDriveCtrlModeHandled = Branding.driveCtrlModeHandled,
            KeyVersion = Branding.KeyVersion,
            CheckDDFSBranding = Branding.CheckDDFSBranding,
            SwapDefaultCommands_P2 = Branding.SwitchDefaultMessages_P2
        };
        // The drive-type conversion menu item is disabled when CheckP2EcoDDFs returns false.
        // SetupServiceMenu later sets only the item's visibility, so this disabled state remains.
        if (driveSupport != null && driveSupport.CheckP2EcoDDFs() == false)
        {
            convertDriveTypeMenuItem.IsEnabled = false;
        }

        Title = Branding_String.applicationName;

        // Initialise the UI progress indicator
        SetupProgressIndicator();

        // Check for updates to drive definition files on server if required.
        if (Properties.Settings.Default.DownloadDDFAuto)
        { 
            // Only the splash text changes here. The actual check happens later, in the update
            // block, through CheckForOptitoolsUpdates.
            splashScreen.StatusMessage = Language_String.splashScreenCheckingForUpdatesText;
        }

        // Create a drive system view.
        DriveSystemView.CompanyName = Branding_String.companyName;
        // The non-short-circuit | on two bools gives true when either the PLC tool is enabled or
        // Branding allows PLC data downloads from the parameter tool. DriveSystemView then
        // receives PLC support even when the PLC tool itself is off.
        bool plcToolSupported = toolSelector.PlcToolAvailable | Branding.allowDownloadPLCDataInParameterTool;
        driveSystemView = new DriveSystemView(driveSupport, plcToolSupported,
            toolSelector.MonitorToolAvailable, toolSelector.ScopeToolAvailable);
        // This is computed before any update, so that a result with no items can force the update
        // block below to run.
        bool hasDrives = driveSupport.LD3GTDVISLT().Any(); // Check for installed DDFs
        if(toolSelector.PlcToolAvailable)
        {
            // A PLC tool allowed by Branding is still dropped when DriveSystemView loaded no
            // PlcData. This must happen before SetupTools so that plcTool is never constructed
            // without data.
            toolSelector.PlcToolAvailable = driveSystemView.PlcData != null;
        }

        // Drive selection changes refresh the firmware label. Comms type and serial port changes
        // both refresh the status text through UpdateStatusTextBlock, which picks the drive system
        // or the PLC tool by mode.
        driveSystemView.SelectedDriveChanged += OnSelectedDriveChanged;
        driveSystemView.CommsTypeChanged += UpdateStatusTextBlock;
        driveSystemView.SerialPortChanged += UpdateStatusTextBlock;
        statusTextBlock.Text = driveSystemView.CommsSettingDescription(true);

        commsTextBlock.Text = Language_String.statusBarCommsLabel + " - " + driveSystemView.CommsSettingDescription(false);
        // The comms label and both LEDs start hidden. Only their text is prepared here.
        commsTextBlock.Visibility = Visibility.Hidden;
        commsLedControl.Visibility = Visibility.Hidden;
        plcLedControl.Visibility = Visibility.Hidden;

        // Create update handler object
        updateMenuManager = new UpdateMenuManager(driveSystemView);
        // The update manager reports restart and update stages through these events, which only
        // change the splash screen's status text.
        updateMenuManager.RestartWindow += RestartMainWindow;
        updateMenuManager.UpdateWindow += UpdateMainWindow;

        bool ddfUpdated = false;

        // Firmware files are deleted before the update checks, which can download new firmware.
        driveSystemView.DeleteFirmwareFiles();
        
        // The two menu items act as a pair. Exactly one is checked to mirror DownloadDDFAuto, and
        // OnAutoDDFClick and OnNotAutoDDFClick keep the pair consistent later.
        if(Properties.Settings.Default.DownloadDDFAuto )
        {
            ddfAutoUpdateEnableMenuItem.IsChecked = true;
            ddfAutoUpdateDisableMenuItem.IsChecked = false;
        }
        else
        {
            ddfAutoUpdateEnableMenuItem.IsChecked = false;
            ddfAutoUpdateDisableMenuItem.IsChecked = true;
        }

        // Check for application updates.
        if (Properties.Settings.Default.DownloadDDFAuto || newLicenseVersion || hasDrives ==false )
        {
            // The update block runs when automatic download is on, when the licence version
            // changed, or when no drives were found. Any exception from the version comparison is
            // swallowed so startup continues, and the update step after it still runs.
            try
            {
                Version networkVersion;
                if (updateMenuManager.CheckApplicationVersion(out networkVersion))
                {
                    if (string.IsNullOrEmpty(Properties.Settings.Default.AppVersionOnServer) == false)
                    {
                        Version settingsVersion = new Version(Properties.Settings.Default.AppVersionOnServer);
                        if (settingsVersion.CompareTo(networkVersion) != 0)
                        {
                            Properties.Settings.Default.NoOTSUpgrade = false;
                            Properties.Settings.Default.AppVersionOnServer = networkVersion.ToString();
                            Properties.Settings.Default.Save();
                        }
                    }
                    else
                    {
                        // With nothing stored yet, the server version is recorded unless it equals
                        // 0.0.0.0. NoOTSUpgrade is left untouched in this case.
                        if (networkVersion != new Version(0,0,0,0))
                        {
                            Properties.Settings.Default.AppVersionOnServer = networkVersion.ToString();
                            Properties.Settings.Default.Save();
                        }


                    }
                }
            }
            catch
            {
                // ignore
            }

            // Checking for OTS updates
            if (Properties.Settings.Default.NoOTSUpgrade == false || Properties.Settings.Default.ForceDDFFirmwareUpdate == true)
            {
                // CheckForOptitoolsUpdates runs when the upgrade flag is clear or a forced DDF and
                // firmware update is pending. It clears ForceDDFFirmwareUpdate itself and returns
                // whether definition files changed.
                ddfUpdated = CheckForOptitoolsUpdates();
            }
        }

        if (ddfUpdated)
        {
            // New definition files are loaded into the drive support only when the update reported
            // a change.
            driveSystemView.UpdateDriveSupport();    
        }
        
        // This is re-evaluated after updates, so a first run that downloads definition files can
        // continue past the check below.
        hasDrives = driveSupport.LD3GTDVISLT().Any(); // Check for installed DDFs

        if (!hasDrives)
        {
            // With nothing available, the user is told and the process ends. Environment.Exit
            // terminates the process, so no later constructor step runs.
            ShowErrorMessage("No DDFs found, closing");
            System.Windows.Forms.Application.Exit();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }
        
        // Initialise Static Elements of Primary GUI tool
        UpdateFirmwareVersionLabel();

        // Licensing Support, must happen after User agreements as it triggers the PLC Server
        // agrements also.
        licenseManager = new LicenseMenuManager(DriveSystemView.CompanyName);


        // Drive Selection
        driveSelectionControl.DriveSystem = driveSystemView;

        // Setup Tools
        SetupTools();

        // Project Manager
        projectManager = new ProjectManager(driveSystemView);

        // Help Support
        if (!Branding.showApplicationNotesMenuItem)
        {
            // The help item and its separator are hidden together, so no stray separator is left
            // in the menu.
            helpFileMenuItem.Visibility = Visibility.Collapsed;
            helpFileSeparator.Visibility = Visibility.Collapsed;
        }

        // Licensing Support
        if (!Branding.showLicensingMenuItems)
        {
            // All licensing items and their separator are collapsed together. SetupServiceMenu
            // later sets registerServiceLicenseMenuItem again from the user id and licence type.
            registerMenuItem.Visibility = Visibility.Collapsed;
            registerServiceLicenseMenuItem.Visibility = Visibility.Collapsed;
            activationMenuItem.Visibility = Visibility.Collapsed;
            destroyLicenceMenuItem.Visibility = Visibility.Collapsed;
            licenseSeparator.Visibility = Visibility.Collapsed;
        }
        
        // Finalise UI Language After Tools Setup and Drive Support structures configured
        SetUiLanguage(languageIndex);

        //Setup the events at the end after everything is setup correctly
        SetupEvents();

        // BLE dongle drivers are considered only on the first start after a version change. The
        // splash screen is passed as the owner for any error box, because the main window is not
        // shown yet.
        if (Branding.BLESupported && newLicenseVersion)
        {
            InstallBLEDongleDrivers(splashScreen);
        }

        // All done, determine which tool to display.
        bool activatePopUp = false;
        // A launch file stored in Application.Current.Properties picks the tool and skips the
        // splash selection. The file name is matched with EndsWith against each extension in the
        // order shown, and the first available tool that matches wins. A scope settings file only
        // skips the selection; it records no file, so the chain further down falls to its last
        // branch and selects the parameter tool.
        bool showSelectionScreen = true;
        string projectFile = "";
        string parameterFile = "";
        string plcFile = "";
        string scopeFile = "";
        if(Application.Current.Properties["LaunchFilePath"] != null)
        {
            string fileName = Application.Current.Properties["LaunchFilePath"].ToString();
            if(toolSelector.ParameterToolAvailable && fileName.EndsWith(Branding_String.parameterFileExtension))
            {
                parameterFile = fileName;
                showSelectionScreen = false;
            }
            else if (toolSelector.ParameterToolAvailable && fileName.EndsWith(Branding_String.projectParameterFileExtension))
            {
                projectFile = fileName;
                showSelectionScreen = false;
            }
            else if(toolSelector.PlcToolAvailable && fileName.EndsWith(Branding_String.plcProgramFileExtension))
            {
                plcFile = fileName;
                showSelectionScreen = false;
            }
            else if(toolSelector.ScopeToolAvailable && fileName.EndsWith(Branding_String.scopeFileExtension))
            {
                scopeFile = fileName;
                showSelectionScreen = false;
            }
            else if(toolSelector.ScopeToolAvailable && fileName.EndsWith(Branding_String.scopeSettingFileExtension))
            {
                showSelectionScreen = false;
            }
        }

        if(showSelectionScreen)
        {
            // EnableSelection lets the user pick a tool on the splash. This loop blocks the
            // constructor but keeps the splash responsive by pumping the Windows Forms message
            // loop every 50 ms until SelectedTool leaves Tools.None.
            splashScreen.EnableSelection();
            while(splashScreen.SelectedTool == Tools.None)
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(50);
            }

            // Each recognised tool is copied into toolSelector. Any other value ends the process
            // with exit code 1.
            switch(splashScreen.SelectedTool)
            {
                case Tools.Parameter:
                    toolSelector.Selection = Tools.Parameter;
                    break;
                case Tools.Monitor:
                    toolSelector.Selection = Tools.Monitor;
                    break;
                case Tools.Scope:
                    toolSelector.Selection = Tools.Scope;
                    break;
                case Tools.Plc:
                    toolSelector.Selection = Tools.Plc;
                    break;
                default:
                    Environment.Exit(1); // exit code 1 = application ended because user choose not to load anything
                    break;
            }
        }
        else
        {
            // Parameter, project and PLC files are loaded into their tools here. A scope data file
            // is only remembered through activatePopUp and handed to the scope tool after it is
            // loaded. An exception shows the failLoadFile message, and Selection keeps whatever
            // value it had.
            try
            {
                if(parameterFile != "")
                {
                    parameterTool.Initialise(parameterFile);
                    toolSelector.Selection = Tools.Parameter;
                }
                else if (projectFile != "" && projectFile.EndsWith(Branding_String.projectParameterFileExtension))
                {
                    parameterTool.InitialiseProject(projectFile);
                    toolSelector.Selection = Tools.Parameter;
                }
                else if(plcFile != "")
                {
                    plcTool.Initialise(plcFile);
                    toolSelector.Selection = Tools.Plc;
                }
                else if(scopeFile != "")
                {
                    toolSelector.Selection = Tools.Scope;
                    activatePopUp = true;
                }
                else
                {
                    toolSelector.Selection = Tools.Parameter;
                }
            }
            catch
            {
                ShowErrorMessage(Language_String.failLoadFile);
            }
        }

        // Close the splash screen
        splashScreen.Close();

        // Window size and the first tool load happen after the splash closes. setupComms is false,
        // so no connection is attempted here.
        AdjustWindowSize();
        LoadSelectedTool(false);
        // The handler is subscribed only after the first load, so Selection writes made during the
        // constructor did not reach OnSelectedToolChanged. From here on, every selection change
        // reloads the tool with communications setup.
        toolSelector.SelectionChanged += OnSelectedToolChanged;
        if(activatePopUp)
        {
            // The scope tool receives the launch file only after LoadSelectedTool has activated it
            // and placed it in the tool area.
            scopeTool.InitialiseRequest = true;
            scopeTool.InitialiseFilePath = scopeFile;
        }

        UpdateStatusTextBlock();

        SetupServiceMenu();
    }

    #endregion

    #region Local Objects

    /// <summary>
    /// The licence status reported by the licence manager. SetupServiceMenu shows the
    /// register-service item in its default branch only when this value is above zero.
    /// </summary>
    private int LicenseType => licenseManager.LicenseStatus;

    /// <summary>
    /// Returns the informational version attribute of the entry assembly, shown on the splash and
    /// in the About box. It gives "" when there is no entry assembly, no such attribute, or an
    /// empty value.
    /// </summary>
    internal static string Version
    {
        get
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if(entryAssembly == null) return "";
            object[] customAttribute = entryAssembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            if(customAttribute.Length == 0) return "";
            string res = ((AssemblyInformationalVersionAttribute)customAttribute[0]).InformationalVersion;
            if(string.IsNullOrEmpty(res)) res = "";
            return res;
        }
    }

    #endregion

    #region Window Events

    /// <summary>
    /// ShowNotification returns true only for OK or Yes, so pressing Cancel on the per-start notice
    /// calls Shutdown. When the Branding flag is off, no notice is shown.
    /// </summary>
    private void MainWindow_ContentRendered(object sender, EventArgs e)
    {
        //show please use the product as agreed in Covid case
        if(Branding.showsUsageAgreementEveryStartup && !ShowNotification(Language_String.StartUpUsageAgreement, "",
            Notification.NotificationButtons.OKCancel, Notification.NotificationIcons.Exclamation))
            Application.Current.Shutdown();
    }

    #endregion

    #region Local Methods

    /// <summary>
    /// Run the update process to check for new OptiTools Studio or drive
    /// definition file updates, and implement the update if required.
    /// </summary>
    /// <returns>True if the drive definition files were updated.</returns>
    private bool CheckForOptitoolsUpdates()
    {
        // If an application update exists, the modal upgrade window, owned by the splash, decides
        // whether checking continues, through IsUpdateFinished. With no application update,
        // installUpdates is true and the definition and firmware checks always run.
        bool installUpdates;
        if (updateMenuManager.CheckForApplicationUpdates(true, out int size))
        {
            UpGradeVersion v = new UpGradeVersion(updateMenuManager.Update_helper, updateMenuManager.Manifest)
            {
                Owner = splashScreen
            };
            v.ShowDialog();
            installUpdates = v.IsUpdateFinished;
        }
        else
        {
            installUpdates = true;
        }

        bool ddfUpdated = false;
        if (installUpdates)
        {
            try
            {
                splashScreen.StatusMessage = Language_String.splashScreenCheckingDDFsText;
                // Definition files are checked first, and only their result is returned. The two
                // firmware checks discard their out values. Any exception from the three checks is
                // ignored so startup can continue.
                driveSystemView.CheckForDefinitionFileUpdates(false, out ddfUpdated);
                splashScreen.StatusMessage = Language_String.splashScreenCheckingFirmwareText;
                driveSystemView.CheckForFirmwareFileUpdates(false, out var _);
                driveSystemView.CheckForSpecificOptionFirmwareFileUpdates(false, out var _);
            }
            catch
            {
                // ignore any exceptions
            }
        }

        // The force flag is cleared on every return path, so a forced update is attempted once per
        // setting, whatever the outcome.
        Properties.Settings.Default.ForceDDFFirmwareUpdate = false;
        Properties.Settings.Default.Save();

        return ddfUpdated;
    }

    /// <summary>
    /// Returns true only when the dialog result is true. A false or null result, for example from
    /// closing the window, gives false.
    /// </summary>
    private bool ShowFirmwareUpgradeInfo(string text1, string text2, string releasenotes)
    {
        FirmwareWizard.FirmwareUpgradeInfoMessage fm = new FirmwareWizard.FirmwareUpgradeInfoMessage(text1, text2, releasenotes)
        {
            Owner = this
        };
        return fm.ShowDialog() == true;
    }

    /// <summary>
    /// Returns the chosen entry, or "" when the dialog is not confirmed. The caller therefore
    /// receives an empty string instead of null on cancel.
    /// </summary>
    private string SelectNfcReader(IEnumerable listOfItems)
    {
        SelectionWindow selectionWindow = new SelectionWindow(listOfItems)
        {
            Owner = this
        };
        bool? result = selectionWindow.ShowDialog();
        return result == true ? selectionWindow.SelectedItem : "";
    }

    /// <summary>
    /// Applies Branding flags to optional menu items and buttons once, after InitializeComponent.
    /// SetUiLanguage later sets only text and headers, so visibility stays as set here and in
    /// SetupServiceMenu.
    /// </summary>
    private void SetupVisibility()
    {
        // Setup Optional Menu Items
        languageMenuItem.Visibility = Branding.showLanguageMenu ? Visibility.Visible : Visibility.Collapsed;
        languageSeparator.Visibility = Branding.showLanguageMenu ? Visibility.Visible : Visibility.Collapsed;

        // Setup NFC Interfaces
        parameterUploadFromNFCButton.Visibility = Branding.NFCSupported ? Visibility.Visible : Visibility.Collapsed;
        parameterDownloadToNFCButton.Visibility = Branding.NFCSupported ? Visibility.Collapsed : Visibility.Collapsed;
        parameterTableUploadFromNFCMenuItem.Visibility = Branding.NFCSupported ? Visibility.Visible : Visibility.Collapsed;
        parameterTableDownloadToNFCMenuItem.Visibility = Branding.NFCSupported ? Visibility.Collapsed : Visibility.Collapsed;
        plcProgramDownloadToNFCMenuItem.Visibility = Branding.NFCSupported ? Visibility.Visible : Visibility.Collapsed;
        plcDownloadToNFCButton.Visibility = Branding.NFCSupported ? Visibility.Collapsed : Visibility.Collapsed;

        EraseOptistickNFCButton.Visibility = Branding.NFCSupported ? Visibility.Collapsed : Visibility.Collapsed;
        EraseOptistickNFCMenuItem.Visibility = Branding.NFCSupported ? Visibility.Collapsed : Visibility.Collapsed;

        // Driver installation and pairing-code items are hidden only when neither NFC nor BLE is
        // supported. Either one keeps them visible.
        if(Branding.NFCSupported == false && Branding.BLESupported == false)
        {
            InstallDriversMenuItem.Visibility = Visibility.Collapsed;
            parameterTableSetPinCodeMenuItem.Visibility = Visibility.Collapsed;
            parameterTableSetPinCodeButton.Visibility = Visibility.Collapsed;
        }

        if(Branding.EthernetSupported == false)
            SetupFireWallMenuItem.Visibility = Visibility.Collapsed;

        // The separator is hidden only when both neighbouring items are collapsed, so this must
        // follow the two checks above that may collapse them.
        if(SetupFireWallMenuItem.Visibility == Visibility.Collapsed && InstallDriversMenuItem.Visibility == Visibility.Collapsed)
            ExtraSetupSeparator.Visibility = Visibility.Collapsed;

        optistickUpgradeMenuItem.Visibility = Branding.BLEOptistickSupported ? Visibility.Visible : Visibility.Collapsed;

        EthernetModuleUpgradeMenuItem.Visibility = Branding.EthernetSupported ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Runs before InitializeComponent. The stored int is cast to LanguageEnum: English maps to
    /// en-GB and German to de-DE. Any other value, including Auto, keeps the culture the thread
    /// already has. The chosen culture is applied to the thread, the string resources and
    /// CultureManager.
    /// </summary>
    private void SetupLanguageAndCulture()
    {
        // Get the system language
        systemLanguage = Thread.CurrentThread.CurrentCulture.ToString();

        // Get the language setting
        languageIndex = (LanguageEnum)Properties.Settings.Default.LanguageSetting;
        CultureInfo culture;
        switch(languageIndex)
        {
            default:
                culture = Thread.CurrentThread.CurrentCulture;
                break;
            case LanguageEnum.English:
                culture = new CultureInfo("en-GB");
                break;
            case LanguageEnum.German:
                culture = new CultureInfo("de-DE");
                break;
        }

        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        Language_String.Culture = culture;

        // Override all other Culture manipulators and the "System" default with the 
        // system or chosen language.
        CultureManager.UICulture = Thread.CurrentThread.CurrentCulture;
    }

    /// <summary>
    /// Shrinks the window only when the primary screen is smaller than the default size plus
    /// offset. Reported sizes of 100 or less are ignored, so the window is never sized from a tiny
    /// or zero value.
    /// </summary>
    private void AdjustWindowSize()
    {
        if(SystemParameters.PrimaryScreenHeight < DefaultHeight + DefaultOffset && SystemParameters.PrimaryScreenHeight > 100)
            Height = SystemParameters.PrimaryScreenHeight - DefaultOffset;
        if(SystemParameters.PrimaryScreenWidth < DefaultWidth + DefaultOffset && SystemParameters.PrimaryScreenWidth > 100)
            Width = SystemParameters.PrimaryScreenWidth - DefaultOffset;
    }

    /// <summary>
    /// Create the UI progress indicator message box and show the window.
    /// </summary>
    private void SetupProgressIndicator()
    {
        // Create the progess indicator objects.
        progressIndicator = new ProgressIndicator(progressTextBlock, progressBar, progressPercentageTextBlock);
        // While an operation reports progress, these handlers disable the menu, toolbar and tool
        // area and toggle the progress bar column. This means every long-running operation through
        // the shared indicator blocks user input.
        progressIndicator.EnableStateChanged += OnProgressIndicatorStateChanged;
        progressIndicator.HideProgressBarStateChanged += OnProgressIndicatorHideStateChanged;

        // Assign to the drive system so it can be used by download/upload operations
        DriveSystemView.ProgressIndicator = progressIndicator;
        DriveView.ProgressIndicator = progressIndicator;

        // Assign to the parameter table view objects controlling upload/download of data
        Elrivia.Parameters.ParameterTableView.ProgressIndicator = progressIndicator;
        Elrivia.Plc.PlcDataView.ProgressIndicator = progressIndicator;

        // Assign to the Parameter table formatter, which needs it to refresh the display
        // when the drive parameter values are loaded from file.
        Elrivia.Parameters.ParameterTableFormatter.ProgressIndicator = progressIndicator;
    }


    /// <summary>
    /// Set up the main window UI control events.
    /// </summary>
    private void SetupEvents()
    {
        // Called near the end of the constructor, so no menu or button handler can run before the
        // tools and the project manager exist.
        exitMenuItem.Click += OnExitClick;
        aboutMenuItem.Click += OnAboutBoxClick;
        userAgreementMenuItem.Click += OnUserAgreementClick;
        thirdPartyMenuItem.Click += OnThirdPartyComponentsClick;
        helpFileMenuItem.Click += OnHelpFileClick;

        languageAutoMenuItem.Click += OnLanguageAutoClick;
        languageEnglishMenuItem.Click += OnLanguageEnglishClick;
        languageGermanMenuItem.Click += OnLanguageGermanClick;

        commsTypeMenuItem.Click += OnCommsSetupClick;
        commsSetupButton.Click += OnCommsSetupClick;

        // Tool buttons and menu items only set Selection. The actual switch happens in
        // OnSelectedToolChanged, subscribed at the end of the constructor.
        parameterToolButton.Click += (sender, e) => toolSelector.Selection = Tools.Parameter;
        parameterToolMenuItem.Click += (sender, e) => toolSelector.Selection = Tools.Parameter;
        monitorToolButton.Click += (sender, e) => toolSelector.Selection = Tools.Monitor;
        monitorToolMenuItem.Click += (sender, e) => toolSelector.Selection = Tools.Monitor;
        scopeToolButton.Click += (sender, e) => toolSelector.Selection = Tools.Scope;
        scopeToolMenuItem.Click += (sender, e) => toolSelector.Selection = Tools.Scope;
        plcToolButton.Click += (sender, e) => toolSelector.Selection = Tools.Plc;
        plcToolMenuItem.Click += (sender, e) => toolSelector.Selection = Tools.Plc;

        // Each button and menu item opens its own modal erase dialog. The second argument is true
        // for the first pair and false for the NFC-named pair.
        EraseOptistickButton.Click += (sender, e) => new OptistickEraseParameters(driveSystemView, true) { Owner = this }.ShowDialog();
        EraseOptistickMenuItem.Click += (sender, e) => new OptistickEraseParameters(driveSystemView, true) { Owner = this }.ShowDialog();
        EraseOptistickNFCButton.Click += (sender, e) => new OptistickEraseParameters(driveSystemView, false) { Owner = this }.ShowDialog();
        EraseOptistickNFCMenuItem.Click += (sender, e) => new OptistickEraseParameters(driveSystemView, false) { Owner = this }.ShowDialog();

        // Load buttons and menu items go through OpenFile, which reuses the drag-and-drop routing
        // in DropFile. Save uses the null-conditional operator, so it does nothing when the
        // parameter tool was not created.
        parameterLoadButton.Click += (sender, e) => OpenFile(Branding_String.parameterFileExtension, "Parameter files");
        parameterTableLoadMenuItem.Click += (sender, e) => OpenFile(Branding_String.parameterFileExtension, "Parameter files");
        parameterSaveButton.Click += (sender, e) => parameterTool?.Save();
        parameterTableSaveMenuItem.Click += (sender, e) => parameterTool?.Save();
        loadProjectMenuItem.Click += (sender, e) => OpenFile(Branding_String.projectParameterFileExtension, "Project files");
        scopeLoadButton.Click += (sender, e) => OpenFile(Branding_String.scopeFileExtension, "Scope data files");
        scopeLoadDataMenuItem.Click += (sender, e) => OpenFile(Branding_String.scopeFileExtension, "Scope data files");
        scopeLoadSettingButton.Click += (sender, e) => OpenFile(Branding_String.scopeSettingFileExtension, "Scope settings files");
        scopeLoadConfigMenuItem.Click += (sender, e) => OpenFile(Branding_String.scopeSettingFileExtension, "Scope settings files");

        InstallDriversMenuItem.Click += InstallDriversMenuItem_Click;
        SetupFireWallMenuItem.Click += SetupFireWallMenuItem_Click;

        Closing += OnClosing;

        Activated += OnApplicationActivated;
        Deactivated += OnApplicationDeactivated;

        /* Setup the drag-n-drop interface */
        Drop += OnDrop;
        DragEnter += OnDragEnter;

        // Ensure that the UI resizes and displays correctly after coming back from power save/hibernate mode.
        SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        ddfAutoUpdateDisableMenuItem.Click += OnNotAutoDDFClick;
        ddfAutoUpdateEnableMenuItem.Click += OnAutoDDFClick;
        KeyDown += OnKeyDown;
    }

    /// <summary>
    /// Creates only the tools whose availability flag is set, so each tool field is non-null
    /// exactly when its flag was true at this point. The parameter, PLC and scope tools report file
    /// name changes so the title can follow them.
    /// </summary>
    private void SetupTools()
    {
        if(toolSelector.ParameterToolAvailable)
        {
            parameterTool = new Elrivia.Parameters.ParameterToolControl(parameterToolBar, driveSystemView, licenseManager);
            parameterTool.SourceFileNameChanged += OnSourceFileNameChanged;
        }

        if(toolSelector.MonitorToolAvailable)
        {
            // The monitor tool sits in column 1 of monitorDriveGrid, beside the drive buttons that
            // SetMonitorMode moves into column 0. The grid becomes the scroll viewer's content,
            // and the tool is given the current culture name.
            monitorTool = new Elrivia.Monitor.MonitorToolControl(driveSystemView, monitorMessageTextBlock);
            monitorDriveGrid.Children.Add(monitorTool);
            Grid.SetColumn(monitorTool, 1);
            monitorScrollViewer.Content = monitorDriveGrid;
            monitorTool?.UpdateSystemInfo(Thread.CurrentThread.CurrentCulture.ToString());
        }

        if(toolSelector.PlcToolAvailable)
        {
            plcTool = new Elrivia.Plc.PlcToolControl(driveSystemView, licenseManager);
            plcTool.SourceFileNameChanged += OnSourceFileNameChanged;
        }

        if(toolSelector.ScopeToolAvailable)
        {
            // Assign to scope control
            Elrivia.Scope.ScopeToolControl.ProgressIndicator = progressIndicator;
            scopeTool = new Elrivia.Scope.ScopeToolControl(driveSystemView);
            scopeTool.SourceFileNameChanged += OnSourceFileNameChanged;
        }
    }

    /// <summary>
    /// Checks licence type and enables service whichever enabled option.
    /// </summary>
    private void SetupServiceMenu()
    {
        // Setup Service menu items if enabled for branding.
        if(Branding.showServiceLicensingMenuItems)
        {
            serviceMenu.Visibility = Visibility.Collapsed;
            registerServiceLicenseMenuItem.Visibility = Visibility.Collapsed;
        }

        // Setup user specific service access if valid license is present.
        /* UserID = 1 for debug version, 2 for release version, 3 for software programmer when using evaluation license and always 3 for debug version!!! */
        uint userId = licenseManager.UserId;
        // With a debugger attached, the licence user id is replaced by the developer id, which
        // shows the widest set of service items.
        if(Debugger.IsAttached)
            userId = (uint) Users.Developer;
        // Debug, Release and Developer ids show the service menu. Debug never shows the P2/Solar
        // conversions and needs fwConvertP2Eco for the convert item. Release and Developer accept
        // either conversion flag, and only Developer shows reset and export. Any other id hides
        // the service menu and shows the register-service item only for a positive licence status.
        switch (userId)
        {
            case (uint) Users.Debug: // Debug
                serviceMenu.Visibility = Visibility.Visible;
                convertDriveTypeMenuItem.Visibility = Branding.fwConvertEnable && Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                changeP2toSolarMenuItem.Visibility = Visibility.Collapsed;
                changeSolartoP2MenuItem.Visibility = Visibility.Collapsed;
                changeP2toPMMenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                changePMtoP2MenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                oledProgramMenuItem.Visibility = Visibility.Visible;
                optistickUpgradeServiceMenuItem.Visibility = Visibility.Visible;
                changeUnitMenuItem.Visibility = Branding.AllowPowerUnitChange ? Visibility.Visible : Visibility.Collapsed;
                resetDriveMenuItem.Visibility = Visibility.Collapsed;
                exportAllViariablesMenuItem.Visibility = Visibility.Collapsed;
                registerServiceLicenseMenuItem.Visibility = Visibility.Visible;
                break;
            case (uint) Users.Release: // Release
                serviceMenu.Visibility = Visibility.Visible;
                convertDriveTypeMenuItem.Visibility = Branding.fwConvertEnable && (Branding.fwConvertP2Eco || Branding.fwConvertP2Solar) ? Visibility.Visible : Visibility.Collapsed;
                changeP2toSolarMenuItem.Visibility = Branding.fwConvertP2Solar ? Visibility.Visible : Visibility.Collapsed;
                changeSolartoP2MenuItem.Visibility = Branding.fwConvertP2Solar ? Visibility.Visible : Visibility.Collapsed;
                changeP2toPMMenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                changePMtoP2MenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                oledProgramMenuItem.Visibility = Visibility.Visible;
                optistickUpgradeServiceMenuItem.Visibility = Visibility.Visible;
                changeUnitMenuItem.Visibility = Branding.AllowPowerUnitChange ? Visibility.Visible : Visibility.Collapsed;
                resetDriveMenuItem.Visibility = Visibility.Collapsed;
                exportAllViariablesMenuItem.Visibility = Visibility.Collapsed;
                registerServiceLicenseMenuItem.Visibility = Visibility.Visible;
                break;
            case (uint) Users.Developer: // Developer
                serviceMenu.Visibility = Visibility.Visible;
                convertDriveTypeMenuItem.Visibility = Branding.fwConvertEnable && (Branding.fwConvertP2Eco || Branding.fwConvertP2Solar) ? Visibility.Visible : Visibility.Collapsed;
                changeP2toSolarMenuItem.Visibility = Branding.fwConvertP2Solar ? Visibility.Visible : Visibility.Collapsed;
                changeSolartoP2MenuItem.Visibility = Branding.fwConvertP2Solar ? Visibility.Visible : Visibility.Collapsed;
                changeP2toPMMenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                changePMtoP2MenuItem.Visibility = Branding.fwConvertP2Eco ? Visibility.Visible : Visibility.Collapsed;
                oledProgramMenuItem.Visibility = Visibility.Visible;
                optistickUpgradeServiceMenuItem.Visibility = Visibility.Visible;
                changeUnitMenuItem.Visibility = Branding.AllowPowerUnitChange ? Visibility.Visible : Visibility.Collapsed;
                resetDriveMenuItem.Visibility = Visibility.Visible;
                exportAllViariablesMenuItem.Visibility = Visibility.Visible;
                registerServiceLicenseMenuItem.Visibility = Visibility.Visible;
                break;
            default:
                serviceMenu.Visibility = Visibility.Collapsed;
                registerServiceLicenseMenuItem.Visibility = LicenseType > 0 ? Visibility.Visible : Visibility.Collapsed;
                break;
        }
    }

    /// <summary>
    /// Builds the layout that SetMonitorMode relies on. monitorGrid has three rows: an auto-height
    /// top row for the connection panel, a star middle row for the scroll viewer, and an
    /// auto-height bottom row for the command buttons. These are the row indices 0, 1 and 2 used
    /// there.
    /// </summary>
    private void CreateMonitorToolSpecificControls()
    {
        // Setup the Drive selection area grid
        driveSelectionControlGrid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
        driveSelectionControlGrid.ColumnDefinitions.Add(new ColumnDefinition());
        driveSelectionControlGrid.Children.Add(driveSelectionControl);
        Grid.SetColumn(driveSelectionControl, 0);

        // Add a grid to the right hand side of the window to permit switching
        // between the drive selection and the tool's drive area.
        driveSelectionControlGrid.Children.Add(toolAreaGrid);
        Grid.SetColumn(toolAreaGrid, 1);

        // Setup monitor drive area grid
        ColumnDefinition driveColumnDefinition = new ColumnDefinition {Width = GridLength.Auto};
        monitorDriveGrid.ColumnDefinitions.Add(driveColumnDefinition);
        monitorDriveGrid.ColumnDefinitions.Add(new ColumnDefinition());

        // Setup monitor tool scrolling area grid
        monitorGrid.ColumnDefinitions.Add(new ColumnDefinition());

        // Connections Status area
        RowDefinition statusRow1 = new RowDefinition {Height = GridLength.Auto};
        monitorGrid.RowDefinitions.Add(statusRow1);

        RowDefinition statusRow2 = new RowDefinition();
        monitorGrid.RowDefinitions.Add(statusRow2);

        RowDefinition statusRow3 = new RowDefinition {Height = GridLength.Auto};
        monitorGrid.RowDefinitions.Add(statusRow3);

        monitorScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

        monitorGrid.Children.Add(monitorScrollViewer);
        Grid.SetColumn(monitorScrollViewer, 0);
        Grid.SetRow(monitorScrollViewer, 1);
    }

    /// <summary>
    /// Method called by the UPdateMenuManager class to show the
    /// latest drive firmware release note for the firmware selected
    /// for upgrade.
    /// </summary>
    /// <param name="releaseNotes">Release notes text to display.</param>
    private void ShowReleaseNotes(string releaseNotes)
    {
        // Shown modelessly with Show, so the caller continues while the notes stay open.
        FirmwareWizard.ReleaseNotesPopUp rn = new FirmwareWizard.ReleaseNotesPopUp(releaseNotes)
        {
            Owner = this
        };
        rn.Show();
    }

    /// <summary>
    /// Install drivers for Ble dongle, won't make installation every time the tool runs
    /// </summary>
    /// <param name="screen">the screen the tool shows</param>
    private void InstallBLEDongleDrivers(Window screen)
    {
        // Install the BLE dongle drivers
        Drivers.DriverInstallWizardCs installer = new Drivers.DriverInstallWizardCs();
        if (Drivers.DriverInstallWizardCs.NeedToInstallBleDrivers() == false)
        {
            return;
        }

        Drivers.DriverInstallStatus result = installer.Install_BLE();

        String msg = "";
        switch (result)
        {
            case Drivers.DriverInstallStatus.MissingFile:
                msg = Language_String.DriverInstallWizardText_Error_missingFiles;
                break;
            case Drivers.DriverInstallStatus.NoPermission:
                msg = Language_String.DriverInstallWizardText_Error_NoPermission;
                break;
            case Drivers.DriverInstallStatus.UnknownError:
                msg = Language_String.DriverInstallWizardText_Error_UnknownError;
                break;
            case Drivers.DriverInstallStatus.NotInstalled:
                break;
            default:
                break;
        }

        //only when there's error, the messagebox shows.
        if( "" != msg)
        {
            ShowMessageToUser(msg, "", Notification.NotificationButtons.OK, Notification.NotificationIcons.Critical, screen);
        }
    }

    /// <summary>
    /// Refreshes the firmware label on every drive change. A scope-mode drive that has scope views
    /// makes the scope tool visible, if one exists.
    /// </summary>
    private void OnSelectedDriveChanged(DriveView drive)
    {
        UpdateFirmwareVersionLabel();
        if(drive != null && drive.Mode == ViewMode.Scope && drive.ScopeViews != null)
        {
            if(scopeTool != null)
                scopeTool.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Reloads the tool with communications setup and refreshes the label. When switching to scope
    /// with an online drive that has scope views, the scope tool receives the trigger level and
    /// views, and becomes visible.
    /// </summary>
    private void OnSelectedToolChanged(Tools selection)
    {
        LoadSelectedTool(true);
        UpdateFirmwareVersionLabel();

        // Assign the scope view if required.
        if(driveSystemView.SelectedDrive != null && driveSystemView.IsOnline && selection == Tools.Scope &&
            driveSystemView.SelectedDrive.ScopeViews != null)
        {
            if(scopeTool != null)
            {
                // The two flags and the trigger level are set before ScopeViews is assigned. A
                // maintainer reordering these steps changes what the scope tool sees at the moment
                // the views arrive.
                scopeTool.DisableChannelOffsetUpdate = true;
                scopeTool.NewTriggerLevel = true;
                if(driveSystemView.SelectedDrive.ScopeViews.LoggingControllerView != null)
                    scopeTool.SetTriggerLevel = driveSystemView.SelectedDrive.ScopeViews.LoggingControllerView.TriggerLevel;
                scopeTool.ScopeViews = driveSystemView.SelectedDrive.ScopeViews;
                scopeTool.Visibility = Visibility.Visible;
            }
        }
    }

    /// <summary>
    /// Moves the drive selection control's panels between its own dock panel and monitorGrid. A WPF
    /// element can have only one parent, so each panel is removed from its old parent before it is
    /// added to the new one. The off branch checks Contains before adding, so LoadSelectedTool can
    /// call it with false for every non-monitor tool without adding anything twice.
    /// </summary>
    private void SetMonitorMode(bool on)
    {
        if(on)
        {
            // Replace the Drive selection grid area with the monitor grid (scrolling only)
            mainWindowDockPanel.Children.Remove(driveSelectionControlGrid);
            mainWindowDockPanel.Children.Add(monitorGrid);

            // Remove the drive selection area scroll viewer.
            driveSelectionControl.drivesScrollViewer.Content = null;

            // Move the drive buttons to the left of the monitor grid (but outside the scrolling area)
            monitorDriveGrid.Children.Add(driveSelectionControl.driveStackPanelBorder);

            // Move the drive connections panel, but remove from scrollviewer
            driveSelectionControl.drivesDockPanel.Children.Remove(driveSelectionControl.drivesConnectionStackPanelBorder);
            monitorGrid.Children.Add(driveSelectionControl.drivesConnectionStackPanelBorder);
            Grid.SetColumn(driveSelectionControl.drivesConnectionStackPanelBorder, 0);
            Grid.SetRow(driveSelectionControl.drivesConnectionStackPanelBorder, 0);

            // Move the commands buttons panel to the bottom outside the scroll viewer.
            driveSelectionControl.drivesDockPanel.Children.Remove(driveSelectionControl.driveButtonsStackPanelBorder);
            monitorGrid.Children.Add(driveSelectionControl.driveButtonsStackPanelBorder);
            Grid.SetColumn(driveSelectionControl.driveButtonsStackPanelBorder, 0);
            Grid.SetRow(driveSelectionControl.driveButtonsStackPanelBorder, 2);

            // Move the commands buttons panel to the scroll viewer
            driveSelectionControl.drivesDockPanel.Children.Remove(driveSelectionControl.drivesScrollViewer);
            // The message block is configured and added only once. Later entries into monitor mode
            // find it already in the grid.
            if(monitorGrid.Children.Contains(monitorMessageTextBlock) == false)
            {
                monitorMessageTextBlock.Visibility = Visibility.Collapsed;
                monitorMessageTextBlock.FontSize = 20;
                monitorMessageTextBlock.TextWrapping = TextWrapping.Wrap;
                monitorMessageTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                monitorMessageTextBlock.Margin = new Thickness(184, 10, 0, 0);
                monitorGrid.Children.Add(monitorMessageTextBlock);
                Grid.SetColumn(monitorMessageTextBlock, 1);
                Grid.SetRow(monitorMessageTextBlock, 2);
            }
        }
        else
        {
            // Hide the drive selection area scroll viewer grid
            mainWindowDockPanel.Children.Remove(monitorGrid);

            // Replace the drive selection and tool area grid
            if(!mainWindowDockPanel.Children.Contains(driveSelectionControlGrid))
                mainWindowDockPanel.Children.Add(driveSelectionControlGrid);

            // Remove the drive buttons and move back to the scrollviewer
            monitorDriveGrid.Children.Remove(driveSelectionControl.driveStackPanelBorder);
            // Putting the drive stack border back as the scroll viewer's content requires it to
            // have been removed from monitorDriveGrid first.
            driveSelectionControl.drivesScrollViewer.Content = driveSelectionControl.driveStackPanelBorder;

            // Move the drive connections panel back
            monitorGrid.Children.Remove(driveSelectionControl.drivesConnectionStackPanelBorder);
            DockPanel.SetDock(driveSelectionControl.drivesConnectionStackPanelBorder, Dock.Top);
            if(driveSelectionControl.drivesDockPanel.Children.Contains(driveSelectionControl.drivesConnectionStackPanelBorder) == false)
                driveSelectionControl.drivesDockPanel.Children.Add(driveSelectionControl.drivesConnectionStackPanelBorder);

            // Move the commands buttons panel to the bottom outside the scroll viewer.
            monitorGrid.Children.Remove(driveSelectionControl.driveButtonsStackPanelBorder);
            if(monitorGrid.Children.Contains(monitorMessageTextBlock))
                monitorGrid.Children.Remove(monitorMessageTextBlock);
            DockPanel.SetDock(driveSelectionControl.driveButtonsStackPanelBorder, Dock.Bottom);
            if(driveSelectionControl.drivesDockPanel.Children.Contains(driveSelectionControl.driveButtonsStackPanelBorder) == false)
                driveSelectionControl.drivesDockPanel.Children.Add(driveSelectionControl.driveButtonsStackPanelBorder);

            // Move the commands buttons panel to the scroll viewer
            if(driveSelectionControl.drivesDockPanel.Children.Contains(driveSelectionControl.drivesScrollViewer) == false)
                driveSelectionControl.drivesDockPanel.Children.Add(driveSelectionControl.drivesScrollViewer);
        }
    }

    /// <summary>
    /// Clears the tool area and deactivates every available tool before activating only the
    /// selected one. Each case sets the drive system mode and the monitor and scope flags on the
    /// drive support. An unknown selection throws. The title is refreshed at the end.
    /// </summary>
    private void LoadSelectedTool(bool setupComms)
    {
        toolAreaGrid.Children.Clear();

        // Ensure that the active tool is deactivated.
        if(toolSelector.ParameterToolAvailable) parameterTool.Deactivate();
        if(toolSelector.PlcToolAvailable) plcTool.Deactivate();
        if(toolSelector.ScopeToolAvailable) scopeTool.Deactivate();

        // Prevent switching to missing PLC tool
        if(plcTool == null && toolSelector.Selection == Tools.Plc)
            toolSelector.Selection = Tools.Parameter;

        switch(toolSelector.Selection)
        {
            case Tools.Parameter:
                driveSelectionControl.Visibility = Visibility.Visible;
                driveSelectionControl.driveStackPanel.MinWidth = 0;
                driveSystemView.Mode = ViewMode.Parameter;
                parameterTool.Activate();
                SetMonitorMode(false);
                toolAreaGrid.Children.Add(parameterTool);
                driveSupport.IsMonitorMode = false;
                driveSupport.IsScopeMode = false;
                // Communications are set up only on a user switch and only when online or
                // connected. The parameter set is uploaded only when the setup left no message. A
                // link opened just for this upload is closed again. For example, when online but
                // not connected, the code sets up, uploads if the message is "", and then calls
                // CloseCommunication without starting the timer.
                if(setupComms)
                {
                    if(driveSupport.IsOnline || driveSupport.IsConnect)
                    {
                        string message;
                        if(!driveSupport.SetupCommunication(null, out message))
                        {
                            ShowErrorMessage(message);
                        }

                        // Start parameter table sync if communications are enabled.
                        if(driveSupport.IsConnect)
                            driveSupport.StartParameterTimer();

                        // Upload the parameter table from the drive
                        if(message == "")
                            driveSystemView.UpdateParameterSet();

                        // release if offline
                        if(!driveSupport.IsConnect)
                            driveSupport.CloseCommunication();
                    }
                }
                break;

            case Tools.Monitor:
                driveSelectionControl.Visibility = Visibility.Visible;
                driveSelectionControl.driveStackPanel.MinWidth = 168;
                driveSystemView.Mode = ViewMode.Monitor;
                SetMonitorMode(true);
                driveSupport.IsMonitorMode = true;
                driveSupport.IsScopeMode = false;
                // Stop with parameter table sync if communications are enabled.
                if(driveSupport.IsConnect)
                    driveSupport.StopParameterTimer();
                break;

            case Tools.Scope:
                driveSelectionControl.Visibility = Visibility.Visible;
                driveSelectionControl.driveStackPanel.MinWidth = 0;
                driveSystemView.Mode = ViewMode.Scope;
                scopeTool.Activate();
                SetMonitorMode(false);
                toolAreaGrid.Children.Add(scopeTool);
                driveSupport.IsMonitorMode = false;
                driveSupport.IsScopeMode = true;
                // Stop with parameter table sync if communications are enabled.
                if(driveSupport.IsConnect)
                    driveSupport.StopParameterTimer();
                break;

            case Tools.Plc:
                driveSelectionControl.Visibility = Visibility.Collapsed;
                driveSystemView.Mode = ViewMode.PLC;
                plcTool?.Activate();
                SetMonitorMode(false);
                toolAreaGrid.Children.Add(plcTool);
                driveSupport.IsMonitorMode = false;
                driveSupport.IsScopeMode = false;
                // Stop with parameter table sync if communications are enabled.
                if(driveSupport.IsConnect)
                    driveSupport.StopParameterTimer();
                break;

            default:
                throw new ApplicationException("Unknown tool type");
        }

        UpdateTitle();
    }

    /// <summary>
    /// Picks the firmware version by tool. PLC uses PlcData, and scope uses the selected drive or,
    /// when offline, the selected scope drive. In the PLC case with no PlcData, or the offline
    /// scope case with no scope drive, the label keeps its previous text. Other tools clear it when
    /// no drive is selected.
    /// </summary>
    private void UpdateFirmwareVersionLabel()
    {
        if(toolSelector.Selection == Tools.Plc)
        {
            if(driveSystemView.PlcData != null)
                driveFirmwareVersionLabel.Content = string.Format(Language_String.menuBarDriveFirmware, "V"+driveSystemView.PlcData.FirmwareVersion);
        }
        else if(toolSelector.Selection == Tools.Scope)
        {
            if(driveSystemView.SelectedDrive == null)
                driveFirmwareVersionLabel.Content = ""; // No drive selected
            else if(driveSystemView.IsOnline == false)
            {
                if(driveSystemView.SelectedScopeDrive != null)
                    driveFirmwareVersionLabel.Content = string.Format(Language_String.menuBarDriveFirmware,
                        driveSystemView.SelectedScopeDrive.Description.FirmwareVersion);
            }
            else
            {
                driveFirmwareVersionLabel.Content = string.Format(Language_String.menuBarDriveFirmware, driveSystemView.SelectedDrive.Description.FirmwareVersion);
            }
        }
        else
        {
            driveFirmwareVersionLabel.Content = driveSystemView.SelectedDrive == null ? "" : string.Format(Language_String.menuBarDriveFirmware, driveSystemView.SelectedDrive.Description.FirmwareVersion);
        }
    }

    private void OnSourceFileNameChanged(string name)
    {
        UpdateTitle();
    }

    /// <summary>
    /// Shows the closing text only when the manager passes true. UpdateMainWindow ignores its
    /// argument and always shows the updating text.
    /// </summary>
    private void RestartMainWindow(bool value)
    {
        // Restart the image resources to show the splash screen message indicating that the
        // window is about to restart.
        if(value)
            splashScreen.StatusMessage = Language_String.splashScreenClosingWindowText;
    }

    private void UpdateMainWindow(bool value)
    {
        // Restart the image resources to show the splash screen message indicating that the
        // window is about to restart.
        splashScreen.StatusMessage = Language_String.splashScreenUpdatingText;
    }

    /// <summary>
    /// Joins the application name and the active tool's source file with " - ". For example, name
    /// "App" and file "pump.x" give "App - pump.x". The monitor tool has no file, so its title is
    /// the bare name.
    /// </summary>
    private void UpdateTitle()
    {
        string title = Branding_String.applicationName;
        switch(toolSelector.Selection)
        {
            case Tools.Parameter:
                if(parameterTool.SourceFileName != "") title = title + " - " + parameterTool.SourceFileName;
                break;
            case Tools.Plc:
                if(plcTool.SourceFileName != "") title = title + " - " + plcTool.SourceFileName;
                break;
            case Tools.Scope:
                if(scopeTool.SourceFileName != "") title = title + " - " + scopeTool.SourceFileName;
                break;
        }

        Title = title;
    }

    private void OnExitClick(object sender, RoutedEventArgs eventArguments)
    {
        // Close raises OnClosing, which asks the tools before the serial port is closed.
        Close();
    }

    private void OnClosing(object sender, CancelEventArgs eventArguments)
    {
        // Either tool can cancel the close through CanClose; the links then stay up.
        if(toolSelector.PlcToolAvailable && plcTool.CanClose() == false)
            eventArguments.Cancel = true;
        if(toolSelector.ParameterToolAvailable && parameterTool.CanClose() == false)
            eventArguments.Cancel = true;
        if(eventArguments.Cancel)
            return;
        if(driveSupport.serialPort != null && driveSupport.serialPort.IsOpen)
        {
            driveSupport.serialPort.Close();
        }
        if(toolSelector.MonitorToolAvailable)
            driveSystemView?.DisconnectMonitor();
        if(toolSelector.ScopeToolAvailable)
            scopeTool.CloseWindow();
        driveSystemView?.BLEDisconnectDevice();
    }

    /// <summary>
    /// Regaining focus resumes the parameter sync only when connected with the parameter tool
    /// selected. Losing focus sets CommsRelease on any tool while connected, so the two handlers
    /// are not symmetric.
    /// </summary>
    private void OnApplicationActivated(object sender, EventArgs eventArguments)
    {
        // Check for the parameter tool being selected and communications being enabled.
        if(driveSupport.IsConnect && toolSelector.Selection == Tools.Parameter)
        {
            driveSupport.CommsRelease = false;
            driveSupport.StartParameterTimer();
        }
    }

    private void OnApplicationDeactivated(object sender, EventArgs eventArguments)
    {
        // Check for the parameter tool being selected and communications being enabled.
        if(driveSupport.IsConnect)
        {
            driveSupport.CommsRelease = true;
        }
    }

    private void OnHelpFileClick(object sender, RoutedEventArgs eventArguments)
    {
        try
        {
            // The help location comes from Branding. Any failure to start it is ignored.
            Process.Start(Branding.helpFileUrl);
        }
        catch
        {
            // pass... No point in attempting any more in the absence of a manual!
        }
    }

    /// <summary>
    /// Applies a culture through UpdateLanguageChangeSetting, then reformats the branded headers
    /// and tooltips, which read resources in the new culture. Finally it persists the choice. In
    /// the Auto case with no captured system language, the culture is left as it was but the choice
    /// is still saved.
    /// </summary>
    private void SetUiLanguage(LanguageEnum language)
    {
        switch(language)
        {
            case LanguageEnum.English:
                languageAutoMenuItem.IsChecked = false;
                languageGermanMenuItem.IsChecked = false;
                languageEnglishMenuItem.IsChecked = true;
                // UpdateLanguageChangeSetting dereferences driveSystemView and, in scope mode,
                // scopeTool. That is why the constructor calls SetUiLanguage only after the drive
                // system and tools exist.
                UpdateLanguageChangeSetting("en-GB");
                break;
            case LanguageEnum.German:
                languageAutoMenuItem.IsChecked = false;
                languageEnglishMenuItem.IsChecked = false;
                languageGermanMenuItem.IsChecked = true;
                UpdateLanguageChangeSetting("de-DE");
                break;
            default:
                languageEnglishMenuItem.IsChecked = false;
                languageGermanMenuItem.IsChecked = false;
                languageAutoMenuItem.IsChecked = true;
                if(!string.IsNullOrEmpty(systemLanguage))
                {
                    UpdateLanguageChangeSetting(systemLanguage);
                }

                break;
        }

        aboutMenuItem.Header = Language_String.aboutMenuItemText + " " + Branding_String.applicationName;
        parameterTableUploadFromOptiStickMenuItem.Header = string.Format(Language_String.parameterTableUploadFromOptiStickMenuItemText,
            Branding_String.optiStickName);
        parameterTableDownloadToOptiStickMenuItem.Header = string.Format(Language_String.parameterTableDownloadToOptiStickMenuItemText,
            Branding_String.optiStickName);
        plcProgramDownloadToOptiStickMenuItem.Header = string.Format(Language_String.plcProgramDownloadToOptiStickMenuItemText,
            Branding_String.optiStickName);
        plcDownloadToOptiStickButton.ToolTip = string.Format(Language_String.plcDownloadToOptiStickButtonTooltip,
            Branding_String.optiStickName);
        parameterUploadFromOptiStickButton.ToolTip = string.Format(Language_String.parameterStickUploadButtonTooltip,
            Branding_String.optiStickName);
        parameterDownloadToOptiStickButton.ToolTip = string.Format(Language_String.parameterStickDownloadButtonTooltip,
            Branding_String.optiStickName);
        plcEraseInOptiStickMenuItem.Header = string.Format(Language_String.plcEraseInOptiStickMenuItemText, Branding_String.optiStickName);
        plcEraseInOptiStickButton.ToolTip = string.Format(Language_String.plcEraseInOptiStickButtonTooltip, Branding_String.optiStickName);
        EraseOptistickMenuItem.Header = string.Format(Language_String.EraseOptistickSmart_ToolTip, Branding_String.optiStickBLEMenuName);
        EraseOptistickButton.ToolTip = string.Format(Language_String.EraseOptistickSmart_ToolTip, Branding_String.optiStickBLEMenuName);

        parameterTableErasePinCodeButton.ToolTip = string.Format(Language_String.erasePinCodeToolTip, Branding_String.optiStickBLEMenuName);
        parameterTableErasePinCodeMenuItem.Header = string.Format(Language_String.RemovePairingCode, Branding_String.optiStickBLEMenuName);
        parameterTableSetPinCodeButton.ToolTip = string.Format(Language_String.changePairingKeyToolTip, Branding_String.optiStickBLEMenuName);
        parameterTableSetPinCodeMenuItem.Header = string.Format(Language_String.ChangePairingCode, Branding_String.optiStickBLEMenuName);

        plcProgramDownloadToNFCMenuItem.Header = string.Format(Language_String.plcProgramDownloadToNFCMenuItemText,
            Branding_String.optiStickName);
        plcDownloadToNFCButton.ToolTip = string.Format(Language_String.plcDownloadToNFCButtonTooltip,
            Branding_String.optiStickName);
        parameterUploadFromNFCButton.ToolTip = string.Format(Language_String.parameterNFCUploadButtonTooltip,
            Branding_String.optiStickName);
        parameterTableUploadFromNFCMenuItem.Header = string.Format(Language_String.parameterTableUploadFromNFCMenuItemText,
            Branding_String.optiStickName);
        parameterTableDownloadToNFCMenuItem.Header = string.Format(Language_String.parameterTableDownloadToNFCMenuItemText,
            Branding_String.optiStickName);
        parameterDownloadToNFCButton.ToolTip = string.Format(Language_String.parameterNFCDownloadButtonTooltip,
            Branding_String.optiStickName);
        EraseOptistickNFCButton.ToolTip = string.Format(Language_String.EraseOptistickSmart_ToolTipNFC,Branding_String.optiStickName);
        EraseOptistickNFCMenuItem.Header = string.Format(Language_String.EraseOptistickSmart_ToolTipNFC, Branding_String.optiStickName);

        optistickUpgradeMenuItem.Header = string.Format(Language_String.optistickUpdateMenuText, Branding_String.optiStickBLEMenuName);
        optistickUpgradeServiceMenuItem.Header = string.Format(Language_String.optistickUpdateMenuText, Branding_String.optiStickBLEMenuName);

        changeP2toPMMenuItem.Header=string.Format(Language_String.driveFirmwareConvertText, Branding_String.FWConvertP2, Branding_String.FWConvertP2Eco);
        changePMtoP2MenuItem.Header=string.Format(Language_String.driveFirmwareConvertText, Branding_String.FWConvertP2Eco, Branding_String.FWConvertP2);
        changeP2toSolarMenuItem.Header=string.Format(Language_String.driveFirmwareConvertText, Branding_String.FWConvertP2, Branding_String.FWConvertSolar);
        changeSolartoP2MenuItem.Header=string.Format(Language_String.driveFirmwareConvertText, Branding_String.FWConvertSolar, Branding_String.FWConvertP2);

        languageIndex = language;
        Properties.Settings.Default.LanguageSetting = (int)language;
        Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Each language handler returns early when the choice is unchanged, so it avoids saving
    /// settings and refreshing the drive UI again.
    /// </summary>
    private void OnLanguageAutoClick(object sender, RoutedEventArgs eventArguments)
    {
        // Check for no change.
        if(languageIndex == LanguageEnum.Auto)
            return;

        SetUiLanguage(LanguageEnum.Auto);
    }

    private void OnLanguageEnglishClick(object sender, RoutedEventArgs eventArguments)
    {
        // Check for no change.
        if(languageIndex == LanguageEnum.English)
            return;

        SetUiLanguage(LanguageEnum.English);
    }

    private void OnLanguageGermanClick(object sender, RoutedEventArgs eventArguments)
    {
        // Check for no change.
        if(languageIndex == LanguageEnum.German)
            return;

        SetUiLanguage(LanguageEnum.German);
    }

    /// <summary>
    /// Event handler method for when the user wishes to configure communications.
    /// </summary>
    private void OnCommsSetupClick(object sender, RoutedEventArgs eventArguments)
    {
        // The dialog is modal and owned by the application's main window. Comms changes reach the
        // status text through the drive system's CommsTypeChanged and SerialPortChanged events.
        Comms_Setting.CommsSettingsDialog cs =
            new Comms_Setting.CommsSettingsDialog(driveSystemView)
            {
                Owner = Application.Current.MainWindow
            };
        cs.ShowDialog();
    }

    private void InstallDriversMenuItem_Click(object sender, RoutedEventArgs e)
    {
        Drivers.DriverInstallWizard di = new Drivers.DriverInstallWizard
        {
            Owner = Application.Current.MainWindow
        };
        di.ShowDialog();
    }
    
    private void SetupFireWallMenuItem_Click(object sender, RoutedEventArgs e)
    {
        SetupFireWall SFW = new SetupFireWall
        {
            Owner = Application.Current.MainWindow
        };
        SFW.ShowDialog();
    }

    /// <summary>
    /// Saves the setting immediately and flips the paired menu checks. The new value takes effect
    /// at the next start, when the constructor reads it.
    /// </summary>
    private void OnNotAutoDDFClick(object sender, RoutedEventArgs eventArguments)
    {
        // Update the DDF auto update setting in program settings.
        Properties.Settings.Default.DownloadDDFAuto = false;
        Properties.Settings.Default.Save();
        ddfAutoUpdateEnableMenuItem.IsChecked = false;
        ddfAutoUpdateDisableMenuItem.IsChecked = true;
    }

    private void OnAutoDDFClick(object sender, RoutedEventArgs eventArguments)
    {
        // Update the DDF auto update setting in program settings.
        Properties.Settings.Default.DownloadDDFAuto = true;
        Properties.Settings.Default.Save();
        ddfAutoUpdateEnableMenuItem.IsChecked = true;
        ddfAutoUpdateDisableMenuItem.IsChecked = false;
    }

    private void OnUserAgreementClick(object sender, RoutedEventArgs eventArguments)
    {
        this.ShowUserAgreementWindow(false);
    }

    private void OnThirdPartyComponentsClick(object sender, RoutedEventArgs eventArguments)
    {
        ThirdPartyLicenseWindow tp = new ThirdPartyLicenseWindow()
        {
            Owner = Application.Current.MainWindow
        };
        tp.ShowDialog();
    }

    private void OnAboutBoxClick(object sender, RoutedEventArgs eventArguments)
    {
        // The licence description is shown only when the PLC tool is available; otherwise an empty
        // string is passed.
        AboutBox ab = new AboutBox(toolSelector.PlcToolAvailable ? licenseManager.LicenseDescription : "", Version)
        {
            Owner = Application.Current.MainWindow
        };
        ab.ShowDialog();
    }

    /// <summary>
    /// Busy state shows a wait cursor, disables the menu, toolbar and drive selection, and turns
    /// off hit testing in the tool area. The idle branch reverses each of these five changes.
    /// </summary>
    private void OnProgressIndicatorStateChanged(bool isEnabled)
    {
        // Disable tool bar/menu items.
        if(isEnabled)
        {
            Cursor = Cursors.Wait;
            toolBarTray.IsEnabled = false;
            mainMenu.IsEnabled = false;
            driveSelectionControl.IsEnabled = false;
            toolAreaGrid.IsHitTestVisible = false;
        }
        else
        {
            Cursor = Cursors.Arrow;
            toolBarTray.IsEnabled = true;
            mainMenu.IsEnabled = true;
            driveSelectionControl.IsEnabled = true;
            toolAreaGrid.IsHitTestVisible = true;
        }
    }

    private void OnProgressIndicatorHideStateChanged(bool hideProgressBar)
    {
        // Hiding the bar collapses its column to zero width, and showing it restores a width of
        // 160.
        progressBarColumn.Width = hideProgressBar ? 0 : 160;
    }

    private void OnKeyDown(object sender, KeyEventArgs eventArguments)
    {
        // Notify the PLC tool of the key strokes to allow the Shift-[return] functionality to work.
        plcTool?.NotifyKeyDown(eventArguments);
    }

    #endregion

    #region Language Helper Methods

    /// <summary>
    /// An unknown or invalid culture name makes the CultureInfo constructor throw, and the code
    /// falls back to en-GB. The culture is then applied to the thread, the resources and
    /// CultureManager. After that, the drive UI, title, PLC menus, status text and monitor
    /// information are refreshed in the new language.
    /// </summary>
    private void UpdateLanguageChangeSetting(string newLanguage)
    {
        CultureInfo culture;
        try
        {
            culture = new CultureInfo(newLanguage);
        }
        catch
        {
            culture = new CultureInfo("en-GB");
        }

        // Update the resource strings to match the system current culture.
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        Language_String.Culture = culture;

        // Override all other Culture manipulators and the "System" default with the system or chose language.
        CultureManager.UICulture = culture;

        // Turn off scope file reads with new language strings
        if(driveSystemView.Mode == ViewMode.Scope)
            scopeTool.DisableReadFromDrive = true;

        // Refresh the drive UI
        driveSystemView.ForceToUpdateWindow();

        // Turn on scope file reads with new language strings
        if(driveSystemView.Mode == ViewMode.Scope)
            scopeTool.DisableReadFromDrive = false;

        // Refresh the title string
        UpdateTitle();

        // Update the PLC tool standing data menu items if required.
        plcTool?.UpdatePlcTool();

        // Update the comms connection status
        if(driveSystemView.Mode != ViewMode.PLC)
            statusTextBlock.Text = driveSystemView.CommsSettingDescription(true);
        else
            plcTool?.UpdateStatusTextBlock();

        monitorTool?.UpdateSystemInfo(Thread.CurrentThread.CurrentCulture.ToString());
    }

    /// <summary>
    /// In PLC mode the PLC tool owns the status text; otherwise it shows the drive system's comms
    /// description. The constructor and the comms change events both use this method.
    /// </summary>
    private void UpdateStatusTextBlock()
    {
        if(driveSystemView.Mode != ViewMode.PLC)
            statusTextBlock.Text = driveSystemView.CommsSettingDescription(true);
        else
            plcTool?.UpdateStatusTextBlock();
    }

    /// <summary>
    /// Looks the key up in the language resources first, then the branding resources, and finally
    /// uses the key itself as the format. A key found in neither, for example "abc", returns "abc"
    /// formatted with the arguments. string.Format still throws when the text has more placeholders
    /// than arguments.
    /// </summary>
    private string FormatString(string resourceKey, params object[] objList)
    {
        // Check that we've passed it a resource key
        if(string.IsNullOrEmpty(resourceKey))
            return "";

        // String resource manager
        var rm = new ResourceManager(typeof(Language_String));

        // attempt to fetch string from resources
        string format = "";
        try
        {
            format = rm.GetString(resourceKey);
        }
        catch
        {
            // pass, try Brand resources as well (BrandingString is a second resource)
        }

        // attempt to fetch string from branding resources if this fails
        if(string.IsNullOrEmpty(format))
        {
            rm = new ResourceManager(typeof(Branding_String));
            try
            {
                format = rm.GetString(resourceKey);
            }
            catch
            {
                // pass and use supplied resource key string itself.
            }
        }

        // use the supplied resource key string itself if resources are corrupt
        if(string.IsNullOrEmpty(format))
        {
            format = resourceKey;
        }

        return string.Format(format, objList);
    }

    /// <summary>
    /// Reads a public static property of Branding by name through reflection. A missing property
    /// throws EvaluateException, and a property whose value is not an int fails the unboxing cast
    /// with InvalidCastException.
    /// </summary>
    private int ResourceInt(string key)
    {
        // get property description matching supplied key name
        Type myType = typeof(Branding);
        PropertyInfo pi = myType.GetProperty(key);
        if(pi != null)
        {
            // return its value
            return (int)pi.GetValue(null, null);
        }

        // ah'well...
        throw new EvaluateException("Cannot find string resource: " + key);
    }

    /// <summary>
    /// Same lookup as ResourceInt, for bool properties, with the same failures on a missing name or
    /// a wrong type.
    /// </summary>
    private bool ResourceBool(string Key)
    {
        // get property description matching supplied key name
        Type myType = typeof(Branding);
        PropertyInfo pi = myType.GetProperty(Key);
        if(pi != null)
        {
            // return its value
            return (bool)pi.GetValue(null, null);
        }

        // ah'well...
        throw new EvaluateException("Cannot find bool resource: " + Key);
    }
    #endregion

    #region Notification Methods

    private static bool ShowNotification(string message, string title, Notification.NotificationButtons buttons, Notification.NotificationIcons icons)
    {
        return ShowMessageToUser(message, title, buttons, icons, null);
    }

    /// <summary>
    /// With an owner, the box runs through that window's dispatcher. Without one, it uses
    /// Application.Current.MainWindow when that is a MainWindow; otherwise isMessageShown stays
    /// false and an unowned box is shown. Any exception also falls back to an unowned box. The
    /// result is true only for OK or Yes, and false for Cancel, No or None.
    /// </summary>
    private static bool ShowMessageToUser(string message, string title, Notification.NotificationButtons buttons, Notification.NotificationIcons icons, Window screenToShowOn)
    {
        MessageBoxButton button = GetButtonType(buttons);
        MessageBoxResult res = MessageBoxResult.None;
        MessageBoxImage image = GetImageType(icons);
        bool isMessageShown = false;
        try
        {
            if(screenToShowOn != null)
            {
                screenToShowOn.Dispatcher?.Invoke(() =>
                {
                    isMessageShown = true;
                    res = MessageBox.Show(screenToShowOn, message, title, button, image);
                });
            }
            else
            {
                MainWindow mainWin;
                if((mainWin = Application.Current.MainWindow as MainWindow) != null)
                {
                    mainWin.Dispatcher?.Invoke(() =>
                    {
                        isMessageShown = true;
                        res = MessageBox.Show(mainWin, message, title, button, image);
                    });
                }
            }
            
        }
        catch 
        {
            // error when tool is trying to show messagebox
            res = MessageBox.Show(message, title, button, image);
            isMessageShown = true;
        }
        if (isMessageShown)
        {
            return res == MessageBoxResult.OK || res == MessageBoxResult.Yes;
        }
        else
        {
            // fall back to a simple non stylised message box if there is an error in the dispatcher
            res = MessageBox.Show(message, title, button, image);
            return res == MessageBoxResult.OK || res == MessageBoxResult.Yes;
        }
    }

    /// <summary>
    /// Maps notification icons onto the four message-box images. Critical, Error and Stop share
    /// Hand; Warning and Exclamation share Exclamation; Info and Information share Asterisk. An
    /// unlisted value throws ArgumentOutOfRangeException.
    /// </summary>
    private static MessageBoxImage GetImageType(Notification.NotificationIcons icons)
    {
        MessageBoxImage image;
        switch(icons)
        {
            case Notification.NotificationIcons.None:
                image = MessageBoxImage.None;
                break;
            case Notification.NotificationIcons.Critical:
                image = MessageBoxImage.Hand;
                break;
            case Notification.NotificationIcons.Question:
                image = MessageBoxImage.Question;
                break;
            case Notification.NotificationIcons.Warning:
                image = MessageBoxImage.Exclamation;
                break;
            case Notification.NotificationIcons.Info:
                image = MessageBoxImage.Asterisk;
                break;
            case Notification.NotificationIcons.Error:
                image = MessageBoxImage.Hand;
                break;
            case Notification.NotificationIcons.Stop:
                image = MessageBoxImage.Hand;
                break;
            case Notification.NotificationIcons.Exclamation:
                image = MessageBoxImage.Exclamation;
                break;
            case Notification.NotificationIcons.Information:
                image = MessageBoxImage.Asterisk;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(icons), icons, null);
        }

        return image;
    }

    /// <summary>
    /// Maps the four notification button sets one to one. Any other value throws, which also
    /// affects ShowQuestionMessage.
    /// </summary>
    private static MessageBoxButton GetButtonType(Notification.NotificationButtons buttons)
    {
        MessageBoxButton button;
        switch(buttons)
        {
            case Notification.NotificationButtons.OK:
                button = MessageBoxButton.OK;
                break;
            case Notification.NotificationButtons.OKCancel:
                button = MessageBoxButton.OKCancel;
                break;
            case Notification.NotificationButtons.YesNo:
                button = MessageBoxButton.YesNo;
                break;
            case Notification.NotificationButtons.YesNoCancel:
                button = MessageBoxButton.YesNoCancel;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(buttons), buttons, null);
        }

        return button;
    }

    /// <summary>
    /// These helpers fix the icon and buttons and delegate to ShowMessageToUser. With no screen
    /// given, they fall back to the main window or an unowned box.
    /// </summary>
    internal static bool ShowCustomMessage(string warningMessage,
        string title = "",
        Notification.NotificationButtons buttons = Notification.NotificationButtons.OK,
        Notification.NotificationIcons icon = Notification.NotificationIcons.None,
        Window screen = null)
    {
        return ShowMessageToUser(warningMessage, title, buttons, icon, screen);
    }

    internal static bool ShowErrorMessage(string errorMessage, string title = "", Window screen = null)
    {
        return ShowMessageToUser(errorMessage, title, Notification.NotificationButtons.OK, Notification.NotificationIcons.Critical, screen);
    }

    internal static bool ShowInformationMessage(string message, string title = "", Window screen = null)
    {
        return ShowMessageToUser(message, title, Notification.NotificationButtons.OK, Notification.NotificationIcons.Information, screen);
    }

    /// <summary>
    /// Unlike the other helpers, this returns the raw MessageBoxResult, so callers can tell No from
    /// Cancel in a YesNoCancel question. It does not use the dispatcher.
    /// </summary>
    internal static MessageBoxResult ShowQuestionMessage(string question, string title = "", Notification.NotificationButtons buttons = Notification.NotificationButtons.YesNo)
    {
        MessageBoxResult dialogResult;
        if(Application.Current.MainWindow != null)
            dialogResult = MessageBox.Show(Application.Current.MainWindow, question, title, GetButtonType(buttons), MessageBoxImage.Question);
        else
            dialogResult = MessageBox.Show(question, title, GetButtonType(buttons), MessageBoxImage.Question);
        return dialogResult;
    }

    /// <summary>
    /// Returns true only when the warning dialog closes with a true result.
    /// </summary>
    private bool ShowFirmwareUpgradeWarningNotification(string title, string message, string checkBoxInfo, bool showCheckBox)
    {
        FirmwareUpgradeWarningWindow fmw = new FirmwareUpgradeWarningWindow(title, message, checkBoxInfo, showCheckBox)
        {
            Owner = Application.Current.MainWindow
        };
        return fmw.ShowDialog() == true;
    }

    /// <summary>
    /// Builds a single-entry filter from the text and extension. For example, ".abc" with "Scope
    /// data files" gives "Scope data files (.abc)|*.abc". The method returns null when the dialog
    /// is cancelled, and OpenFile checks for that.
    /// </summary>
    internal static string ShowOpenFileNotification(string extension, string filterText)
    {
        OpenFileDialog dlg = new OpenFileDialog
        {
            FileName = "",
            DefaultExt = extension,
            Filter = filterText + " (" + extension + ")|*" + extension,
            Title = Language_String.GenericSelectAFile
        };

        string selectedFile = null;

        bool? result = dlg.ShowDialog();
        if(result == true)
        {
            selectedFile = dlg.FileName;
        }

        return selectedFile;
    }

    #endregion
    #region Drag and Drop Event handlers

    /// <summary>
    /// Non-file data gets no drop effect, so the cursor shows a drop is refused. File drops keep
    /// the default effect.
    /// </summary>
    private void OnDragEnter(object sender, DragEventArgs eventArguments)
    {
        if(eventArguments.Data.GetDataPresent(DataFormats.FileDrop) == false)
        {
            eventArguments.Effects = DragDropEffects.None;
        }
    }

    /// <summary>
    /// Only the first of several dropped files is opened. Any exception shows the generic load
    /// failure without the exception text, unlike OpenFile.
    /// </summary>
    private void OnDrop(object sender, DragEventArgs eventArguments)
    {
        try
        {
            if(eventArguments.Data.GetDataPresent(DataFormats.FileDrop) == false)
            {
                return;
            }

            // Give the main window the focus - drag-n-drop does not do this for us!
            Activate();

            // Process dropped file(s)
            var paths = (string[])eventArguments.Data.GetData(DataFormats.FileDrop);
            if(paths != null)
            {
                // Process the first dropped file only
                DropFile(paths[0]);
            }
        }
        catch
        {
            ShowErrorMessage(Language_String.failLoadFile);
        }
    }

    #endregion
    #region Power Status events

    /// <summary>
    /// Only resume events act. The layout update is queued with BeginInvoke, so the system event
    /// thread does not wait for the UI.
    /// </summary>
    private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        if(e.Mode != PowerModes.Resume)
            return;

        // Using begin invoke instead of invoke: we don't need to wait here
        Dispatcher?.BeginInvoke(new Action(UpdateLayout));
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Path.GetExtension includes the leading dot and == compares ordinally, so only an exact,
    /// case-matching extension is routed; a file with no match is ignored without a message.
    /// Selection is set before the file is handed over, so the window switches to that tool, unlike
    /// the EndsWith match used for launch files.
    /// </summary>
    private void DropFile(string filePath)
    {
        // Drag-n-drop dosn't seem to like "Select Case"!
        string extension = Path.GetExtension(filePath);
        if(toolSelector.ParameterToolAvailable && extension == Branding_String.parameterFileExtension)
        {
            toolSelector.Selection = Tools.Parameter;
            parameterTool.DropFile(filePath);
        }
        else if (toolSelector.ParameterToolAvailable && extension == Branding_String.projectParameterFileExtension)
        {
            toolSelector.Selection = Tools.Parameter;
            parameterTool.DropProjectFile(filePath);
        }
        else if(toolSelector.PlcToolAvailable && extension == Branding_String.plcProgramFileExtension)
        {
            toolSelector.Selection = Tools.Plc;
            plcTool.DropFile(filePath);
        }        
        else if(toolSelector.ScopeToolAvailable && extension == Branding_String.scopeFileExtension)
        {
            toolSelector.Selection = Tools.Scope;
            scopeTool.DropFile(filePath);
        }
        else if(toolSelector.ScopeToolAvailable && extension == Branding_String.scopeSettingFileExtension)
        {
            toolSelector.Selection = Tools.Scope;
            scopeTool.DropConfigFile(filePath);
        }
    }

    /// <summary>
    /// Asks for a file of the given extension and opens it as a dropped one; a failure is shown
    /// with its reason.
    /// </summary>
    private void OpenFile(string extension, string filterText)
    {
        // Does nothing when the dialog is cancelled. Errors from DropFile are shown with the
        // exception message appended to the load failure text.
        string filePath = ShowOpenFileNotification(extension, filterText);
        if(filePath == null)
            return;

        try
        {
            DropFile(filePath);
        }
        catch(Exception exception)
        {
            ShowErrorMessage(Language_String.failLoadFile + " " + exception.Message);
        }
    }

    /// <summary>
    /// At startup the window is shown without an owner, because the main window is not displayed
    /// yet. Result 0 records the running assembly version as agreed, 1 calls Shutdown, and 2 calls
    /// Shutdown only at startup. Any other result leaves the settings unchanged.
    /// </summary>
    private void ShowUserAgreementWindow(bool callAtStartup)
    {
        LicenseWindow lw = new LicenseWindow(Branding_String.licenseAgreement);
        if(!callAtStartup)
            lw.Owner = Application.Current.MainWindow;

        lw.ShowDialog();

        if(lw.LicenseDialogResult == 0)
        {
            // Set the license as agreed match in settings to match the tool version.
            Properties.Settings.Default.LicenseVersionAgreed = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Properties.Settings.Default.Save();
        }
        else if(lw.LicenseDialogResult == 1)
        {
            // User chose to close the application.
            Application.Current.Shutdown();
            return;
        }
        else if(lw.LicenseDialogResult == 2 && callAtStartup)
        {
            // Close the application.
            Application.Current.Shutdown();
            return;
        }

        return;
    }
}

#endregion
}
