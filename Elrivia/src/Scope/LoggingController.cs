using System.Collections.Generic;
using System.Linq;
using DriveSupport;

namespace Elrivia.Scope
{
    /// <summary>
    /// Holds which loggable item each scope channel logs, the trigger level and the samples
    /// logged for a drive.
    /// </summary>
    public class LoggingController
    {
        private readonly Drive drive;
        private readonly int maxDisplayWidth;
        private readonly int triggerDatas;

        /// <summary>
        /// Create the controller; the channels start with the drive's first loggable items.
        /// </summary>
        public LoggingController(Drive drive, int maxDisplayWidth, int scopeChannels, int triggerDatas)
        {
            this.drive = drive;
            this.maxDisplayWidth = maxDisplayWidth;
            this.triggerDatas = triggerDatas;
            Channels = new LoggableItem[scopeChannels];
            for(int channel = 0; channel < scopeChannels && channel < drive.ScopeItemList.Count; channel++)
                Channels[channel] = drive.ScopeItemList[channel];
        }

        /// <summary>
        /// The item logged on each channel.
        /// </summary>
        public LoggableItem[] Channels { get; }

        /// <summary>
        /// The logged record: one row per sample with one value per channel.
        /// </summary>
        public List<double[]> Samples { get; set; } = new List<double[]>();

        /// <summary>
        /// The level the first channel rises through at the trigger.
        /// </summary>
        public double TriggerLevel { get; set; }

        /// <summary>
        /// The index of the first sample at which the first channel rises through the trigger
        /// level, or -1 if it never does.
        /// </summary>
        public int TriggerIndex
        {
            get
            {
                for(int index = 1; index < Samples.Count; index++)
                {
                    if(Samples[index - 1][0] < TriggerLevel && Samples[index][0] >= TriggerLevel)
                        return index;
                }
                return -1;
            }
        }

        /// <summary>
        /// The samples to display: at most the display width, starting the trigger data count
        /// before the trigger.
        /// </summary>
        public List<double[]> DisplayedSamples
        {
            get { return Samples.Skip(System.Math.Max(0, TriggerIndex - triggerDatas)).Take(maxDisplayWidth).ToList(); }
        }

        /// <summary>
        /// Read the logged samples of the channels from the drive; false when the drive delivered none.
        /// </summary>
        public bool ReadFromDrive()
        {
            if(!drive.DriveSupport.ReadLoggedData(drive, Channels, out List<double[]> samples))
                return false;
            Samples = samples;
            return true;
        }
    }
}
