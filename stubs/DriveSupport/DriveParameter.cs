// Stand-in for the outside drive library DriveSupport: a parameter of a drive definition file.
namespace DriveSupport
{
    /// <summary>
    /// A drive parameter with its limits and current value.
    /// </summary>
    public class DriveParameter
    {
        internal DriveParameter(int number, string name, string units, double minimum, double maximum, double defaultValue)
        {
            Number = number;
            Name = name;
            Units = units;
            Minimum = minimum;
            Maximum = maximum;
            Default = defaultValue;
            Value = defaultValue;
        }

        /// <summary>
        /// The parameter number.
        /// </summary>
        public int Number { get; }

        /// <summary>
        /// The parameter name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The units of the value.
        /// </summary>
        public string Units { get; }

        /// <summary>
        /// The lowest value allowed.
        /// </summary>
        public double Minimum { get; }

        /// <summary>
        /// The highest value allowed.
        /// </summary>
        public double Maximum { get; }

        /// <summary>
        /// The factory value.
        /// </summary>
        public double Default { get; }

        /// <summary>
        /// The current value; starts at Default.
        /// </summary>
        public double Value { get; set; }
    }
}
