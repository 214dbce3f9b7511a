/*
 * Supplies card images and card-related lookups for a WPF client. Two editable tables map integer
 * setting keys to card theme folder names and card back names, and unknown keys fall back to the
 * first entry. GetImage finds a card face in the local data folder, then at the resource URL, and
 * caches the result only when the user's current theme is used. Hidden cards get ImageBack, which
 * is loaded once from the theme assembly. PreLoadCardAsync downloads missing face files for every
 * theme folder in the background, and two methods draw cards as vector text instead of bitmaps.
 */
using CyneNor.Server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneNor {
	public static class CardExt {
		/// <summary>
		/// Fallbacks take Values.First(), so the entry enumerated first acts as the default theme;
		/// once the table is cleared, First() throws InvalidOperationException.
		/// </summary>
		private static readonly Dictionary<int, string> _cardThemeFolders = new Dictionary<int, string>() {
			{ 1, "Small" }, { 2, "Big" }, { 3, "4Color" }, { 4, "4ColorLight" }, { 5, "Modern" }, { 6, "Old" },
			{ 7, "Slick" }, { 8, "OldSchool" }, { 9, "BlackRed" }
		};
		private static readonly Dictionary<int, string> _cardBackNames = new Dictionary<int, string>() {
			{ 1, "card_back_1" }, { 2, "card_back_2" }, { 3, "card_back_3" }, { 4, "card_back_4" }, { 5, "card_back_5" },
			{ 6, "card_back_6" }, { 7, "card_back_7" }
		};
		private static Color Red = Color.FromRgb(217, 71, 60);
		private static Color Black = Color.FromRgb(49, 48, 48);
		private static readonly Brush BlackBrush = new SolidColorBrush(Black);
		private static readonly Brush RedBrush = new SolidColorBrush(Red);
		/// <summary>
		/// Keyed by short notation only, not by theme, so after the user changes theme ClearCache
		/// must run or the old theme's images keep being returned.
		/// </summary>
		private static readonly ConcurrentDictionary<string, BitmapImage> CacheCard = new ConcurrentDictionary<string, BitmapImage>();
		private static BitmapImage _imageBack;

		public static string ThemeAssemblyName { get; set; } = SettingsProgram.ThemeAssemblyName;

		/// <summary>
		/// Loaded lazily from SettingsUser.Current.CardsBack on first read; later changes to that
		/// setting have no effect until the setter assigns null (forcing a reload) or a new image.
		/// </summary>
		public static BitmapImage ImageBack {
			get {
				if (_imageBack == null)
					_imageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri("/" + ThemeAssemblyName + ";component/images/Cards/"
						+ GetCardBackName(SettingsUser.Current.CardsBack) + ".png"));
				return _imageBack;
			}
			set { _imageBack = value; }
		}

		/// <summary>
		/// Returns a copy so callers cannot change the table; PreLoadCardAsync enumerates this
		/// copy, so Add or Remove calls made during a download do not break its loop.
		/// </summary>
		public static Dictionary<int, string> GetCardThemeFolders() {
			return new Dictionary<int, string>(_cardThemeFolders);
		}

		/// <summary>
		/// A null or unknown key is logged and resolved to the first folder, e.g. key 42 yields
		/// "Small" with the default table.
		/// </summary>
		public static string GetCardThemeFolderName(int? key) {
			if (key == null || !_cardThemeFolders.ContainsKey((int)key)) {
				Server.Logger.Log(string.Format("ERROR: GetCardThemeFolderName for key {0} not found! Falback to 1st card theme folder.", key));
				return _cardThemeFolders.Values.First();
			}
			return _cardThemeFolders[(int)key];
		}

		public static Dictionary<int, string> GetCardBackNames() {
			return new Dictionary<int, string>(_cardBackNames);
		}

		public static string GetCardBackName(int? key) {
			if (key == null || !_cardBackNames.ContainsKey((int)key)) {
				Server.Logger.Log(string.Format("ERROR: GetCardBackName for key {0} not found! Falback to 1st card back name.", key));
				return _cardBackNames.Values.First();
			}
			return _cardBackNames[(int)key];
		}

		/// <summary>
		/// Duplicates are rejected with false and the existing name stays unchanged; use Remove
		/// first to rename a key.
		/// </summary>
		public static bool AddCardThemeFolder(int key, string name) {
			if (!_cardThemeFolders.ContainsKey(key)) {
				_cardThemeFolders[key] = name;
				return true;
			}
			return false;
		}

		public static bool AddCardBackName(int key, string name) {
			if (!_cardBackNames.ContainsKey(key)) {
				_cardBackNames[key] = name;
				return true;
			}
			return false;
		}

		/// <summary>
		/// After clearing, every fallback lookup throws until an entry is added again, although
		/// CardThemeToFolderName with a null theme still returns "Old".
		/// </summary>
		public static void ClearCardThemeFolders() {
			_cardThemeFolders.Clear();
		}

		public static void ClearCardBackNames() {
			_cardBackNames.Clear();
		}

		public static bool RemoveCardThemeFolder(int key) {
			if (_cardThemeFolders.ContainsKey(key)) {
				_cardThemeFolders.Remove(key);
				return true;
			}
			return false;
		}

		public static bool RemoveCardBackName(int key) {
			if (_cardBackNames.ContainsKey(key)) {
				_cardBackNames.Remove(key);
				return true;
			}
			return false;
		}

		public static string GetPath(this Card c) {
			return Util.FolderData + "sounds\\Cards\\" + c.ToShortNotation() + ".mp3";
		}

		public static void ClearCache() {
			CacheCard.Clear();
		}

		/// <summary>
		/// Each card gets a small 14x20 drawn image rather than a bitmap; ToList snapshots the
		/// sequence before the panel is changed.
		/// </summary>
		public static void AddCards(this StackPanel container, IEnumerable<Card> cards) {
			foreach (var card in cards.ToList()) {
				Image img = new Image();
				img.Source = GetImageCropped(card);
				img.Margin = new Thickness(1, 1, 0, 0);
				container.Children.Add(img);
			}
		}

		/// <summary>
		/// forceVisible is true so hidden cards still show their face, and the null theme means the
		/// current theme and the shared cache are used.
		/// </summary>
		public static void AddRealCards(this StackPanel container, IEnumerable<Card> cards) {
			foreach (var card in cards.ToList()) {
				Image img = new Image {
					Source = GetImage(card, null, true),
					Height = 76,
					Margin = new Thickness(2, 1, 0, 0),
					Stretch = Stretch.Uniform,
					StretchDirection = StretchDirection.Both
				};
				container.Children.Add(img);
			}
		}

		public static DrawingImage GetImageCropped(Card c) {
			DrawingVisual drawingVisual = new DrawingVisual();
			// New brushes are created on each call here, while GetImageOwnerDraw uses the shared
			// static brushes.
			Brush brush = c.Suit == CardSuit.Diamond || c.Suit == CardSuit.Heart ? new SolidColorBrush(Red): new SolidColorBrush(Black);
			using (DrawingContext context = drawingVisual.RenderOpen()) {
				int w = 14;
				int h = 20;
				context.DrawRoundedRectangle(Brushes.White, new Pen(), new Rect(0, 0, w, h), 1, 1);
				var formattedText = new FormattedText(c.NumberToString().Replace("T", "10"),
					System.Threading.Thread.CurrentThread.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Arial"),
					10,
					brush, 1.0);
				// "10" is the only two-character rank, so it is condensed to fit the 14-unit
				// width.
				if (c.Number == 10) {
					formattedText.SetFontStretch(FontStretches.UltraCondensed);
				}
				formattedText.SetFontWeight(FontWeights.Bold);
				formattedText.TextAlignment = TextAlignment.Center;
				// With centered alignment the x coordinate is the text's center, so w / 2 = 7
				// centers the rank on the card.
				context.DrawText(formattedText, new Point(w / 2, 0));

				formattedText = new FormattedText(c.SuitToString(),
					System.Threading.Thread.CurrentThread.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Meiryo"),
					8,
					brush, 1.0);
				formattedText.TextAlignment = TextAlignment.Center;
				context.DrawText(formattedText, new Point(w / 2, 10));
			}
			return new DrawingImage(drawingVisual.Drawing);
		}

		/// <summary>
		/// Order matters: null gives null, a hidden card without forceVisible gives the back, and
		/// otherwise the face is resolved. An explicit theme skips both reading and writing the
		/// cache. For example, theme 3 maps to "4Color" and loads FolderData +
		/// images\Cards\4Color\&lt;notation&gt;.png.
		/// </summary>
		public static ImageSource GetImage(this Card card, int? cardsTheme = null, bool forceVisible = false) {
			if (card == null)
				return null;
			if (!forceVisible && card.IsHidden)
				return ImageBack;
			var shortNotation = card.ToShortNotation();
			BitmapImage img = null;
			if (cardsTheme != null || !CacheCard.TryGetValue(shortNotation, out img)) {
				string folder = CardThemeToFolderName((cardsTheme != null) ? cardsTheme : SettingsUser.Current.CardsTheme);
				var filename = Util.FolderData + "images\\Cards\\" + folder + "\\" + shortNotation + ".png";
				// Use the local file if it exists
				if (System.IO.File.Exists(filename)) {
					img = Util.SafeCreateBitmapImage(new Uri(filename));
				}
				// File doesn't exist or is not readable or has errors
				if (img == null) {
					img = Util.SafeCreateBitmapImage(new Uri(SettingsLocal.Current.UrlResources + "/images/Cards/"
													+ folder + "/" + shortNotation + ".png"));
				}
				if (cardsTheme == null) {
					// TryAdd keeps any entry another thread stored first; this call still returns
					// the image it loaded itself.
					CacheCard.TryAdd(shortNotation, img);
				}
			}
			return img;
		}

		/// <summary>
		/// Loads a fresh image on every call and does not touch ImageBack or the cache; an unknown
		/// key falls back to the first back name.
		/// </summary>
		public static ImageSource GetCardBack(int cardBack) {
			return Util.SafeCreateBitmapImage(Util.PathToAppUri(string.Format("/{0};component/images/Cards/{1}.png",
							ThemeAssemblyName, GetCardBackName(cardBack))));
		}

		/// <summary>
		/// A null theme returns "Old" without a lookup, even if "Old" is not in the table, whereas
		/// a missing non-null key logs and uses the first entry.
		/// </summary>
		private static string CardThemeToFolderName(int? theme) {
			string name = "Old";
			if (theme != null) {
				if (_cardThemeFolders.ContainsKey((int)theme)) {
					name = _cardThemeFolders[(int)theme];
				} else {
					name = _cardThemeFolders.Values.First();
					Server.Logger.Log(string.Format("ERROR: CardThemeToFolderName key {0} not found! Falback to 1st card theme folder.", theme));
				}
			}
			return name;
		}

		/// <summary>
		/// Set before the task starts, so only the first PreLoadCardAsync call does any work, even
		/// if that download fails.
		/// </summary>
		private static bool _cardPreloadedChecked;

		public static void PreLoadCardAsync() {
			if (_cardPreloadedChecked) {
				return;
			}
			_cardPreloadedChecked = true;

			Task.Factory.StartNew(() => {
				string shortNotation = null;
				string cardFilePath = null;
				try {
					foreach (var fold in GetCardThemeFolders().Values) {
						foreach (CardSuit s in Enum.GetValues(typeof(CardSuit))) {
							// Ranks run from 2 to 14, so each suit in each theme folder gives 13
							// files; existing files are skipped.
							for (int n = 2; n <= 14; n++) {
								shortNotation = new Card(n, s, true).ToShortNotation();
								cardFilePath = Util.FolderData + "Images\\Cards\\" + fold + "\\" + shortNotation + ".png";
								if (!System.IO.File.Exists(cardFilePath)) {

									// The folder and notation are escaped because folder names
									// come from the editable table.
									var request = WebRequest.Create(SettingsLocal.Current.UrlResources
											+ "/Images/Cards/" + Uri.EscapeDataString(fold) + "/"
											+ Uri.EscapeDataString(shortNotation) + ".png");
									using (var response = request.GetResponse())
									using (var stream = response.GetResponseStream()) {
										byte[] buffer = new byte[4096];
										// Creates the target directory, since a theme folder may
										// not exist locally yet.
										CyneNor.Server.Utility.CreateFolderIfNeeded(cardFilePath);
										try {
											using (System.IO.FileStream file = new System.IO.FileStream(cardFilePath, System.IO.FileMode.Create)) {
												int bytesRead;
												while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0) {
													file.Write(buffer, 0, bytesRead);
												}
											}
										}
										catch {
											// Removes the partial file so a later File.Exists
											// check does not treat a truncated image as complete;
											// the rethrow ends the whole preload.
											System.IO.File.Delete(cardFilePath);
											throw;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception e) {
					// One failure stops all remaining downloads; shortNotation and cardFilePath
					// still hold the card being fetched, or null if the failure came before the
					// first one.
					Server.Logger.Log("Failed to download card " + shortNotation + " to " + cardFilePath, e);
				}
			});
		}

		/// <summary>
		/// Draws a 200x278 card: a large centered rank and suit around x 120, plus small corner
		/// copies at x = w / 8 = 25.
		/// </summary>
		public static ImageSource GetImageOwnerDraw(Card c) {
			DrawingVisual drawingVisual = new DrawingVisual();
			Brush brush = c.Suit == CardSuit.Diamond || c.Suit == CardSuit.Heart ? RedBrush : BlackBrush;
			using (DrawingContext context = drawingVisual.RenderOpen()) {
				int w = 200;
				int h = 278;
				context.DrawRoundedRectangle(Brushes.White, new Pen(Brushes.Black, 2), new Rect(0, 0, w, h), 10, 10);
				var formattedText = new FormattedText(c.NumberToString().Replace("T", "10"),
					System.Threading.Thread.CurrentThread.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Arial"),
					170,
					brush, 1.0);
				if (c.Number == 10) {
					formattedText.SetFontStretch(FontStretches.UltraCondensed);
				}
				formattedText.SetFontWeight(FontWeights.Bold);
				formattedText.TextAlignment = TextAlignment.Center;
				context.DrawText(formattedText, new Point(120, -20));
				// Reuses the same FormattedText, so the corner rank keeps the bold weight and any
				// condensing; only the size changes.
				formattedText.SetFontSize(55);
				context.DrawText(formattedText, new Point(w / 8, 0));

				formattedText = new FormattedText(c.SuitToString(),
					System.Threading.Thread.CurrentThread.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Meiryo"),
					135,
					brush, 1.0);
				formattedText.TextAlignment = TextAlignment.Center;
				context.DrawText(formattedText, new Point(120, 120));
				formattedText.SetFontSize(55);
				context.DrawText(formattedText, new Point(w / 8, 50));
			}
			return new DrawingImage(drawingVisual.Drawing);
		}
	}
}
