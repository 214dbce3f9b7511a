/*
 * Plays a four-frame sprite-sheet animation by sliding SpriteSheetOffset left by one frame width
 * every 100 ms. Animate loops until Stop is called. AnimateShort also starts a 400 ms timer whose
 * first tick calls Stop, so about four frames play. When the settings flag disables the dealer,
 * both timers stay null and every public method does nothing.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucAnimatedDealer.xaml
    /// </summary>
    public partial class ucAnimatedDealer : UserControl
    {
        private readonly DispatcherTimer _timer;
		private readonly DispatcherTimer _stopTimer;
		private const int FrameWidth = 172;
		private const int FrameHeight = 256;
		private const int NumerOfFrames = 4;
		/// <summary>
		/// Index of the next frame to show, cycling from 0 to 3. Stop does not reset it, so a later
		/// start resumes mid-cycle.
		/// </summary>
		int i;

        public ucAnimatedDealer()
        {
            InitializeComponent();

            if (!SettingsProgram.IsAnimatedDealerAvailable)
            {
                Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            Rect.Width = FrameWidth;
            Rect.Height = FrameHeight;

            _timer = new DispatcherTimer
                {
                    Interval = new TimeSpan(0, 0, 0, 0, 100)
                };

            _timer.Tick += AnimateTimer_Tick;

            _stopTimer = new DispatcherTimer()
                {
                    Interval = new TimeSpan(0, 0, 0, 0, 400)
                };

            _stopTimer.Tick += StopTimer_Tick;
        }

        public void Animate()
        {
            if (_timer != null)
                _timer.Start();
        }

        public void AnimateShort()
        {
            if (_timer != null)
                _timer.Start();

            if (_stopTimer != null)
                _stopTimer.Start();
        }

        public void Stop()
        {
            if (_timer == null)
                return;

            _timer.Stop();

            // 688 is four frame widths of 172, the position just past the four cycled frames.
            SpriteSheetOffset.X = -688;
        }

		void AnimateTimer_Tick(object sender, EventArgs e)
		{
			// Offsets run 0, -172, -344, -516 for i = 0 to 3, then i wraps to 0.
			SpriteSheetOffset.X = -FrameWidth * i;
			i++;
			if (i == NumerOfFrames)
				i = 0;
		}

        private void StopTimer_Tick(object sender, EventArgs e)
        {
            Stop();

            // Stopping this timer as well keeps it from calling Stop again every 400 ms.
            if (_stopTimer != null)
                _stopTimer.Stop();
        }
    }
}
