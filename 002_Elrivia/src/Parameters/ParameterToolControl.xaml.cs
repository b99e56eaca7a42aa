using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Elrivia.OptiToolsStudio;
using Elrivia.Utilities;
using Microsoft.Win32;
using Branding_String = Elrivia.OptiToolsStudio.Resources.Branding_Resources.BrandingStrings;
using Language_String = Elrivia.OptiToolsStudio.Resources.StringResources.Strings;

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
        private bool isProject;

        public ParameterToolControl(ToolBar parameterToolBar, DriveSystemView driveSystemView, LicenseMenuManager licenseManager)
        {
            InitializeComponent();
            this.parameterToolBar = parameterToolBar;
            this.driveSystemView = driveSystemView;

            // The tool bar and its buttons belong to the main window.
            ((Button)parameterToolBar.FindName("parameterLoadButton")).Click += OnLoadClick;
            ((Button)parameterToolBar.FindName("parameterSaveButton")).Click += OnSaveClick;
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
            if (table == null)
            {
                throw new ParameterFileAccessException("No drive is selected.");
            }

            table.Load(fileName);
            SetSourceFile(fileName, false);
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
            SetSourceFile(fileName, true);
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

        private void SetSourceFile(string filePath, bool project)
        {
            sourceFilePath = filePath;
            isProject = project;
            ShowDrive(driveSystemView.SelectedDrive);
            SourceFileNameChanged?.Invoke(SourceFileName);
        }

        private void OnLoadClick(object sender, RoutedEventArgs e)
        {
            if (!CanClose())
            {
                return;
            }

            string fileName = MainWindow.ShowOpenFileNotification(Branding_String.parameterFileExtension, "Parameter files");
            if (fileName == null)
            {
                return;
            }

            try
            {
                Initialise(fileName);
            }
            catch (ParameterFileAccessException exception)
            {
                MainWindow.ShowErrorMessage(Language_String.failLoadFile + "\n" + exception.Message);
            }
        }

        /// <summary>
        /// Saves to the file last loaded or saved; without one the user names a parameter file.
        /// </summary>
        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (table == null)
            {
                return;
            }

            string fileName = sourceFilePath;
            if (fileName == "")
            {
                string extension = Branding_String.parameterFileExtension;
                var dialog = new SaveFileDialog { DefaultExt = extension, Filter = "Parameter files (" + extension + ")|*" + extension };
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                fileName = dialog.FileName;
            }

            try
            {
                if (isProject)
                {
                    ParameterTableView.SaveProject(fileName, driveSystemView.Drives.Select(TableOf).ToList());
                }
                else
                {
                    table.Save(fileName);
                }

                SetSourceFile(fileName, isProject);
            }
            catch (ParameterFileAccessException exception)
            {
                MainWindow.ShowErrorMessage(exception.Message);
            }
        }
    }
}
