/*
 * Holds one emoticon's preview image for binding and tracks its load state. LoadAsync fetches the
 * image by URL and then either publishes it or sets an error flag, and Retry clears that flag.
 * IsLoading is derived as neither ready nor failed, so each state change also raises change
 * notifications for the properties that depend on it.
 */
using CyneNor.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace CyneNor.Models
{
	public sealed class EmoticonPreview : BaseViewModel
	{
		public EmoticonPreview(Emoticon emoticon)
		{
			Emoticon = emoticon;
		}

		public Emoticon Emoticon { get; }

		public ImageSource Image { get; private set; }

		public bool IsReady => Image != null;

		public bool HasError { get; private set; }

		public bool IsLoading => !IsReady && !HasError;

		public async Task LoadAsync(CancellationToken cancellationToken)
		{
			try
			{
				cancellationToken.ThrowIfCancellationRequested();
				var image = await EmoticonImageLoader.LoadAsync(Emoticon.ImageUrl);
				// Checked again after the await so that a load cancelled mid-flight never
				// publishes its image.
				cancellationToken.ThrowIfCancellationRequested();
				Image = image;
				OnPropertyChanged(nameof(Image));
				OnPropertyChanged(nameof(IsReady));
				OnPropertyChanged(nameof(IsLoading));
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
			}
			catch (Exception ex)
			{
				Server.Logger.Log("Cannot load emoticon preview: " + Emoticon.ImageUrl, ex, false);
				// A failure that comes after cancellation is still logged, but it does not set
				// HasError.
				if (!cancellationToken.IsCancellationRequested)
				{
					HasError = true;
					OnPropertyChanged(nameof(HasError));
					OnPropertyChanged(nameof(IsLoading));
				}
			}
		}

		/// <summary>
		/// Only clears the error flag and does not start a load, so IsLoading stays true until the
		/// caller runs LoadAsync again.
		/// </summary>
		public void Retry()
		{
			HasError = false;
			OnPropertyChanged(nameof(HasError));
			OnPropertyChanged(nameof(IsLoading));
		}
	}
}
