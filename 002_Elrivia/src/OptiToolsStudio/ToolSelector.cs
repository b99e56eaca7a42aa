namespace Elrivia.OptiToolsStudio
{
    /// <summary>
    /// Holds which tools are available and which one is selected.
    /// </summary>
    public class ToolSelector
    {
        public delegate void SelectionChangedEventHandler(Tools selection);

        private Tools selection = Tools.None;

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
