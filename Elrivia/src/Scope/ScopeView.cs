using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Elrivia.Scope
{
    /// <summary>
    /// Plots the samples of the scope channels, one line per channel, on a grid.
    /// </summary>
    public class ScopeView : Canvas
    {
        private static readonly Brush[] channelBrushes = { Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.DarkOrange, Brushes.Purple, Brushes.Brown };
        private readonly int scopeChannels;
        private readonly int gridIntervals;
        private double[] channelOffsets;
        private double[] channelSpans;

        /// <summary>
        /// Create the view for the given number of channels and grid intervals.
        /// </summary>
        public ScopeView(int scopeChannels, int gridIntervals)
        {
            this.scopeChannels = scopeChannels;
            this.gridIntervals = gridIntervals;
            Background = Brushes.White;
            ClipToBounds = true;
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// The samples plotted, one row per sample with one value per channel.
        /// </summary>
        protected IList<double[]> Samples { get; private set; } = new List<double[]>();

        /// <summary>
        /// The colour in which the given channel is drawn.
        /// </summary>
        public static Brush ChannelBrush(int channel)
        {
            return channelBrushes[channel % channelBrushes.Length];
        }

        /// <summary>
        /// Plot the given samples. Each channel's offset and span are fitted to its samples unless
        /// updateChannelOffsets is false and the channels already have them.
        /// </summary>
        public void Plot(IList<double[]> samples, bool updateChannelOffsets)
        {
            Samples = samples;
            if(updateChannelOffsets || channelOffsets == null)
            {
                channelOffsets = new double[scopeChannels];
                channelSpans = new double[scopeChannels];
                for(int channel = 0; channel < scopeChannels && samples.Count > 0; channel++)
                {
                    double minimum = samples.Min(sample => sample[channel]);
                    double maximum = samples.Max(sample => sample[channel]);
                    channelOffsets[channel] = (minimum + maximum) / 2;
                    channelSpans[channel] = maximum > minimum ? maximum - minimum : 1;
                }
            }
            Draw();
        }

        /// <summary>
        /// The x position of the sample with the given index.
        /// </summary>
        protected double SampleX(int index)
        {
            return ActualWidth * index / System.Math.Max(1, Samples.Count - 1);
        }

        /// <summary>
        /// Add a line from (x1, y1) to (x2, y2).
        /// </summary>
        protected void AddLine(double x1, double y1, double x2, double y2, Brush brush)
        {
            Children.Add(new Line { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Stroke = brush });
        }

        /// <summary>
        /// Draw the grid and the channel lines at the current size.
        /// </summary>
        protected virtual void Draw()
        {
            Children.Clear();
            for(int interval = 1; interval < gridIntervals; interval++)
            {
                double x = ActualWidth * interval / gridIntervals;
                double y = ActualHeight * interval / gridIntervals;
                AddLine(x, 0, x, ActualHeight, Brushes.LightGray);
                AddLine(0, y, ActualWidth, y, Brushes.LightGray);
            }

            for(int channel = 0; channel < scopeChannels; channel++)
            {
                Polyline line = new Polyline { Stroke = ChannelBrush(channel) };
                for(int index = 0; index < Samples.Count; index++)
                {
                    // The channel's span fills 90% of the height around its offset.
                    double y = ActualHeight * (0.5 - 0.9 * (Samples[index][channel] - channelOffsets[channel]) / channelSpans[channel]);
                    line.Points.Add(new Point(SampleX(index), y));
                }
                Children.Add(line);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs eventArguments)
        {
            Draw();
        }
    }
}
