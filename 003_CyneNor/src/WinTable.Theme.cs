/*
 * Applies the user's visual theme to the table window. It first repairs missing or unknown table
 * and background image settings, then chooses oval or racetrack artwork and sets the card back,
 * logo styles, background image and table image. Each of the fixed theme names loads its artwork
 * from its own folder under the Theme assembly's Themes path. Any other theme name uses the user's
 * own table image, background and card back instead. Finally, at most one table logo is shown, the
 * one matching the layout, and none while hand logging is enabled. Corrected settings are written
 * back into SettingsUser.Current as a side effect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Timers;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using CustomChromeLibrary;
using CyneNor.Common;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms.VisualStyles;
using System.Runtime;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Windows.Media.TextFormatting;
using System.Security.Cryptography;
using static CyneNor.Table;
using Table = CyneNor.Table;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, INotifyPropertyChanged, IWinTable
    {
        private void SetBackgroundAndSpecialTheme()
        {
            // Only a value equal to true counts as racetrack; false, and null if the setting is
            // nullable, both give an oval table.
            Table.IsRaceTrack = SettingsUser.Current.IsRacetrackTable == true ? true : false;
            // Null settings get the program defaults first, and the list check below still applies
            // to them, so a default that is not in the list is replaced as well.
            if (SettingsUser.Current.TableImage == null)
            {
                SettingsUser.Current.TableImage = SettingsProgram.DefaultTable;
            }
            if (SettingsUser.Current.TableBackground == null)
            {
                SettingsUser.Current.TableBackground = SettingsProgram.DefaultBackground;
            }
            var tableImageFile = SettingsUser.Current.TableImage;
            var tableBackgroundFile = SettingsUser.Current.TableBackground;
            // A blank name or one not in the known list is replaced by the list's first entry, and
            // that entry is stored back into the user settings. First() throws if the list is
            // empty.
            if (string.IsNullOrWhiteSpace(tableImageFile) || !SettingsProgram.TableImagesFileName.Contains(tableImageFile))
            {
                tableImageFile = SettingsUser.Current.TableImage = SettingsProgram.TableImagesFileName.First();
            }
            if (string.IsNullOrWhiteSpace(tableBackgroundFile) || !SettingsProgram.TableBackgroundsFileName.Contains(tableBackgroundFile))
            {
                tableBackgroundFile = SettingsUser.Current.TableBackground = SettingsProgram.TableBackgroundsFileName.First();
            }
            // This suffix is appended to the artwork file names. For example, the Neon theme on a
            // racetrack table loads backgroundNeonRT.jpg and tableNeonRT.png.
            var racetrack = SettingsUser.Current.IsRacetrackTable == true ? "RT" : "Oval";
            // When the program setting is on, backgrounds always use the RT file even on oval
            // tables. For example, an oval Halloween table loads backgroundHalloweenRT.jpg but
            // tableHalloweenOval.png.
            var racetrackBackground = SettingsProgram.SameBackgroundForRTAndOval ? "RT" : racetrack;
            var christmas = "Christmas";
            var starWars = "StarWars";
            var halloween = "Halloween";
            var ghostKid = "GhostKid";
            var Football = "Football";
            var Cyrazo = "Cyrazo";
            var Neon = "Neon";
            var Ice = "Ice";
            // Theme names are compared with ordinal, case-sensitive string.Equals. A null
            // ThemeName matches no branch and falls through to the default branch.
            if (christmas.Equals(SettingsUser.Current.ThemeName))
            {
                // Christmas is the only branch that shows the snow animation. Every other branch
                // hides it, so switching away from Christmas removes the snow.
                Util.SetVisible(this.animatedSnow1, true);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{christmas}/card_back_1.png"));

                // Logo styles are looked up by the theme name plus a fixed suffix. A missing
                // resource key makes the cast yield null, which leaves the logo unstyled.
                this.tableLogoOval.Style = Application.Current.Resources[christmas + "TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources[christmas + "TableLogoRacetrack"] as Style;

                // Unlike the other themes, Christmas builds its background name from the layout
                // suffix rather than racetrackBackground, so SameBackgroundForRTAndOval has no
                // effect here.
                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{christmas}/background{christmas}{racetrack}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{christmas}/table{christmas}{racetrack}.png");
            }
            else if (starWars.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{starWars}/card_back_1.png"));

                // Star Wars uses the shared default logo styles rather than theme-prefixed ones,
                // and Ice does the same.
                this.tableLogoOval.Style = Application.Current.Resources["TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources["TableLogoRacetrack"] as Style;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{starWars}/background{starWars}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{starWars}/table{starWars}{racetrack}.png");
            }
            else if (Neon.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{Neon}/card_back_1.png"));

                this.tableLogoOval.Style = Application.Current.Resources[Neon + "TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources[Neon + "TableLogoRacetrack"] as Style;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Neon}/background{Neon}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Neon}/table{Neon}{racetrack}.png");
            }
            else if (halloween.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{halloween}/card_back_1.png"));

                this.tableLogoOval.Style = Application.Current.Resources[halloween + "TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources[halloween + "TableLogoRacetrack"] as Style;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{halloween}/background{halloween}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{halloween}/table{halloween}{racetrack}.png");
            }
            else if (ghostKid.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{ghostKid}/card_back_1.png"));

                this.tableLogoOval.Style = Application.Current.Resources[ghostKid + "TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources[ghostKid + "TableLogoRacetrack"] as Style;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{ghostKid}/background{ghostKid}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{ghostKid}/table{ghostKid}{racetrack}.png");
            }
            else if (Football.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{Football}/card_back_1.png"));

                // Football clears both logo styles instead of assigning one.
                this.tableLogoOval.Style = null;
                this.tableLogoRacetrack.Style = null;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Football}/background{Football}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Football}/table{Football}{racetrack}.png");
            }
            else if (Ice.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{Ice}/card_back_1.png"));

                this.tableLogoOval.Style = Application.Current.Resources["TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources["TableLogoRacetrack"] as Style;


                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Ice}/background{Ice}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Ice}/table{Ice}{racetrack}.png");
            }
            else if (Cyrazo.Equals(SettingsUser.Current.ThemeName))
            {
                Util.SetVisible(this.animatedSnow1, false);

                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Themes/{Cyrazo}/card_back_1.png"));

                this.tableLogoOval.Style = Application.Current.Resources[Cyrazo + "TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources[Cyrazo + "TableLogoRacetrack"] as Style;

                this.imgBackground.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Cyrazo}/background{Cyrazo}{racetrackBackground}.jpg");
                this.imgTable.Source = Util.LoadEmbededImage($"/Theme;component/Images/Themes/{Cyrazo}/table{Cyrazo}{racetrack}.png");
            }
            else
            {
                Util.SetVisible(this.animatedSnow1, false);

                // Outside the named themes, the card back comes from the user's CardsBack choice
                // under the Cards folder rather than from a theme folder.
                CardExt.ImageBack = Util.SafeCreateBitmapImage(Util.PathToAppUri($"/Theme;component/Images/Cards/{CardExt.GetCardBackName(SettingsUser.Current.CardsBack)}.png"));

                this.tableLogoOval.Style = Application.Current.Resources["TableLogoOval"] as Style;
                this.tableLogoRacetrack.Style = Application.Current.Resources["TableLogoRacetrack"] as Style;

                // The name passed combines the validated file name with the layout suffix, for
                // example a file name X on an oval table becomes XOval. This load is outside the
                // try below.
                this.imgTable.Source = Util.LoadEmbededImage(GetTableImageName($"{tableImageFile}{racetrack}"));

                try
                {
                    // The background name is built the same way but with the background suffix, so
                    // it may end in RT even on an oval table.
                    this.imgBackground.Source = Util.LoadEmbededImage(GetTableBackgroundName($"{tableBackgroundFile}{racetrackBackground}"));
                    // Opacity is reset to full because an earlier fallback may have left it dimmed
                    // at 0.3.
                    this.imgBackground.Opacity = 1;
                }
                catch (Exception)
                {
                    // default background if the image cannot be found
                    this.imgBackground.Source = Util.LoadEmbededImage("/Theme;component/Images/main_bg.jpg");
                    // The generic image is dimmed so it stands out less than a real table
                    // background.
                    this.imgBackground.Opacity = 0.3;
                }
            }
            // The logo choice here reads this window's IsRaceTrack, not the local racetrack
            // string.
            if (this.IsRaceTrack)
            {
                // Both logos are hidden first so that, whatever an earlier call showed, only the
                // logo for the current layout can end up visible.
                Util.SetVisible(this.tableLogoRacetrack, false);
                Util.SetVisible(this.tableLogoOval, false);
                // While hand logging is enabled, both logos stay hidden. Otherwise the racetrack
                // logo follows ShowLogoOnTable.
                if (!HandLogger.EnableHandLogging)
                {
                    Util.SetVisible(this.tableLogoRacetrack, SettingsProgram.ShowLogoOnTable);
                }
            }
            else
            {
                Util.SetVisible(this.tableLogoOval, false);
                Util.SetVisible(this.tableLogoRacetrack, false);
                if (!HandLogger.EnableHandLogging)
                {
                    // This mirrors the racetrack branch: the oval logo is shown only when hand
                    // logging is off and ShowLogoOnTable is set.
                    Util.SetVisible(this.tableLogoOval, SettingsProgram.ShowLogoOnTable);
                }
            }
        }
    }
}
