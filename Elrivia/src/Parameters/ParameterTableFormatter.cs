using System;
using System.Collections.Generic;
using System.Globalization;
using DriveSupport;
using Elrivia.OptiToolsStudio;

namespace Elrivia.Parameters
{
    /// <summary>
    /// Formats the parameters of a table as display rows in the current culture.
    /// </summary>
    public static class ParameterTableFormatter
    {
        /// <summary>
        /// Reports the building of the display rows.
        /// </summary>
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// The display rows of the table's parameters.
        /// </summary>
        public static List<Row> Format(ParameterTableView table)
        {
            var rows = new List<Row>();
            ProgressIndicator.IsEnabled = true;
            ProgressIndicator.Message = "Showing the parameters of " + table.DriveView.Description.DriveType;
            ProgressIndicator.Maximum = table.Parameters.Count;
            try
            {
                foreach (DriveParameter parameter in table.Parameters)
                {
                    rows.Add(new Row(table, parameter));
                    ProgressIndicator.Current = rows.Count;
                }
            }
            finally
            {
                ProgressIndicator.IsEnabled = false;
            }

            return rows;
        }

        private static string FormatValue(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// One parameter as shown in the table; its Value is edited as text.
        /// </summary>
        public class Row
        {
            private readonly ParameterTableView table;
            private readonly DriveParameter parameter;

            public Row(ParameterTableView table, DriveParameter parameter)
            {
                this.table = table;
                this.parameter = parameter;
            }

            public int Number => parameter.Number;
            public string Name => parameter.Name;
            public string Units => parameter.Units;
            public string Minimum => FormatValue(parameter.Minimum);
            public string Maximum => FormatValue(parameter.Maximum);
            public string Default => FormatValue(parameter.Default);

            /// <summary>
            /// The value; a text that is no number or is out of range raises an exception and
            /// leaves the value unchanged.
            /// </summary>
            public string Value
            {
                get { return FormatValue(parameter.Value); }
                set
                {
                    double newValue;
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out newValue))
                    {
                        throw new FormatException("'" + value + "' is not a number.");
                    }

                    ParameterTableView.CheckRange(parameter, newValue);
                    if (newValue != parameter.Value)
                    {
                        parameter.Value = newValue;
                        table.IsModified = true;
                    }
                }
            }
        }
    }
}
