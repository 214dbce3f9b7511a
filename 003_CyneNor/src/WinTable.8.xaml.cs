using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Network;
using CyneNor.Server;
using CyneNor.uc;
using CyneNor.uc.MVVM.View;
using CyneNor.uc.MVVM.View.MiningLoungeUC;
using CyneNor.uc.MVVM.ViewModel.FormatMix;
using SharedTheme.Models.UC.AdventCalendar;
using SharedTheme.uc.MVVM.View;
using SharedTheme.uc.MVVM.View.TableBanner;
using SharedTheme.uc.MVVM.ViewModel;
using SharedTheme.uc.MVVM.ViewModel.MiningLounge;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WpfAnimatedGif;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, IWinTable, System.ComponentModel.INotifyPropertyChanged
    {
        public class CardMovingData
        {
            public int CardIndex { get; set; }
            public ucPlayer UcPlayer { get; set; }
        }
    }
}
