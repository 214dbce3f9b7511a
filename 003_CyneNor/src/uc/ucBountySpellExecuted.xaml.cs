/*
 * Shows a popup announcing a bounty spell cast in the tournament, with the caster, the affected
 * player when there is one, the spell's images and a variant-specific explanation. ExecuteSpell is
 * the entry point. It shows the control and hides every optional panel, then stores the spell
 * variant in _spellVariant. SetSpellImages and SetSpellText both read that field, so it must be
 * set before either runs. Exceptions inside the fill-in are shown in a message box and logged, but
 * the popup stays up either way. A background task always hides it six seconds later, and the OK
 * button can close it sooner.
 */
using CyneNor;
using CyneNor.Converters;
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucBountySpellExecuted.xaml
    /// </summary>
    public partial class ucBountySpellExecuted : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Variant of the spell being shown. ExecuteSpell writes it before calling SetSpellImages
        /// and SetSpellText, which pick their case from it.
        /// </summary>
        BountySpellVariant _spellVariant;
        /// <summary>
        /// Counts ExecuteSpell calls so only the latest delay hides the popup.
        /// </summary>
        int _hideToken;
        public ucBountySpellExecuted()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself makes any XAML bindings resolve against
            // its own members.
            DataContext = this;
        }

        public void ExecuteSpell(BountySpellExecutedModel model, Table table)
        {
            // Tour and Info are read outside the try block, so a failure here reaches the caller
            // instead of the message box.
            var tourament = table.Tour;
            var tableInfo = table.Info;
            Util.SetVisible(this, true);

            // Every optional section is reset first so panels from a previously shown spell don't
            // linger. The code below re-enables only what the current variant needs.
            Util.SetVisible(grAffectedPlayer, false);
            Util.SetVisible(bountySpell, false);
            Util.SetVisible(spSuddenDeath, false);
            Util.SetVisible(spRotateSeats, false);
            Util.SetVisible(spResurrection, false);
            Util.SetVisible(spImmunityPlayers, false);

            // Sound, images, caster card and text all share one try. A failure part-way leaves the
            // fields filled so far and keeps older values in the rest.
            try
            {
                SoundPlay.Play(SoundName.Spell);

                // Define spell variant
                _spellVariant = model.Spell;

                // This runs after _spellVariant is assigned so the images match the new spell.
                SetSpellImages();

                //Caster card update
                var casterTableId = tourament.GetIdTableOf(model.InitiatorPlayer.IdPlayer);
                System.Console.WriteLine($"Caster Table ID: {casterTableId}");
                var casterTI = OBROZO.Current.GetTable(casterTableId)?.Info;
                var casterPlayer = model.InitiatorPlayer;
                if (casterPlayer != null)
                {
                    txtCasterName.Text = casterPlayer.Name;
                    imgCasterAvatar.ImageUrl = ResourceManager.GetAvatarUrl(casterPlayer.AvatarURL);
                }

                //Affected player card update
                var affectedPlayers = model.AffectedPlayers;
                var currentTableId = tableInfo.Id;
                System.Console.WriteLine($"Current Table ID: {currentTableId}");

                // SetSpellText also turns on the Sudden Death, Resurrection and Rotate Seats
                // panels, so it has to come after the reset above.
                SetSpellText(model);

                // Aventário, Rotacionar assentos e Roubar Blind
                if (_spellVariant == BountySpellVariant.Immunity ||
                _spellVariant == BountySpellVariant.RotateSeats ||
                _spellVariant == BountySpellVariant.RobAPlayer)
                {
                    // Only these three variants show a target. The affected avatar appears with
                    // the spell icon between the two cards. For other variants both stay hidden
                    // and only the caster card is filled.
                    Util.SetVisible(grAffectedPlayer, true);
                    Util.SetVisible(bountySpell, true);

                    // The first entry in AffectedPlayers is the target. An empty list sets the
                    // avatar URL to null instead of keeping the previous one.
                    imgAffectedAvatar.ImageUrl = model.AffectedPlayers.Count > 0 ? ResourceManager.GetAvatarUrl(model.AffectedPlayers[0].AvatarURL) : null;
                }
            }
            catch (Exception e)
            {
                WPFMessageBox.Show(e.Message);
                Logger.Log("ERROR: Cannot execute spell", e);
            }

            // This runs on a thread-pool thread, so the hide goes through SetVisibleDispatch. Each
            // call starts its own six-second delay, and only the delay of the latest call hides
            // the popup.
            var hideToken = System.Threading.Interlocked.Increment(ref _hideToken);
            Task.Factory.StartNew(delegate ()
            {
                System.Threading.Thread.Sleep(6000);
                if (System.Threading.Volatile.Read(ref _hideToken) == hideToken)
                    Util.SetVisibleDispatch(this, false);
            });
        }

        /// <summary>
        /// Picks a title image and an icon for the current variant. A variant without a case leaves
        /// both null, which clears the images from the last spell.
        /// </summary>
        private void SetSpellImages()
        {
            ImageSource spellTitleImg = null;
            ImageSource spellLogoImg = null;
            switch (_spellVariant)
            {
                case BountySpellVariant.SuddenDeath:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_sudden_death_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_sudden_death_icon.png");
                    break;
                case BountySpellVariant.RobAPlayer:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_rob_a_player_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_rob_a_player_icon.png");
                    break;
                case BountySpellVariant.Resurrection:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_resurrection_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_resurrecition_icon.png");
                    break;
                case BountySpellVariant.SkipBlindOnce:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_skip_blinds_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_skip_blinds_icon.png");
                    break;
                case BountySpellVariant.RotateSeats:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_seat_change_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_seat_change_icon.png");
                    break;
                case BountySpellVariant.Immunity:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_immunity_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_immunity_icon.png");
                    break;
                case BountySpellVariant.ScanSpells:
                    spellTitleImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/spell_scan_logo.png");
                    spellLogoImg = Util.LoadEmbededImage("/SharedTheme;component/Images/BountySpells/Icons/spell_scan_icon.png");
                    break;
            }

            // The title image goes into imgSpellLogo at the top. The icon goes into bountySpell,
            // which sits between the two avatars.
            imgSpellLogo.Source = spellTitleImg;
            bountySpell.Source = spellLogoImg;
        }

        /// <summary>
        /// Writes the explanatory sentence into txtSpellInfo and fills and reveals the detail panel
        /// that belongs to the variant.
        /// </summary>
        private void SetSpellText(BountySpellExecutedModel model)
        {
            string strCasterInfo = string.Empty;
            var casterName = model.InitiatorPlayer.Name;
            // The spell's display name comes from the XAML converter, called directly with null
            // target type, parameter and culture. Only the Resurrection and Rotate Seats sentences
            // use it.
            var strSpell = $"{new BountySpellVariantToNameConverter().Convert(_spellVariant, null, null, null)}";
            // With the null-conditional check, a null or empty list gives an empty name instead of
            // throwing.
            var affectedPlayerName = model.AffectedPlayers?.Count > 0 ? model.AffectedPlayers[0].Name : string.Empty;
            switch (_spellVariant)
            {
                case BountySpellVariant.SuddenDeath:
                    Util.SetVisible(spSuddenDeath, true);

                    strCasterInfo = "Everyone loses chips in the amount of the shortest stack player on the tournament. Minus one chip.";

                    // For Sudden Death, the list mixes two kinds of entry. The one flagged
                    // InvolvedInSpellExecution is the shortest stack, and the unflagged ones are
                    // players who avoided the loss.
                    var shortestStackPlayer = model.AffectedPlayers.Find(x => x.InvolvedInSpellExecution);
                    txtShortestStackPlayerName.Text = shortestStackPlayer.Name;
                    // Example: with model.Chips at 499, the shortest stack shows 500 and everyone
                    // else loses 499, matching the "minus one chip" rule in the text.
                    txtShortestStackPlayerAmount.Text = (model.Chips + 1).ToString();

                    txtEveryoneLosesAmount.Text = (model.Chips).ToString();

                    var immunityPlayers = model.AffectedPlayers.FindAll(x => !x.InvolvedInSpellExecution);
                    // The immunity list appears only when at least one unflagged player exists.
                    // Otherwise it stays hidden from the reset in ExecuteSpell.
                    if (immunityPlayers.Count > 0)
                    {
                        Util.SetVisible(spImmunityPlayers, true);
                        var listPlayersName = string.Join(", ", immunityPlayers.Select(x => x.Name));
                        txtImmunityPlayers.Text = listPlayersName;
                    }

                    break;
                case BountySpellVariant.Resurrection: // RESURREIÇÃO
                    strCasterInfo = $"{casterName} has used {strSpell} spell to recover all the chips he lost in the all in.";
                    Util.SetVisible(spResurrection, true);
                    txtResurrectionAmount.Text = (model.Chips).ToString();
                    break;
                case BountySpellVariant.SkipBlindOnce:
                    strCasterInfo = $"By using this spell, {casterName} will skip one round of blinds.";
                    break;
                case BountySpellVariant.RotateSeats:
                    strCasterInfo = $"{casterName} used {strSpell} spell to switch seats with {affectedPlayerName}.";

                    // The Rotate Seats panel appears only when the first affected player used
                    // immunity. A null or empty list yields false.
                    var usedImmunity = model.AffectedPlayers?.Count > 0 && model.AffectedPlayers[0].UsedImmunity;

                    Util.SetVisible(spRotateSeats, usedImmunity);

                    txtImmunityPlayer.Text = affectedPlayerName;
                    break;
                case BountySpellVariant.Immunity:
                    strCasterInfo = $"{casterName} blocked Sudden Death by using {strSpell} spell.";

                    break;
                case BountySpellVariant.ScanSpells:
                    strCasterInfo = "Everyones hidden spells are now revealed.";
                    break;
                // Variants without a case here, RobAPlayer among them, leave txtSpellInfo empty.
                default:
                    break;
            }
            txtSpellInfo.Text = strCasterInfo;
        }

        /// <summary>
        /// This closes the popup early. The six-second hide task from ExecuteSpell still runs
        /// afterwards.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
