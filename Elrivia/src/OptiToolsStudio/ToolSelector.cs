namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Holds which tools are available and which one is selected.
    /// </summary>
    public class ToolSelector
    {
        public delegate void SelectionChangedEventHandler(Tools selection);

        // The parameter tool is the fallback when a launch file fails to load before any selection.
        private Tools selection = Tools.Parameter;

        /// <summary>
        /// Raised when Selection changes to a different tool.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        public bool ParameterToolAvailable { get; set; }
        public bool PlcToolAvailable { get; set; }
        public bool ScopeToolAvailable { get; set; }
        public bool MonitorToolAvailable { get; set; }

        /// <summary>
        /// The selected tool.
        /// </summary>
        public Tools Selection
        {
            get { return selection; }
            set
            {
                if (value == selection)
                {
                    return;
                }

                selection = value;
                SelectionChanged?.Invoke(selection);
            }
        }
    }
}
