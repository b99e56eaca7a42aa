/*
 * A dialog that clears stored parameter sets on an Optistick or formats it, over BLE or NFC. The
 * user picks Erase or Format with radio buttons and, for Erase, ticks the drive sets (E, P, V) and
 * PLC data to clear; handlers copy these choices into fields and then call SetupGuiState, which
 * decides whether OK is enabled. On OK, the BLE path sends one numeric command built by
 * GetCommandValue, while the NFC path passes the four flags directly. The window disables itself
 * for the whole operation and re-enables on every path that does not close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio.Resources.StringResources;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;

namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Interaction logic for OptistickEraseParameters.xaml
    /// </summary>
    internal partial class OptistickEraseParameters : Window
    {
        private readonly DriveSystemView driveSystem;
        private readonly bool isBle;
        /// <summary>
        /// Starts as Erase in the constructor and is changed only by the radio-button handler; it
        /// drives both the GUI state and the command value.
        /// </summary>
        private CommandSelectionEnum cmdSelection;

        /// <summary>
        /// Mirrors of the four check boxes, refreshed together in CheckButton_OnChecked so
        /// SetupGuiState and GetCommandValue read the same state without touching the controls.
        /// </summary>
        private bool isEDriveChecked;
        private bool isPDriveChecked;
        private bool isPlcChecked;
        private bool isVDriveChecked;

        internal OptistickEraseParameters(DriveSystemView dSystem, bool isBle)
        {
            driveSystem = dSystem;
            this.isBle = isBle;
            // InitializeComponent must run before SetupStrings and ConfigureGuiToBranding, which
            // write to named controls it creates.
            InitializeComponent();

            SetupStrings();

            cmdSelection = CommandSelectionEnum.Erase;
            // All check-box flags are still false here, so in Erase mode the OK button starts
            // disabled until a box is ticked.
            SetupGuiState();
            ConfigureGuiToBranding();
        }

      
        private void SetupStrings()
        {
            Title = string.Format(Strings.EraseOptistickSmartTitle, BrandingStrings.optiStickBLEMenuName);

            OptistickSelectionGroup.Header = string.Format(
                Strings.EraseOptistickSmart_EraseGroupTitle,
                BrandingStrings.optiStickBLEMenuName);

            FormatInfo.Text = string.Format(
                Strings.EraseOptistickSmart_FormatInfo,
                BrandingStrings.optiStickBLEMenuName);
        }

        private void RadioButtonSelection_OnChecked(object sender, RoutedEventArgs e)
        {
            // Unchecked events are ignored; only the newly checked button sets the mode.
            if (!(sender is RadioButton rButton) || rButton.IsChecked != true)
            {
                return;
            }

            switch (rButton.Name)
            {
                case "FormatRadioButton":
                    cmdSelection = CommandSelectionEnum.Format;
                    break;

                case "EraseRadioButton":
                    cmdSelection = CommandSelectionEnum.Erase;
                    break;

                default:
                    cmdSelection = CommandSelectionEnum.NoneSelected;
                    break;
            }

            SetupGuiState();
        }

        private void SetupGuiState()
        {
            // Handlers can run while InitializeComponent is still building the window, when these
            // controls may not yet be assigned.
            if (OptistickSelectionGroup == null || OkButton == null)
            {
                return;
            }

            switch (cmdSelection)
            {
                case CommandSelectionEnum.Erase:
                    // Erase needs at least one target ticked; Format ignores the targets, so their
                    // group is disabled and OK is always allowed.
                    OkButton.IsEnabled = isEDriveChecked
                                      || isPDriveChecked
                                      || isVDriveChecked
                                      || isPlcChecked;
                    OptistickSelectionGroup.IsEnabled = true;
                    break;

                case CommandSelectionEnum.Format:
                    OkButton.IsEnabled = true;
                    OptistickSelectionGroup.IsEnabled = false;
                    break;

                default:
                    OkButton.IsEnabled = false;
                    break;
            }
        }

        private void ConfigureGuiToBranding()
        {
            PlcCheckBox.Visibility = Branding.enablePlcTool
                ? Visibility.Visible
                : Visibility.Collapsed;

            // Format is offered only over BLE, because the NFC path below only erases by flags.
            FormatRadioButton.IsEnabled = isBle;
        }

        private void CheckButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // All four boxes are re-read whichever one raised the event, so the flags always match
            // the controls.
            isEDriveChecked = EDriveCheckBox.IsChecked == true;
            isPDriveChecked = PDriveCheckBox.IsChecked == true;
            isVDriveChecked = VDriveCheckBox.IsChecked == true;
            isPlcChecked = PlcCheckBox.IsChecked == true;

            SetupGuiState();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Disabling the whole window blocks a second click while the operation or a message
            // box is pending.
            IsEnabled = false;

            // Ask confirmation for format command
            //  because it will format to factory state
            if (cmdSelection == CommandSelectionEnum.Format &&
                MainWindow.ShowQuestionMessage(
                    string.Format(Strings.EraseOptistickSmart_FormatQuestion,
                        BrandingStrings.optiStickBLEMenuName)) != MessageBoxResult.Yes)
            {
                IsEnabled = true;
                return;
            }

            try
            {
                bool success;
                if (isBle)
                {
                    // A locked stick is left alone.
                    if (driveSystem.SelectedDrive.Drive.DriveSupport.comms.IsOperationAllowed() == false &&
                        driveSystem.SelectedDrive.Drive.DriveSupport.BLEStickLocked())
                    {
                        MainWindow.ShowInformationMessage(
                            string.Format(Strings.OptionOptistickLocked, BrandingStrings.optiStickBLEMenuName));
                        IsEnabled = true;
                        return;
                    }

                    success = driveSystem.EraseParametersOrFormatOptistick(GetCommandValue());

                    // Disconnect device when in factory state
                    if (success && cmdSelection == CommandSelectionEnum.Format)
                    {
                        driveSystem.BLEDisconnectDevice();
                    }
                }
                else
                {
                    success = driveSystem.EraseOptistickViaNfc(
                        isEDriveChecked,
                        isPDriveChecked,
                        isVDriveChecked,
                        isPlcChecked);

                    // A false NFC result re-enables the window and returns without the failure
                    // message shown below.
                    if (!success)
                    {
                        IsEnabled = true;
                        return;
                    }
                }


                if (success)
                {
                    MainWindow.ShowInformationMessage(
                        string.Format(Strings.EraseOptistickSmart_EraseSuccess, BrandingStrings.optiStickBLEMenuName));
                    Close();
                    return;
                }
            }
            catch
            {
                // ignored
            }

            MainWindow.ShowErrorMessage(
                string.Format(Strings.EraseOptistickSmart_EraseFail,
                    BrandingStrings.optiStickBLEMenuName));
            IsEnabled = true;
        }

        /// <summary>
        /// Erase builds a bit mask, one bit per ticked target: E-drive 1, P-drive 2, V-drive 4, PLC
        /// 8; with E-drive and PLC ticked the value is 1 + 8 = 9, and with all four it is 15.
        /// Format sends 32768, the top bit of the ushort, with no target bits; NoneSelected yields
        /// 0.
        /// </summary>
        private ushort GetCommandValue()
        {
            var commandValue = (ushort) 0;

            switch (cmdSelection)
            {
                case CommandSelectionEnum.Erase:
                    if (isEDriveChecked)
                    {
                        commandValue = (ushort) (commandValue + 1);
                    }

                    if (isPDriveChecked)
                    {
                        commandValue = (ushort) (commandValue + 2);
                    }

                    if (isVDriveChecked)
                    {
                        commandValue = (ushort) (commandValue + 4);
                    }

                    if (isPlcChecked)
                    {
                        commandValue = (ushort) (commandValue + 8);
                    }

                    break;

                case CommandSelectionEnum.Format:
                    commandValue = 32768;
                    break;

                case CommandSelectionEnum.NoneSelected:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return commandValue;
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Nested type: CommandSelectionEnum

        private enum CommandSelectionEnum
        {
            Erase = 0,
            Format = 1,
            NoneSelected = 2
        }

        #endregion
    }
}
