/*
 * Declares a small mutable holder nested in the window class that pairs an integer card index with
 * a ucPlayer reference, so both travel together as one object.
 */
using CustomChromeLibrary;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.uc;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CyneNor
{
    public partial class WinTable : CustomChromeWindow, IWinTable, System.ComponentModel.INotifyPropertyChanged
    {
        public class CardMovingData
        {
            /// <summary>
            /// No range check is made, so any int can be stored, negative ones included.
            /// </summary>
            public int CardIndex { get; set; }
            /// <summary>
            /// Starts as null until it is assigned.
            /// </summary>
            public ucPlayer UcPlayer { get; set; }
        }
    }
}
