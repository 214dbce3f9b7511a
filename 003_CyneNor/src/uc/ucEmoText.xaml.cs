/*
 * Shows the text-type emoticons from OBROZO.Current as a clickable panel and sends the chosen one
 * to the table held in Context. A click runs ShowEmoticonCommand, which dims the panel, sends the
 * message and restores the panel after a per-player delay on a background task. SetEnable lets the
 * host grey the panel out, with a reason, when the player is not seated or someone is all in.
 */
using CyneNor.Common;
using CyneNor.Models;
using CyneNor.Server;
using CyneNor.Server.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucEmoText.xaml
    /// </summary>
    public partial class ucEmoText : UserControl
    {
        List<Emoticon> _emoticons;
        public ucEmoText()
        {
            InitializeComponent();
            DataContext = this;
            txtEmoticonIsPlaying.Text = Dic.Get("EmoticonIsPlaying");
            txtDisableReason.Text = Dic.Get("TableChatDisabledEmoticonsExceeded");
            // Subscribed here, again on each Loaded, and removed on Unloaded. Removing before
            // adding in Loaded keeps a single subscription whether the control is loaded right
            // after construction or reloaded.
            OBROZO.Current.OnCustomMessage += new OBROZO.OnCustomMessageHandler(Current_OnCustomMessage);
            Loaded += (s, e) =>
            {
                OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;
                OBROZO.Current.OnCustomMessage += Current_OnCustomMessage;
            };
            Unloaded += (s, e) => OBROZO.Current.OnCustomMessage -= Current_OnCustomMessage;

            if (OBROZO.Current.Emoticons != null)
            {
                // Only emoticons whose Type is "text" are listed. With no emoticon list at all,
                // the whole control is collapsed and UC_Loaded is never hooked.
                _emoticons = OBROZO.Current.Emoticons.FindAll(x => x.Type == "text");
                chatPanel.ItemsSource = _emoticons;
                Loaded += UC_Loaded;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

        }

        private void UC_Loaded(object sender, RoutedEventArgs e)
        {
            // Hides the containing tab when the filtered list is empty, so no blank tab shows.
            // This is skipped when no TabContainer was bound.
            if (TabContainer != null)
            {
                if (_emoticons == null || _emoticons.Count == 0)
                {
                    TabContainer.Visibility = Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Set by the host. Only SendMsg reads it, and nothing is sent while it is null.
        /// </summary>
        public Table Context { private get; set; }

        /// <summary>
        /// Lets XAML bind the tab element that UC_Loaded collapses when there are no emoticons.
        /// </summary>
        public static readonly DependencyProperty TabContainerProperty = DependencyProperty.Register("TabContainer",
            typeof(UIElement), typeof(ucEmoText), new PropertyMetadata(default(UIElement)));

        public UIElement TabContainer
        {
            get => (UIElement)GetValue(TabContainerProperty);
            set => SetValue(TabContainerProperty, value);
        }

        public void SetEnable(bool isSitAtTable, bool someoneIsAllIn)
        {
            // Not being seated takes priority over the all-in check, and only this branch hides
            // txtDisableReason2.
            if (!isSitAtTable)
            {
                txtDisableReason.Text = Dic.Get("TableChatDisabledNotSit");
                txtDisableReason.Visibility = Visibility.Visible;
                txtDisableReason2.Visibility = Visibility.Collapsed;
                chatPanel.Opacity = 0.1;
                return;
            }

            if (someoneIsAllIn)
            {
                txtDisableReason.Text = Dic.Get("TableChatDisabledAllIn");
                txtDisableReason.Visibility = Visibility.Visible;
                chatPanel.Opacity = 0.1;
                return;
            }

            txtDisableReason.Visibility = Visibility.Collapsed;
            chatPanel.Opacity = 1;
        }

        private void SendMsg(int emoticonId)
        {
            if (Context != null)
                OBROZO.Current.SendEmoticonChatMessage(Context.Id,emoticonId);
        }

        void Current_OnCustomMessage(OBROZO sender, CustomMessageType type, object msg)
        {
            if (type == CustomMessageType.EmoticonsInfo)
            {
                this.Dispatcher.BeginInvoke(() =>
                      {
                      });
            }
        }

        private ICommand showEmoticonCommand;
        public ICommand ShowEmoticonCommand
        {
            // Created once on first read and reused, so bindings always see the same command
            // instance.
            get { return showEmoticonCommand ?? (showEmoticonCommand = new RelayCommand(param => this.ShowEmoticonCommandExecute(param))); }
        }

        private void ShowEmoticonCommandExecute(object param)
        {
            chatPanel.Opacity = 0.5;
            Util.SetVisible(txtEmoticonIsPlaying, true);
            var emoticon = param as Emoticon;
            SendMsg(emoticon.Id);
            // The wait runs off the UI thread so the UI stays responsive. The control changes go
            // back through the Dispatcher because they must run on the UI thread.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(SettingsLocal.Current.EmoDelayPerPlayer);
                this.Dispatcher.BeginInvoke(() =>
                {
                    chatPanel.Opacity = 1;
                    Util.SetVisible(txtEmoticonIsPlaying, false);
                });
            });
        }
    }
}
