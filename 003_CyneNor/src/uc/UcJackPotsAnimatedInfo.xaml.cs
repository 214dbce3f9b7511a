/*
 * Rotating jackpot ticker: for each ring table with jackpots it shows each known jackpot's name
 * and prize, plays a slide animation and waits for it before moving on, looping until cancelled.
 * StartInfiniteAnimationLoop begins the loop with a fresh cancellation source, and
 * StopInfiniteAnimationLoop or unloading the control cancels it. A prize that changed since the
 * last pass also makes the prize text blink.
 */
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CyneNor.uc
{
	/// <summary>
	/// Логика взаимодействия для UcJackPotsAnimatedInfo.xaml
	/// </summary>
	public partial class ucJackPotsAnimatedInfo : UserControl
	{
		TaskCompletionSource<bool> _animationCompletionSource;
		private CancellationTokenSource _cancellationTokenSource;

		public void StartInfiniteAnimationLoop()
		{
			_cancellationTokenSource = new CancellationTokenSource();
			AnimateRingTablesSummariesAsync(_cancellationTokenSource.Token);
		}

		public void StopInfiniteAnimationLoop()
		{
			if (_cancellationTokenSource != null)
			{
				_cancellationTokenSource.Cancel();
				_cancellationTokenSource = null;
			}
		}

		private async Task AnimateRingTablesSummariesAsync(CancellationToken cancellationToken)
		{
			// The table list is captured once when the loop starts; tables added later are not
			// shown until it is restarted.
			var ringTables = OBROZO.Current.RingTablesSummaries?.Where(x => x.JackPotIds != null)?.ToList();
			if (ringTables == null || ringTables.Count == 0) return;

			// Cancellation is checked only between full passes, so a stop takes effect after the
			// current pass ends.
			while (!cancellationToken.IsCancellationRequested)
			{
				bool anyAnimated = false;
				foreach (TableSummary tableSummary in ringTables)
				{
					foreach (int jackPotId in tableSummary.JackPotIds)
					{
						if (OBROZO.Current.JackPotsInfo.ContainsKey(jackPotId))
						{
							var jpInfo = OBROZO.Current.JackPotsInfo[jackPotId];
							if (jpInfo != null)
							{
								txtJpNameValue.Text = jpInfo.Name;
								txtJpPrizeValue.Text = Formatting.FormatNumberWithUnit(jpInfo.PrizePool, tableSummary.Currency, FormatingMode.None);

								// Activate quick animation for change of value
								bool shouldBlinkValue = false;
								// A blink happens only when the jackpot was seen before with a
								// different prize; the first sighting just records the value.
								if (_prizes.ContainsKey(jackPotId) && _prizes[jackPotId] != jpInfo.PrizePool)
								{
									shouldBlinkValue = true;
								}

								_prizes[jackPotId] = jpInfo.PrizePool;
								anyAnimated = true;
								await PlaySlideAnimationAsync(shouldBlinkValue);
							}
						}
					}
				}

				// When no jackpot info was found, the loop waits a second instead of spinning.
				if (!anyAnimated)
					await Task.Delay(1000);
			}
		}

		private void OnAnimationCompleted(object sender, EventArgs e)
		{
			_animationCompletionSource?.TrySetResult(true);
		}

		private Dictionary<int, long> _prizes;
		private Storyboard _shortBlinkAnimation;

		private Task PlaySlideAnimationAsync(bool shouldBlinkValue)
		{
			// The returned task completes when OnAnimationCompleted runs, which is how the loop
			// waits for each slide.
			_animationCompletionSource = new TaskCompletionSource<bool>();
			var storyboard = (Storyboard)Resources["SlideAnimation"];
			storyboard.Begin(Root);

			if (shouldBlinkValue)
			{
				Task.Factory.StartNew(() =>
				{
					// The blink starts one second after the slide begins, marshalled back to the
					// UI thread.
					Thread.Sleep(1000);
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						_shortBlinkAnimation.Begin(txtJpPrizeValue);
					}));
				});
			}

			return _animationCompletionSource.Task;
		}

		private void UcJackPotsAnimatedInfo_Unloaded(object sender, RoutedEventArgs e)
		{
			StopInfiniteAnimationLoop();
		}
	}
}
