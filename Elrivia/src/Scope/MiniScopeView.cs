using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrivia.Scope
{
    /// <summary>
    /// A small overview of the whole logged record. It marks the part the ScopeView shows, which
    /// starts TriggerDataCount samples before the trigger and is maxDisplayWidth samples wide, and
    /// the trigger itself.
    /// </summary>
    public class MiniScopeView : ScopeView
    {
        private readonly int maxDisplayWidth;
        private int triggerIndex = -1;

        /// <summary>
        /// Create the overview for the given number of channels, grid intervals and displayed samples.
        /// </summary>
        public MiniScopeView(int scopeChannels, int gridIntervals, int maxDisplayWidth)
            : base(scopeChannels, gridIntervals)
        {
            this.maxDisplayWidth = maxDisplayWidth;
            Height = 80;
        }

        /// <summary>
        /// The number of samples kept before the trigger.
        /// </summary>
        public int TriggerDataCount { get; set; }

        /// <summary>
        /// Show the whole record with its trigger at triggerIndex (-1: no trigger found).
        /// </summary>
        public void ShowRecord(IList<double[]> samples, int triggerIndex)
        {
            this.triggerIndex = triggerIndex;
            Plot(samples, true);
        }

        /// <summary>
        /// Draw the record, then the displayed part and the trigger over it.
        /// </summary>
        protected override void Draw()
        {
            base.Draw();
            if(Samples.Count == 0)
                return;

            int start = System.Math.Max(0, triggerIndex - TriggerDataCount);
            Rectangle displayed = new Rectangle
            {
                Width = SampleX(start + maxDisplayWidth) - SampleX(start),
                Height = ActualHeight,
                Fill = new SolidColorBrush(Color.FromArgb(40, 0, 0, 255))
            };
            SetLeft(displayed, SampleX(start));
            Children.Add(displayed);
            if(triggerIndex >= 0)
                AddLine(SampleX(triggerIndex), 0, SampleX(triggerIndex), ActualHeight, Brushes.Black);
        }
    }
}
