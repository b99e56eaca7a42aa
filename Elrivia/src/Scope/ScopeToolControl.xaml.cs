using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using DriveSupport;
using Elrivia.OptiToolsStudio;
using Elrivia.Utilities;
using Elrivia.Xml;
using Language_String = Elrivia.OptiToolsStudio.Resources.StringResources.Strings;

namespace Elrivia.Scope
{
    /// <summary>
    /// The scope tool: shows the scope views of a drive with the samples read from the drive or
    /// loaded from a scope data file.
    /// </summary>
    /// <remarks>
    /// Scope data file: &lt;ScopeData DriveType="..."&gt; with one &lt;Channel Item="..."/&gt; per
    /// scope channel, then one &lt;Sample&gt; per row holding one &lt;Value&gt; per channel.
    /// Scope settings file: &lt;ScopeSettings DriveType="..."&gt; with the same Channel elements
    /// and a &lt;TriggerLevel&gt;.
    /// </remarks>
    public partial class ScopeToolControl : UserControl
    {
        public delegate void SourceFileNameChangedEventHandler(string name);

        private readonly DriveSystemView driveSystemView;
        private readonly ToolBar scopeToolBar;
        private readonly DispatcherTimer readTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private ScopeViews scopeViews;
        private bool isActive;
        private bool initialiseRequest;
        private string initialiseFilePath;
        private bool disableChannelOffsetUpdate;
        private bool disableReadFromDrive;
        private bool newTriggerLevel;
        private double triggerLevel;

        public ScopeToolControl(DriveSystemView driveSystemView)
        {
            InitializeComponent();
            this.driveSystemView = driveSystemView;
            readTimer.Tick += OnReadTimerTick;

            // The scope tool bar belongs to the main window.
            scopeToolBar = ((MainWindow)Application.Current.MainWindow).scopeToolBar;
        }

        /// <summary>
        /// Reports the loading of scope data files.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// Show the given views of the online drive and read its logged samples.
        /// </summary>
        public ScopeViews ScopeViews
        {
            set
            {
                ShowViews(value);
                ReadFromDrive();
                readTimer.Start();
            }
        }

        /// <summary>
        /// Keep the channel offsets at the next plot.
        /// </summary>
        public bool DisableChannelOffsetUpdate
        {
            set { disableChannelOffsetUpdate = value; }
        }

        /// <summary>
        /// Suspend the reads from the drive.
        /// </summary>
        public bool DisableReadFromDrive
        {
            set { disableReadFromDrive = value; }
        }

        /// <summary>
        /// Apply SetTriggerLevel at the next read from the drive.
        /// </summary>
        public bool NewTriggerLevel
        {
            set { newTriggerLevel = value; }
        }

        /// <summary>
        /// The trigger level applied when NewTriggerLevel is set.
        /// </summary>
        public double SetTriggerLevel
        {
            set { triggerLevel = value; }
        }

        /// <summary>
        /// Load InitialiseFilePath as scope data file once the tool is active.
        /// </summary>
        public bool InitialiseRequest
        {
            set { initialiseRequest = value; }
        }

        /// <summary>
        /// The scope data file loaded on InitialiseRequest.
        /// </summary>
        public string InitialiseFilePath
        {
            set
            {
                initialiseFilePath = value;
                LoadInitialFile();
            }
        }

        /// <summary>
        /// The name of the scope data file shown, "" if none.
        /// </summary>
        public string SourceFileName { get; private set; } = "";

        /// <summary>
        /// Raised when another scope data file is shown.
        /// </summary>
        public event SourceFileNameChangedEventHandler SourceFileNameChanged;

        /// <summary>
        /// Show the scope tool bar and load a requested file.
        /// </summary>
        public void Activate()
        {
            isActive = true;
            scopeToolBar.Visibility = Visibility.Visible;
            LoadInitialFile();
        }

        /// <summary>
        /// Hide the scope tool bar and stop reading from the drive.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            scopeToolBar.Visibility = Visibility.Collapsed;
            readTimer.Stop();
        }

        /// <summary>
        /// Stop reading from the drive as the main window closes.
        /// </summary>
        public void CloseWindow()
        {
            readTimer.Stop();
        }

        /// <summary>
        /// Load a scope data file and show its samples. Offline the views are those of the drive
        /// type the file names, which becomes the scope drive. A refused file changes no view.
        /// </summary>
        public void DropFile(string filePath)
        {
            XmlNode root = LoadRoot(filePath, "ScopeData");
            List<double[]> samples = new List<double[]>();
            try
            {
                int channels = NodeReader.GetMultipleChildNodes(root, "Channel").Count;
                List<XmlNode> sampleNodes = NodeReader.GetMultipleChildNodes(root, "Sample");
                ProgressIndicator.IsEnabled = true;
                ProgressIndicator.Message = System.IO.Path.GetFileName(filePath);
                ProgressIndicator.Maximum = sampleNodes.Count;
                foreach(XmlNode sampleNode in sampleNodes)
                {
                    double[] values = NodeReader.GetMultipleChildNodes(sampleNode, "Value").Select(ReadNumber).ToArray();
                    if(values.Length != channels)
                        throw new ScopeFileAccessException("Sample " + samples.Count + " does not hold one value per channel");
                    samples.Add(values);
                    if(samples.Count % 100 == 0)
                        ProgressIndicator.Current = samples.Count;
                }
                SelectChannels(root).LoggingController.Samples = samples;
            }
            catch(NodeReader.Exception exception)
            {
                throw new ScopeFileAccessException(exception.Message);
            }
            finally
            {
                ProgressIndicator.IsEnabled = false;
            }

            // The file's samples stay shown: no more reads from the drive replace them.
            readTimer.Stop();
            Show();
            SourceFileName = System.IO.Path.GetFileName(filePath);
            SourceFileNameChanged?.Invoke(SourceFileName);
        }

        /// <summary>
        /// Load a scope settings file: the channel items and the trigger level.
        /// </summary>
        public void DropConfigFile(string filePath)
        {
            XmlNode root = LoadRoot(filePath, "ScopeSettings");
            try
            {
                double level = ReadNumber(NodeReader.GetMandatorySingleChildNode(root, "TriggerLevel"));
                SelectChannels(root).LoggingControllerView.TriggerLevel = level;
            }
            catch(NodeReader.Exception exception)
            {
                throw new ScopeFileAccessException(exception.Message);
            }
            Show();
        }

        private static XmlNode LoadRoot(string filePath, string rootName)
        {
            try
            {
                return NodeReader.GetMandatorySingleChildNode(File.LoadDocument(filePath), rootName);
            }
            catch(Exception exception)
            {
                throw new ScopeFileAccessException(exception.Message);
            }
        }

        /// <summary>
        /// The number a node holds; scope files are written in the invariant culture.
        /// </summary>
        private static double ReadNumber(XmlNode node)
        {
            string text = NodeReader.GetStringFromNode(node);
            if(!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw new ScopeFileAccessException("<" + node.Name + "> holds no number: " + text);
            return value;
        }

        /// <summary>
        /// Offline, show the views of the drive type the file names; then select the file's
        /// channel items on the views shown. The views are changed only when every item is known.
        /// </summary>
        private ScopeViews SelectChannels(XmlNode root)
        {
            ScopeViews views = scopeViews;
            if(!driveSystemView.IsOnline)
            {
                string driveType = NodeReader.GetStringAttribute(root, "DriveType");
                DriveView scopeDrive = driveSystemView.SelectScopeDrive(driveType);
                if(scopeDrive == null)
                    throw new ScopeFileAccessException("No drive definition for drive type " + driveType);
                views = scopeDrive.ScopeViews;
            }

            List<XmlNode> channelNodes = NodeReader.GetMultipleChildNodes(root, "Channel");
            if(views == null || channelNodes.Count != views.LoggingController.Channels.Length)
                throw new ScopeFileAccessException("The file does not name one item per scope channel");
            LoggableItem[] items = new LoggableItem[channelNodes.Count];
            for(int channel = 0; channel < channelNodes.Count; channel++)
            {
                string itemName = NodeReader.GetStringAttribute(channelNodes[channel], "Item");
                items[channel] = views.LoggableItemList.Find(loggableItem => loggableItem.Name == itemName);
                if(items[channel] == null)
                    throw new ScopeFileAccessException("The drive cannot log " + itemName);
            }

            ShowViews(views);
            for(int channel = 0; channel < items.Length; channel++)
                views.LoggingControllerView.SelectChannel(channel, items[channel]);
            return views;
        }

        private void ShowViews(ScopeViews views)
        {
            if(scopeViews != null)
                scopeViews.LoggingControllerView.TriggerLevelChanged -= Show;
            scopeViews = views;
            scopeViews.LoggingControllerView.TriggerLevelChanged += Show;
            scopeViewHost.Content = views.ScopeView;
            miniScopeViewHost.Content = views.MiniScopeView;
            loggingControllerViewHost.Content = views.LoggingControllerView;
        }

        /// <summary>
        /// Plot the displayed samples and the whole record of the views shown.
        /// </summary>
        private void Show()
        {
            LoggingController controller = scopeViews.LoggingController;
            scopeViews.ScopeView.Plot(controller.DisplayedSamples, !disableChannelOffsetUpdate);
            scopeViews.MiniScopeView.ShowRecord(controller.Samples, controller.TriggerIndex);
            disableChannelOffsetUpdate = false;
        }

        private void ReadFromDrive()
        {
            if(disableReadFromDrive)
                return;
            if(newTriggerLevel)
            {
                scopeViews.LoggingControllerView.TriggerLevel = triggerLevel;
                newTriggerLevel = false;
            }
            if(scopeViews.LoggingController.ReadFromDrive())
                Show();
        }

        private void LoadInitialFile()
        {
            if(!isActive || !initialiseRequest)
                return;
            initialiseRequest = false;
            // The launch path in MainWindow has no catch of its own.
            try
            {
                DropFile(initialiseFilePath);
            }
            catch(ScopeFileAccessException)
            {
                MainWindow.ShowErrorMessage(Language_String.failLoadFile);
            }
        }

        private void OnReadTimerTick(object sender, EventArgs eventArguments)
        {
            ReadFromDrive();
        }
    }
}
