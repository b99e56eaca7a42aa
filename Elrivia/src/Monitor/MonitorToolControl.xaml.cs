/*
 * Keeps a list of the selected drive's monitored values up to date. A one-second timer runs only
 * while the control is visible, and each tick calls ShowValues, as do a change of selected drive
 * and a change of culture. ShowValues either fills the list from the newest logged sample or
 * clears it and shows the reason in the message text block passed in by the owner.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Elrivia.OptiToolsStudio;

namespace Elrivia.Monitor
{
    /// <summary>
    /// The monitor tool: while shown, reads the monitored values of the selected drive every
    /// second; when there are none it says why in the message text block it is given.
    /// </summary>
    public partial class MonitorToolControl : UserControl
    {
        private readonly DriveSystemView driveSystemView;
        private readonly TextBlock monitorMessageTextBlock;
        private readonly DispatcherTimer readTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private CultureInfo culture = CultureInfo.CurrentCulture;

        public MonitorToolControl(DriveSystemView driveSystemView, TextBlock monitorMessageTextBlock)
        {
            InitializeComponent();
            this.driveSystemView = driveSystemView;
            this.monitorMessageTextBlock = monitorMessageTextBlock;
            readTimer.Tick += (sender, e) => ShowValues();
            // A drive change redraws at once, even while the control is hidden and the timer is
            // stopped.
            driveSystemView.SelectedDriveChanged += drive => ShowValues();
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Shows the values in the notation of the given culture.
        /// </summary>
        public void UpdateSystemInfo(string cultureName)
        {
            // An unknown culture name throws here, leaving the previous culture in use.
            culture = new CultureInfo(cultureName);
            ShowValues();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Queued, so the message is shown after the main window has laid out the monitor.
                Dispatcher.BeginInvoke(new Action(ShowValues));
                readTimer.Start();
            }
            else
            {
                readTimer.Stop();
            }
        }

        private void ShowValues()
        {
            DriveView drive = driveSystemView.SelectedDrive;
            List<double[]> samples = null;
            string message = "";
            // The checks run in order, and the first one that fails sets the message.
            if (drive == null)
            {
                message = "No drive is selected.";
            }
            else if (!driveSystemView.IsOnline)
            {
                message = "No drive is connected: values are monitored on a connected drive only.";
            }
            else if (!drive.Drive.DriveSupport.ReadLoggedData(drive.Drive, drive.Drive.ScopeItemList, out samples) || samples.Count == 0)
            {
                message = "The drive returned no values.";
            }

            monitorMessageTextBlock.Text = message;
            monitorMessageTextBlock.Visibility = message == "" ? Visibility.Collapsed : Visibility.Visible;
            if (message != "")
            {
                // Clearing the list keeps values from an earlier read from being shown beside the
                // message.
                valuesListView.ItemsSource = null;
                return;
            }

            double[] latest = samples[samples.Count - 1];
            // Scope items and values are paired by index; with three items and a latest row of two
            // values, the third item shows an empty value.
            valuesListView.ItemsSource = drive.Drive.ScopeItemList.Select((item, index) => new
            {
                item.Name,
                Value = index < latest.Length ? latest[index].ToString(culture) : "",
                item.Units
            }).ToList();
        }
    }
}
