using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio;
using Elrivia.OptiToolsStudio.Resources.Branding_Resources;
using Elrivia.Utilities;
using Microsoft.Win32;

namespace Elrivia.Parameters
{
    /// <summary>
    /// The parameter tool: shows the parameter table of the selected drive, and loads and saves
    /// parameter and project files.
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
        /// Raised when another file is loaded or saved.
        /// </summary>
        public event SourceFileNameChangedEventHandler SourceFileNameChanged;

        /// <summary>
        /// The name of the file last loaded or saved; "" when none.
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
            SelectedTable.Load(fileName);
            SetSourceFile(fileName);
        }

        /// <summary>
        /// Saves the values to the file last loaded or saved, all drives when it is a project file;
        /// with none, to a parameter file the user names. A failure is shown.
        /// </summary>
        public void Save()
        {
            string filePath = sourceFilePath;
            if (filePath == "")
            {
                var dialog = new SaveFileDialog { Filter = string.Format("*{0}|*{0}", BrandingStrings.parameterFileExtension) };
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                filePath = dialog.FileName;
            }

            try
            {
                if (filePath.EndsWith(BrandingStrings.projectParameterFileExtension))
                {
                    ParameterTableView.SaveProject(filePath, driveSystemView.Drives.Select(TableOf).ToList());
                }
                else
                {
                    SelectedTable.Save(filePath);
                }
            }
            catch (ParameterFileAccessException exception)
            {
                MainWindow.ShowErrorMessage(exception.Message);
                return;
            }

            SetSourceFile(filePath);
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

        private ParameterTableView SelectedTable => table ?? throw new ParameterFileAccessException("No drive is selected.");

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
