/*
 * A WPF user control draws a square battleships grid from a board state, lets the player fire at
 * cells by sending hit requests to the server, and reacts to the server's hit responses with
 * sounds, a coin animation or error boxes. UpdateBoard is the entry point: it stores the state in
 * _boardState, refreshes bullets and bounty, fills the info and log grids, then rebuilds gridBoard
 * in three layers: terrain images at Z 0, sunk-ship images at Z 1 and one transparent button per
 * cell at Z 2. Current_OnServerMsg reads _boardState to find the struck cell and may set
 * _recentlySunkShipId, which the next ship drawing uses to blink that ship once and then clears.
 * AskPlayerToHit shows a prompt with a countdown and hides it after the wait, unless a newer
 * prompt was started meanwhile, which _askPlayerToHitVersion tracks.
 */
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WpfAnimatedGif;

namespace CyneNor.uc
{
    public partial class ucBattleShipsBoard : UserControl
    {
        /// <summary>
        /// Latest board state. It is replaced at the top of every UpdateBoard call, even when that
        /// call then returns early, and it is read by the drawing helpers and by the hit-response
        /// handler.
        /// </summary>
        BattleShipBoardState _boardState;
        /// <summary>
        /// Bounty value last shown. It is compared with the incoming value to decide whether to
        /// blink the text.
        /// </summary>
        long _bountyEarned = 0;
        /// <summary>
        /// Bullet count last shown. A higher new count plays the reload sound.
        /// </summary>
        int _bullets = 0;
        /// <summary>
        /// Position id of a ship that a hit response has just shown as fully hit.
        /// AddSunkenShipImages uses it to blink that ship and then resets it to null.
        /// </summary>
        int? _recentlySunkShipId;
        /// <summary>
        /// Counter raised on each AskPlayerToHit and read on a pool thread after its sleep.
        /// Example: a call at t=0 with 10 s gets version 1 and a call at t=4 gets version 2. At
        /// t=10 the first task sees 1 != 2 and leaves the prompt up, so only the second task hides
        /// it, at t=14.
        /// </summary>
        volatile int _askPlayerToHitVersion;

        public ucBattleShipsBoard()
        {
            InitializeComponent();
            DataContext = this;

            IsVisibleChanged += ucBattleShipsBoard_IsVisibleChanged;

            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
            // Removing before adding means the constructor subscription and the first Loaded never
            // stack into two handlers, and an unloaded then reloaded control subscribes exactly
            // once again. Unloaded detaches it so the shared OBROZO.Current stops calling into a
            // control outside the tree.
            Loaded += (s, e) => { OBROZO.Current.OnServerMsg -= Current_OnServerMsg; OBROZO.Current.OnServerMsg += Current_OnServerMsg; };
            Unloaded += (s, e) => OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }

        /// <summary>
        /// Rebuilds the whole board view from scratch on each call. boardInfo is dereferenced
        /// before any check, so it must be non-null. The board is treated as square: only dimension
        /// 0 is read and used for both rows and columns.
        /// </summary>
        public void UpdateBoard(BattleShipBoardInfo boardInfo, Table table, PlayerInfo playerInfo)
        {
            // Assigned before the null check, so the message handler and helpers see the new state
            // even when drawing is skipped.
            _boardState = boardInfo.BoardState;

            if ((_boardState == null) || (table == null))
            {
                return;
            }

            // With a null playerInfo, bullets and bounty keep their last values, and gridBoard
            // hit-testing stays as RefreshBullets last set it.
            if (playerInfo != null)
            {
                RefreshBullets(playerInfo.MysteryBountyToken.EarnedTokens);
                RefreshBountyEarned(boardInfo, table, playerInfo);
            }

            // Number of rows, also used as the column count.
            int boardDimension = _boardState.Board.GetLength(0);

            // Use regular data
            dgInfo.ItemsSource = CreateBoardInfoRows(boardInfo);
            dgLog.ItemsSource = boardInfo.BattleLog;

            // Clearing children and both definition lists lets a board of a different size be
            // rebuilt without leftover cells from the previous one.
            gridBoard.Children.Clear();
            gridBoard.RowDefinitions.Clear();
            gridBoard.ColumnDefinitions.Clear(); // Clear columns too for rebuild

            // A fixed 220 pixel side is split evenly. For example, a 10x10 board gives 22 pixel
            // cells and an 8x8 board gives 27.5.
            double totalSize = 220.0;
            double cellSize = totalSize / boardDimension;

            for (int i = 0; i < boardDimension; i++)
            {
                gridBoard.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(cellSize, GridUnitType.Pixel) });
                gridBoard.ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(cellSize, GridUnitType.Pixel) });
            }

            for (int r = 0; r < boardDimension; r++)
            {
                for (int c = 0; c < boardDimension; c++)
                {
                    // Only rock cells get the land picture; every other type, and a null cell,
                    // gets the water field.
                    string path = _boardState.Board[r, c]?.Type == BoardBlockType.Rock ? "/SharedTheme;component/Images/Battleships/bs_land.png" : "/SharedTheme;component/Images/Battleships/bs_field.png";

                    // Create image
                    Image cellImage = new Image
                    {
                        Source = Util.LoadEmbededImage(path),
                        Stretch = Stretch.Fill,
                        IsHitTestVisible = false
                    };

                    // Assign grid position
                    Grid.SetRow(cellImage, r);
                    Grid.SetColumn(cellImage, c);

                    // Z 0 keeps terrain under ship images (Z 1) and the clickable buttons (Z 2).
                    Panel.SetZIndex(cellImage, 0);

                    // Add to grid
                    gridBoard.Children.Add(cellImage);

                }
            }

            // Sunk ships are placed between the terrain loop and the button loop; their Z index of
            // 1 fixes the stacking either way.
            AddSunkenShipImages(boardDimension);
            // add buttons

            for (int r = 0; r < boardDimension; r++)
            {
                for (int c = 0; c < boardDimension; c++)
                {
                    // Declared inside the loop, so each button's click lambda captures its own
                    // cell and sends that cell's BlockId.
                    BoardBlockInfo blockInfo = _boardState.Board[r, c];

                    var button = new Button
                    {
                        Padding = new Thickness(0),
                        BorderThickness = new Thickness(0),
                        Background = Brushes.Transparent,

                        Tag = blockInfo,
                        Cursor = Cursors.Cross,
                        Focusable = false,

                        MinHeight = 0,
                        MinWidth = 0,

                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };

                    // The click only sends a request. The cell's picture changes only when
                    // UpdateBoard is called again with a new state; the response handler adds just
                    // sounds and the coin animation.
                    button.Click += (s, e) =>
                    {
                        OBROZO.Current.Send(new CyneNor.Server.ClientMsg
                        {
                            Type = CyneNor.Server.ClientMsgType.BattleShipHit,
                            IdTable = table.Id,
                            IdTournament = table.Tour.Id,
                            Value = blockInfo.BlockId
                        });
                    };

                    // Style container
                    ApplyBlockStyle(button, blockInfo);

                    // Assign grid position
                    Grid.SetRow(button, r);
                    Grid.SetColumn(button, c);

                    // Z 2 puts the transparent buttons above all images, and since the images have
                    // hit testing off, clicks reach the buttons.
                    Panel.SetZIndex(button, 2);

                    // Add to grid
                    gridBoard.Children.Add(button);
                }
            }
        }

        /// <summary>
        /// Shows the control, bullet row and hit prompt, hides the earn-tokens hint, plays a
        /// notification and starts a countdown in txtTimer. The prompt is hidden later by a
        /// background task, not by the countdown.
        /// </summary>
        public void AskPlayerToHit(int maxWaitingForBattleShipHit)
        {
            Util.SetVisibleDispatch(this, true);
            Util.SetVisibleDispatch(spBullets, true);
            Util.SetVisibleDispatch(spAskPlayerToHit, true);
            Util.SetVisibleDispatch(spInfoEarnTokens, false);

            SoundPlay.Play(SoundName.Notification, true, this);

            // A zero wait falls back to 10 seconds for both the countdown and the hide delay.
            if (maxWaitingForBattleShipHit == 0)
            {
                maxWaitingForBattleShipHit = 10;
            }

            StartCountdown(txtTimer, maxWaitingForBattleShipHit);

            // Incremented before the task starts, so the captured value identifies this request.
            int askVersion = ++_askPlayerToHitVersion;

            // Sleeps on a pool thread so the UI thread is not blocked, then hides the prompt
            // through Util.SetVisibleDispatch, as the other visibility calls in this method do.
            _ = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(maxWaitingForBattleShipHit * 1000);

                // Hides only if no later AskPlayerToHit has raised the version in the meantime.
                if (askVersion == _askPlayerToHitVersion)
                    Util.SetVisibleDispatch(spAskPlayerToHit, false);
            });
        }

        /// <summary>
        /// RefreshBullets(0) clears the rocket icons and turns off hit testing on gridBoard, but it
        /// also makes spBullets and the earn-tokens hint visible, so the next two lines collapse
        /// them again. The visible result is the blinking auto-hit text with a lock sound.
        /// </summary>
        public void ShowAutoHitActivated()
        {
            RefreshBullets(0);
            spBullets.Visibility = Visibility.Collapsed;
            spInfoEarnTokens.Visibility = Visibility.Collapsed;
            txtAutoHit.Visibility = Visibility.Visible;

            (Application.Current.Resources["BlinkAnimation"] as Storyboard).Begin(txtAutoHit);
            SoundPlay.Play(SoundName.MineLock, true, this);
        }

        /// <summary>
        /// Runs only when the control becomes visible, not when it hides.
        /// </summary>
        void ucBattleShipsBoard_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            // Queued at Loaded priority rather than set at once, so the tab switch runs after
            // higher-priority dispatcher work such as layout of the newly shown popup.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // always reset to Board tab when popup becomes visible
                if (tabBoard != null)
                {
                    tabBoard.IsSelected = true;
                }
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Returns fixed sample rows for ship sizes 1 to 3, with literal counts, statuses and
        /// prizes, in the same shape CreateBoardInfoRows produces.
        /// </summary>
        List<BattleShipInfoRow> CreateDummyBoardInfoRows()
        {
            return new List<BattleShipInfoRow>
            {
                new BattleShipInfoRow
                {
                    ShipImage = Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_boat_1_horizontal.png"),
                    ShipCount = 4,
                    Status = "1/4",
                    PrizePerHit = "$1000",
                    TotalWon = ""
                },
                new BattleShipInfoRow
                {
                    ShipImage = Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_boat_2_horizontal.png"),
                    ShipCount = 2,
                    Status = "2/4",
                    PrizePerHit = "$2500",
                    TotalWon = ""
                },
                new BattleShipInfoRow
                {
                    ShipImage = Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_boat_3_horizontal.png"),
                    ShipCount = 1,
                    Status = "0/3",
                    PrizePerHit = "$10000",
                    TotalWon = ""
                }
            };
        }

        /// <summary>
        /// Returns three fixed sample log entries stamped 25, 12 and 3 seconds before the current
        /// UTC time.
        /// </summary>
        List<BattleLogModel> CreateDummyBattleLogRows()
        {
            DateTime timeNow = DateTime.UtcNow;

            return new List<BattleLogModel>
            {
                new BattleLogModel { m_DateTime = timeNow.AddSeconds(-25), m_Player = "Player1", m_Field = "B3", m_HitStatus = "Hit", m_WinAmount = "$2500" },
                new BattleLogModel { m_DateTime = timeNow.AddSeconds(-12), m_Player = "Player2", m_Field = "C1", m_HitStatus = "Miss", m_WinAmount = "0" },
                new BattleLogModel { m_DateTime = timeNow.AddSeconds(-3), m_Player = "Player3", m_Field = "A4", m_HitStatus = "Hit", m_WinAmount = "$10000" },
            };
        }

        /// <summary>
        /// Adds one image per fully hit ship, spanning its cells on gridBoard. It uses the ship's
        /// stored row and column when they fall on the board, and otherwise derives placement from
        /// the cells matching its block ids. The ship is dropped if it still does not fit.
        /// </summary>
        void AddSunkenShipImages(int dimension)
        {
            var ships = _boardState?.Ships;
            if (ships == null || (ships.Count == 0))
            {
                return;
            }

            var battleShipBoard = _boardState?.Board;
            if (battleShipBoard == null)
            {
                return;
            }

            // id -> (row, col)
            var lookup = new Dictionary<int, (int row, int col)>(dimension * dimension);
            // Builds a map from block id to cell once, so each ship's ids resolve without
            // rescanning the board. If ids repeat, the later cell wins.
            for (int r = 0; r < dimension; r++)
            {
                for (int c = 0; c < dimension; c++)
                {
                    var b = battleShipBoard[r, c];
                    if (b != null)
                    {
                        lookup[b.BlockId] = (r, c);
                    }
                }
            }

            foreach (var ship in ships)
            {
                // Skips null ships, ships without a position, non-positive sizes, and ships not
                // yet fully hit. For example, Size 3 with HitFields 2 is not drawn.
                if (ship?.Position == null || (ship.Size <= 0) || (ship.HitFields < ship.Size))
                {
                    continue;
                }

                var startRow = ship.Position.Row;
                var startColumn = ship.Position.Column;

                var rowSpan = 1;
                var columnSpan = 1;

                var orientation = ship.Position.Orientation;

                var idList = ship.Position.BlockIds;

                // Fallback for a start outside the board. Example: row -1 with ids at (4,2), (5,2)
                // and (6,2) gives minRow 4 and maxRow 6, so the ship is vertical and starts at
                // (4,2). Ids missing from the board are ignored. With an empty id list, the bounds
                // check below drops the ship.
                if ((startRow < 0) || (startColumn < 0) || (startRow >= dimension) || (startColumn >= dimension))
                {
                    // derive placement from block ids on the board
                    if ((idList != null) && (idList.Count > 0))
                    {
                        var coords = new List<(int row, int col)>(idList.Count);
                        foreach (int id in idList)
                        {
                            if (lookup.TryGetValue(id, out var rc))
                            {
                                coords.Add(rc);
                            }
                        }

                        if (coords.Count == 0)
                        {
                            continue;
                        }

                        var minRow = coords.Min(x => x.row);
                        var maxRow = coords.Max(x => x.row);
                        var minCol = coords.Min(x => x.col);
                        var maxCol = coords.Max(x => x.col);

                        startRow = minRow;
                        startColumn = minCol;

                        // Only the row spread decides this, so a ship whose found cells are all in
                        // one row, including a single cell, counts as horizontal.
                        orientation = (maxRow > minRow) ? ShipOrientation.Vertical : ShipOrientation.Horizontal;
                    }
                }

                // The span along the orientation equals the ship size; any orientation other than
                // Vertical is laid out horizontally.
                switch (orientation)
                {
                    case ShipOrientation.Vertical:

                        rowSpan = ship.Size;
                        columnSpan = 1;
                        break;

                    case ShipOrientation.Horizontal:

                        rowSpan = 1;
                        columnSpan = ship.Size;
                        break;

                    default:

                        rowSpan = 1;
                        columnSpan = ship.Size;
                        break;
                }

                // bounds check
                if ((startRow < 0) || (startColumn < 0) || (startRow >= dimension) || (startColumn >= dimension) || (startRow + rowSpan > dimension) || (startColumn + columnSpan > dimension))
                {
                    // Drops ships whose span would run past the edge. For example, on a 10 board,
                    // start column 8 with size 3 gives 8+3=11, which is greater than 10, so the
                    // ship is skipped.
                    continue;
                }

                var orientationText = (orientation == ShipOrientation.Vertical) ? "vertical" : "horizontal";
                // The picture is chosen by size and orientation, for example size 2 vertical gives
                // bs_boat_2_vertical.png.
                var imagePath = $"/SharedTheme;component/Images/Battleships/bs_boat_{ship.Size}_{orientationText}.png";

                var shipImage = new Image
                {
                    Source = Util.LoadEmbededImage(imagePath),
                    Stretch = Stretch.Fill,
                    IsHitTestVisible = false
                };

                Grid.SetRow(shipImage, startRow);
                Grid.SetColumn(shipImage, startColumn);
                Grid.SetRowSpan(shipImage, rowSpan);
                Grid.SetColumnSpan(shipImage, columnSpan);
                Panel.SetZIndex(shipImage, 1);

                // The blink is attached to Loaded because the image is not yet in the visual tree
                // here. Only the ship whose Position.Id equals the stored id blinks.
                if (_recentlySunkShipId.HasValue && (ship.Position?.Id == _recentlySunkShipId.Value))
                {
                    shipImage.Loaded += (s, e) =>
                    {
                        var blink = Application.Current.Resources["BlinkAnimationShort"] as Storyboard;
                        blink?.Begin(shipImage);
                    };
                }

                gridBoard.Children.Add(shipImage);
            }

            // Cleared even when no drawn ship matched, so a sunk id affects only one rebuild.
            _recentlySunkShipId = null;
        }

        /// <summary>
        /// Produces one info row per ship size 1, 2 and 3 whose configured count is positive. It
        /// returns an empty list when settings or the board is missing.
        /// </summary>
        List<BattleShipInfoRow> CreateBoardInfoRows(BattleShipBoardInfo boardInfo)
        {
            List<BattleShipInfoRow> rows = new List<BattleShipInfoRow>();

            var settings = boardInfo?.Settings;
            var battleShipBoard = _boardState?.Board;

            if ((settings == null) || (battleShipBoard == null))
            {
                return rows;
            }

            AddShipRow(rows, shipSize: 1, shipCount: settings.OneBlockShipCount, blockType: BoardBlockType.OneBlockShip, settingsValuePerHit: settings.OneBlockShipValue, "/SharedTheme;component/Images/Battleships/bs_boat_1_horizontal.png");
            AddShipRow(rows, shipSize: 2, shipCount: settings.TwoBlockShipCount, blockType: BoardBlockType.TwoBlocksShip, settingsValuePerHit: settings.TwoBlockShipValue, "/SharedTheme;component/Images/Battleships/bs_boat_2_horizontal.png");
            AddShipRow(rows, shipSize: 3, shipCount: settings.ThreeBlockShipCount, blockType: BoardBlockType.ThreeBlocksShip, settingsValuePerHit: settings.ThreeBlockShipValue, "/SharedTheme;component/Images/Battleships/bs_boat_3_horizontal.png");

            return rows;
        }

        /// <summary>
        /// Status is the number of board cells typed with this ship's block type over count times
        /// size. Example: two 2-block ships with three cells typed TwoBlocksShip give "3/4". Prize
        /// per hit and total won come from the first ship of this size with a non-blank value,
        /// falling back to the settings value and to an empty string.
        /// </summary>
        void AddShipRow(List<BattleShipInfoRow> rows, int shipSize, int shipCount, BoardBlockType blockType, string settingsValuePerHit, string shipImagePath)
        {
            // A zero or negative count adds no row.
            if (shipCount <= 0)
            {
                return;
            }

            int totalBlocksExpectedForShip = shipCount * shipSize;

            int hitBlocksOnBoard = 0;

            var battleShipBoard = _boardState?.Board;
            if (battleShipBoard != null)
            {
                int dimension = battleShipBoard.GetLength(0);
                for (int r = 0; r < dimension; r++)
                {
                    for (int c = 0; c < dimension; c++)
                    {
                        // Count hit blocks of this type
                        if (battleShipBoard[r, c]?.Type == blockType)
                        {
                            hitBlocksOnBoard++;
                        }
                    }
                }
            }

            int blocksHit = hitBlocksOnBoard;

            string value = settingsValuePerHit;
            string totalWon = "";

            var ships = _boardState?.Ships;
            if (ships != null)
            {
                // Ships are matched by size only, so when several share a size, the first one
                // carrying a value supplies it for the whole row.
                var matching = ships.Where(s => s != null && s.Size == shipSize).ToList();

                if (matching.Count > 0)
                {
                    // FirstOrDefault yields null when every value is blank, which lets the
                    // settings value stand.
                    value = matching.Select(s => s.HitValue).FirstOrDefault(v => !string.IsNullOrWhiteSpace(v)) ?? value;
                    totalWon = matching.Select(s => s.TotalValue).FirstOrDefault(v => !string.IsNullOrWhiteSpace(v)) ?? "";
                }
            }

            rows.Add(new BattleShipInfoRow
            {
                ShipImage = Util.LoadEmbededImage(shipImagePath),
                ShipCount = shipCount,
                Status = $"{blocksHit}/{totalBlocksExpectedForShip}",
                PrizePerHit = value,
                TotalWon = totalWon,
            });
        }

        /// <summary>
        /// Blinks the bounty text whenever the value differs from the last one shown, including the
        /// first non-zero value, because _bountyEarned starts at 0. table must be non-null for its
        /// currency; UpdateBoard checks this before calling.
        /// </summary>
        void RefreshBountyEarned(BattleShipBoardInfo boardInfo, Table table, PlayerInfo playerInfo)
        {
            if (playerInfo == null)
                return;

            long bountyEarned = playerInfo.BountyEarned;

            if (_bountyEarned != bountyEarned)
                (Application.Current.Resources["BlinkAnimationShort"] as Storyboard).Begin(txtBountyEarned);

            _bountyEarned = bountyEarned;
            txtBountyEarned.Text = Formatting.FormatNumberWithUnit(bountyEarned, table.Currency, FormatingMode.DisplayZero);
        }

        /// <summary>
        /// Cells already revealed lose hit testing so they cannot be fired at again. Ship cells
        /// show the hit marker, water cells show the miss marker and rocks stay empty. Any other
        /// type keeps its button clickable with no content.
        /// </summary>
        void ApplyBlockStyle(Button button, BoardBlockInfo blockInfo)
        {
            switch (blockInfo.Type)
            {
                case BoardBlockType.OneBlockShip:
                case BoardBlockType.TwoBlocksShip:
                case BoardBlockType.ThreeBlocksShip:

                    button.IsHitTestVisible = false;
                    button.Content = CreateContent(hitType: "boat");
                    break;

                case BoardBlockType.Watter:

                    button.IsHitTestVisible = false;
                    button.Content = CreateContent(hitType: "watter");
                    break;

                case BoardBlockType.Rock:

                    button.IsHitTestVisible = false;
                    button.Content = null;
                    break;

                default:
                    button.Content = null;
                    break;
            }
        }

        /// <summary>
        /// Builds a centered, non-clickable image for "boat" or "watter", compared
        /// case-sensitively. It returns null for any other string or when no source was set, so the
        /// button stays empty instead of holding a blank image.
        /// </summary>
        object CreateContent(string hitType)
        {
            Image image = new Image
            {
                Stretch = Stretch.Uniform,
                IsHitTestVisible = false,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            if (hitType.Equals("boat"))
            {
                image.Source = Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_hit.png");
            }
            else if (hitType.Equals("watter"))
            {
                image.Source = Util.LoadEmbededImage("/SharedTheme;component/Images/Battleships/bs_miss.png");
            }

            return image.Source != null ? image : null;
        }

        /// <summary>
        /// The reload sound plays only when the count rises; for example 1 to 3 plays it, 3 to 2
        /// does not. The rocket icons are rebuilt from scratch, one per bullet.
        /// </summary>
        void RefreshBullets(int numberOfBullets)
        {
            // check if new bullets
            if (numberOfBullets > _bullets)
                SoundPlay.Play(SoundName.Reload, true, this);

            _bullets = numberOfBullets;

            // With zero bullets, the earn-tokens hint appears.
            Util.SetVisible(spInfoEarnTokens, numberOfBullets == 0);
            // Turning hit testing off on the whole grid blocks every cell button at once, so
            // nothing can be fired without bullets.
            gridBoard.IsHitTestVisible = ((numberOfBullets > 0) ? true : false);

            spBullets.Visibility = Visibility.Visible;
            spBullets.Children.Clear();

            for (int i = 0; i < numberOfBullets; i++)
            {
                spBullets.Children.Add(new System.Windows.Controls.Image
                {
                    Width = 16,
                    Margin = new Thickness(0, 0, 8, 0),
                    Source = Application.Current.Resources["imgRocket"] as DrawingImage
                });
            }
        }

        /// <summary>
        /// Animates the text of a named TextBlock, one discrete frame per second. Example: seconds
        /// = 3 gives "3" at 0 s, "2" at 1 s, "1" at 2 s and " " at 3 s. The target is resolved by
        /// name against this control, so it needs a Name in this control's scope.
        /// </summary>
        void StartCountdown(FrameworkElement target, int seconds)
        {
            target.Visibility = Visibility.Visible;

            var animation = new StringAnimationUsingKeyFrames();

            // Countdown numbers
            for (int i = seconds; i > 0; i--)
            {
                var time = TimeSpan.FromSeconds(seconds - i);
                var frame = new DiscreteStringKeyFrame(i.ToString(), KeyTime.FromTimeSpan(time));
                animation.KeyFrames.Add(frame);
            }

            // The last frame blanks the text, and a storyboard's default hold-at-end behavior
            // keeps it blank after the countdown.
            animation.KeyFrames.Add(new DiscreteStringKeyFrame(" ", KeyTime.FromTimeSpan(TimeSpan.FromSeconds(seconds))));

            Storyboard.SetTargetName(animation, target.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath(TextBlock.TextProperty));

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Begin(this);
        }

        /// <summary>
        /// Marshals every server message onto this control's dispatcher and handles only
        /// BattleShipHitResponse. On success it acts only for the hosting table and this client's
        /// own player: it finds the struck cell, plays a water or hit sound, marks a fully hit ship
        /// containing that cell for blinking, and plays the coin GIF once. Failed responses show a
        /// box for each known error code.
        /// </summary>
        void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((msg.Type == ServerMsgType.BattleShipHitResponse) && (msg.ErrorCode == Error.NoError))
                {
                    var idPlayer = msg.IdPlayer;
                    var fieldId = msg.Value;        // blockId returned by server

                    var idTable = msg.IdTable;
                    var idTournament = msg.IdTournament;

                    // If the hosting window is not a WinTable, myTable is null and the response is
                    // ignored.
                    var winTable = Window.GetWindow(this) as WinTable;
                    var myTable = winTable?.Table;

                    if ((myTable != null) && (myTable.Tour.Id == idTournament) && (myTable.Id == idTable))
                    {
                        if (idPlayer == OBROZO.Current.MyId)
                        {
                            // Get current board state
                            var battleShipBoard = _boardState?.Board;

                            // Scans the board stored by the last UpdateBoard, stopping both loops
                            // at the first cell whose BlockId matches the returned value.
                            int dimension = battleShipBoard.GetLength(0);

                            // Find the hit cell by BlockId
                            BoardBlockInfo hitBlock = null;

                            for (int r = 0; r < dimension; r++)
                            {
                                for (int c = 0; c < dimension; c++)
                                {
                                    var cell = battleShipBoard[r, c];

                                    if (cell.BlockId == fieldId)
                                    {
                                        hitBlock = cell;
                                        break;
                                    }
                                }

                                if (hitBlock != null)
                                    break;
                            }

                            // Play correct sound
                            if (hitBlock.Type == BoardBlockType.Watter)
                            {
                                SoundPlay.Play(SoundName.WatterShot, this);
                            }
                            else
                            {
                                SoundPlay.Play(SoundName.FlashBang, this);

                                // sink by field id
                                var ships = _boardState?.Ships;
                                if (ships != null)
                                {
                                    foreach (var ship in ships)
                                    {
                                        // Stops at the first ship whose block ids contain the hit
                                        // id, whether or not that ship is sunk.
                                        if ((ship?.Position?.BlockIds != null) && ship.Position.BlockIds.Contains((int)fieldId))
                                        {
                                            if (ship.HitFields == ship.Size)
                                            {
                                                SoundPlay.Play(SoundName.MineLock, this);

                                                // AddSunkenShipImages blinks this ship on the next
                                                // rebuild and then clears the value.
                                                _recentlySunkShipId = ship.Position?.Id;
                                            }

                                            break;
                                        }
                                    }
                                }
                            }

                            // Start coin animation
                            imgAnimatedCoins.Visibility = Visibility.Visible;
                            // One repeat makes the GIF play once, and GotoFrame(0) before Play
                            // restarts it, so back-to-back hits replay the full animation.
                            ImageBehavior.SetRepeatBehavior(imgAnimatedCoins, new RepeatBehavior(1));

                            ImageAnimationController imageController = ImageBehavior.GetAnimationController(imgAnimatedCoins);
                            imageController.GotoFrame(0);
                            imageController.Play();
                        }
                    }
                }
                else if (msg.Type == ServerMsgType.BattleShipHitResponse)
                {
                    // Known rejection codes get fixed English text with a localized title. Any
                    // other code passes without a message.
                    switch (msg.ErrorCode)
                    {
                        case Error.TableDoesntExist:
                            {
                                WPFMessageBox.Show("Table Not Exist", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.TournamentDoNotExist:
                            {
                                WPFMessageBox.Show("Tournament Not Exist", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.BattleShipHitRejectedFieldOpened:
                            {
                                WPFMessageBox.Show("BattleShip Hit Rejected Field Opened", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.BattleShipHitRejectedNoToken:
                            {
                                WPFMessageBox.Show("BattleShip Hit Rejected No Token", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.BattleShipHitRejectedRockField:
                            {
                                WPFMessageBox.Show("BattleShip Hit Rejected Rock Field", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.BattleShipHitRejectedUnknownPlayer:
                            {
                                WPFMessageBox.Show("BattleShip Hit Rejected Unknown Player", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                        case Error.BattleShipWrongId:
                            {
                                WPFMessageBox.Show("BattleShip Wrong Id", Dic.Get("BattleshipsGame"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                break;
                            }
                    }
                }
            }));
        }

        /// <summary>
        /// Hides the whole popup and the auto-hit text together, so reopening does not show a stale
        /// auto-hit notice.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            txtAutoHit.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Clicks on child elements arrive with their own element as OriginalSource, so only a
        /// click directly on the dark Overlay closes the popup.
        /// </summary>
        private void Overlay_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only close when clicking the dark background
            if (e.OriginalSource != Overlay)
                return;

            // close only this popup
            btnClose_Click(sender, e);
        }

        /// <summary>
        /// Row model for dgInfo. Status is a "hit/total" string, and the prize fields are shown as
        /// given by the server or the settings.
        /// </summary>
        class BattleShipInfoRow
        {
            public ImageSource ShipImage { get; set; }
            public int ShipCount { get; set; }
            public string Status { get; set; }
            public string PrizePerHit { get; set; }
            public string TotalWon { get; set; }
        }
    }
}
