/*
 * Shows an operation's progress in a WPF status area, driving a progress bar, a message text block
 * and a percentage text block through the IProgressFeedback properties. IsEnabled shows or resets
 * the bar, and IsVisible only stores a hide flag; both raise events so the owning window can
 * adjust its layout. Minimum, Maximum and Current keep the bar's range ordered, and the setters
 * pump pending UI messages so updates appear while a long operation runs on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using DriveSupport;

namespace Elrivia.OptiToolsStudio
{
    public class ProgressIndicator : IProgressFeedback
    {
        public delegate void EnableStateChangedEventHandler(bool isEnabled);
        public delegate void HideProgressBarStateChangedEventHandler(bool hideProgressBar);

        private bool hideProgressBar;
        private bool isEnabled;

        private readonly ProgressBar progressBar;
        private readonly TextBlock progressPercentageTextBlock;
        private readonly TextBlock progressTextBlock;

        public ProgressIndicator(TextBlock progressTextBlock, ProgressBar progressBar, TextBlock progressPercentageTextBlock)
        {
            this.progressTextBlock = progressTextBlock;
            this.progressBar = progressBar;
            this.progressPercentageTextBlock = progressPercentageTextBlock;

            progressBar.Visibility = Visibility.Hidden;
            progressBar.Value = 0;
            progressPercentageTextBlock.Text = "";
            progressTextBlock.Text = "";
        }        

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Repeated assignments of the same value neither reset the bar nor raise the
                // event.
                if (value == isEnabled)
                {
                    return;
                }

                isEnabled = value;

                if (isEnabled)
                {
                    progressBar.Visibility = Visibility.Visible;
                }
                else
                {
                    progressBar.Visibility = Visibility.Hidden;
                    progressBar.Value = 0;
                    progressTextBlock.Text = "";
                    progressPercentageTextBlock.Text = "";

                    // Disabling also clears the hide flag, raising HideProgressBarStateChanged if
                    // it was set.
                    IsVisible = false;
                }

                // DoEvents processes queued window messages so the change is drawn before the
                // caller continues its work.
                System.Windows.Forms.Application.DoEvents();

                EnableStateChanged?.Invoke(isEnabled);
            }
        }

        public bool IsVisible
        {
            // IsVisible reads and writes the hideProgressBar flag and changes no control itself;
            // listeners of HideProgressBarStateChanged act on it.
            get { return hideProgressBar; }
            set
            {
                if (value == hideProgressBar)
                {
                    return;
                }

                hideProgressBar = value;
                HideProgressBarStateChanged?.Invoke(hideProgressBar);
            }
        }

        public int Minimum
        {
            get { return (int) progressBar.Minimum; }
            set
            {
                // Raising Minimum above Maximum first lifts Maximum and then Current; with range
                // 0–10 and Current 5, setting Minimum to 20 gives Maximum 20, Current 20, then
                // Minimum 20.
                if (value > Maximum)
                {
                    Maximum = value;
                }

                if (Current < value)
                {
                    Current = value;
                }

                progressBar.Minimum = value;
            }
        }        
        
        public int Maximum
        {
            get { return (int) progressBar.Maximum; }
            
            set
            {
                // Lowering Maximum below Minimum lowers Minimum too, and Current is pulled down
                // into the new range.
                if (value < Minimum)
                {
                    Minimum = value;
                }

                if (Current > value)
                {
                    Current = value;
                }

                progressBar.Maximum = value;
            }
        }
        
        public int Current
        {
            get { return (int) progressBar.Value; }
            
            set
            {
                progressBar.Value = value;
                if (Maximum > 0)
                {
                    // Integer division truncates: Current 37 with Maximum 50 shows 74%, and 1 of 3
                    // shows 33%; the percentage ignores Minimum.
                    int percentValue = (value * 100) / Maximum;
                    progressPercentageTextBlock.Text = percentValue + "%";
                }
                else
                {
                    progressPercentageTextBlock.Text = "";
                }

                System.Windows.Forms.Application.DoEvents();
            }
        }

        public string Message
        {
            set
            {
                progressTextBlock.Text = value;
                System.Windows.Forms.Application.DoEvents();
            }
        }

        public string Title
        {
            // Titles are accepted and discarded, and Cancel always reports false.
            set { }
        }
        
        public bool Cancel
        {
            get { return false; }
        }

        public event EnableStateChangedEventHandler EnableStateChanged;

        public event HideProgressBarStateChangedEventHandler HideProgressBarStateChanged;
    }
}
