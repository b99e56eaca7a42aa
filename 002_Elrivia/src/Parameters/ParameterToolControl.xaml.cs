using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio;
using Elrivia.Utilities;

namespace Elrivia.Parameters
{
    /// <summary>
    /// The parameter tool: shows the parameter table of the selected drive, and loads parameter and
    /// project files.
    /// </summary>
    public partial class ParameterToolControl : UserControl
    {
        public delegate void SourceFileNameChangedEventHandler(string name);

        private readonly ToolBar parameterToolBar;
        private readonly DriveSystemView driveSystemView;
        private readonly Dictionary<DriveView, ParameterTableView> tables = new Dictionary<DriveView, ParameterTableView>();
        private ParameterTableView table;
        private string sourceFilePath = "";

        public ParameterToolControl(ToolBar parameterToolBar, DriveSystemView driveSystemView, LicenseMenuManager licenseManager)
        {
            InitializeComponent();
            this.parameterToolBar = parameterToolBar;
            this.driveSystemView = driveSystemView;

            driveSystemView.SelectedDriveChanged += ShowDrive;
            ShowDrive(driveSystemView.SelectedDrive);
            Deactivate();
        }

        /// <summary>
        /// Raised when another file is loaded.
        /// </summary>
        public event SourceFileNameChangedEventHandler SourceFileNameChanged;

        /// <summary>
        /// The name of the file last loaded; "" when none.
        /// </summary>
        public string SourceFileName => Path.GetFileName(sourceFilePath);

        /// <summary>
        /// Shows the tool bar and the current parameter values.
        /// </summary>
        public void Activate()
        {
            parameterToolBar.Visibility = Visibility.Visible;
            ShowDrive(driveSystemView.SelectedDrive);
        }

        /// <summary>
        /// Hides the tool bar.
        /// </summary>
        public void Deactivate()
        {
            parameterToolBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// True when no parameter changes are unsaved, or the user agrees to lose them.
        /// </summary>
        public bool CanClose()
        {
            return !tables.Values.Any(t => t.IsModified) ||
                   MainWindow.ShowQuestionMessage("The parameters have unsaved changes. Discard them?") == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Loads a parameter file into the selected drive's table.
        /// </summary>
        public void Initialise(string fileName)
        {
            if (table == null)
            {
                throw new ParameterFileAccessException("No drive is selected.");
            }

            table.Load(fileName);
            SetSourceFile(fileName);
        }

        /// <summary>
        /// Loads a dropped parameter file, unless the user keeps unsaved changes.
        /// </summary>
        public void DropFile(string filePath)
        {
            if (CanClose())
            {
                Initialise(filePath);
            }
        }

        /// <summary>
        /// Loads a project file into the tables of the drives.
        /// </summary>
        public void InitialiseProject(string fileName)
        {
            ParameterTableView.LoadProject(fileName, driveSystemView.Drives.Select(TableOf).ToList());
            SetSourceFile(fileName);
        }

        /// <summary>
        /// Loads a dropped project file, unless the user keeps unsaved changes.
        /// </summary>
        public void DropProjectFile(string filePath)
        {
            if (CanClose())
            {
                InitialiseProject(filePath);
            }
        }

        private ParameterTableView TableOf(DriveView drive)
        {
            if (!tables.TryGetValue(drive, out ParameterTableView driveTable))
            {
                driveTable = new ParameterTableView(drive);
                tables[drive] = driveTable;
            }

            return driveTable;
        }

        private void ShowDrive(DriveView drive)
        {
            // Tables of drives no longer in the drive system are dropped.
            foreach (DriveView oldDrive in tables.Keys.Except(driveSystemView.Drives).ToList())
            {
                tables.Remove(oldDrive);
            }

            table = drive == null ? null : TableOf(drive);
            parameterDataGrid.ItemsSource = table == null ? null : ParameterTableFormatter.Format(table);
        }

        private void SetSourceFile(string filePath)
        {
            sourceFilePath = filePath;
            ShowDrive(driveSystemView.SelectedDrive);
            SourceFileNameChanged?.Invoke(SourceFileName);
        }
    }
}
