/*
 * Displays a message banner over a table and hides it again on request or after a delay. Messages
 * come from three places. Server-wide admin events are subscribed in the constructor and
 * unsubscribed on Unloaded. Table status messages are passed to OnTableMsg, and other code can
 * call SetMessage directly. SetMessage records the message type and bumps a version counter before
 * updating the UI through the dispatcher. An optional delayed hide fires only if no newer message
 * replaced it. The OK button acts on the current MsgType, and Context must be set before admin
 * table messages or an ImBack click arrive.
 */
using CyneNor.Server;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucMessage.xaml
    /// </summary>
    public partial class ucMessage 
    {
        public ucMessage()
        {
            InitializeComponent();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }

            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }
        private void Translate()
        {
            cmdHide.Content = Dic.Get("TableHideMessage");
        }

        public Table Context { get; set; }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }
        private MessageType MsgType { get; set; }
        /// <summary>
        /// Increments on every SetMessage so a pending timed hide can tell whether its message is
        /// still the one shown.
        /// </summary>
        private int _msgVersion;
        private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            switch (msg.Type)
            {
                case ServerMsgType.AdminMsg:
                    // IdTable 0 is treated as addressed to every table. These admin messages hide
                    // themselves after three seconds.
                    if (msg.IdTable == 0 || msg.IdTable == Context.Id)
                    {
                        SetMessage(msg.Text, null, MessageType.ServerMessage, TimeSpan.FromSeconds(3));
                    }
                    break;

                case ServerMsgType.AdminShuttingDown:
                    // No timeout is given, so the shutdown notice stays until the user hides it.
                    SetMessage("Server is shutting down!", null, MessageType.ServerShuttingDown);
                    break;
            }
        }        

        public void OnTableMsg(ServerMsg msg)
        {
            // Only status changes of the local player are handled; the value is cast through int
            // into PlayerStatus.
            if (msg.IdPlayer == OBROZO.Current.MyId)
            {
                if (msg.Type == ServerMsgType.PlayerStatus)
                {
                    var status = (PlayerStatus)(int)msg.Value;
                    switch (status)
                    {
                        case PlayerStatus.SitoutNextHand:
                            SetMessage(Dic.Get("TableSitoutNextHandMsg"), Dic.Get("TableSitOutGetBack"), MessageType.ImBack);
                            break;

                        case PlayerStatus.SitoutNextBB:
                            SetMessage(Dic.Get("TableSitoutNextBBMsg"), Dic.Get("TableSitOutGetBack"), MessageType.ImBack);
                            break;

                        case PlayerStatus.Ready:
                            if (MsgType == MessageType.ImBack)
                            {
                                HideDispatch();
                            }
                            break;
                    }
                }                
            }
        }
        public void SetMessage(string messageText, TimeSpan? timeVisible = null)
        {
            SetMessage(messageText, null, MessageType.Information, timeVisible);
        }
        public void SetMessage(string messageText, string buttonText, MessageType messageType, TimeSpan? timeVisible = null)
        {
            // MsgType and the version change at once on the calling thread, while the visible
            // update is queued to the UI thread.
            MsgType = messageType;
            var version = Interlocked.Increment(ref _msgVersion);
            this
                .Dispatcher
                .BeginInvoke(new Action(() =>
                {
                    // A null text collapses the label, and the OK button is shown only for a
                    // non-empty button text.
                    if (messageText == null)
                    {
                        lblMessage.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        lblMessage.Text = messageText;
                        lblMessage.Visibility = Visibility.Visible;
                    }
                    Util.SetVisible(cmdOk, !string.IsNullOrEmpty(buttonText));
                    cmdOk.Content = buttonText;
                    Visibility = Visibility.Visible;
                }));
                
            if (timeVisible != null)
            {
                // Example: message A with 3 s, then message B one second later. When A's timer
                // wakes, the version is 2, not 1, so B stays visible. Both type and version must
                // match for the hide to run.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(timeVisible.Value);
                    if (MsgType == messageType && version == Volatile.Read(ref _msgVersion))
                    {
                        HideDispatch();
                    }
                });
            }
        }
        private void cmdHide_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
        private void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            if (MsgType == MessageType.ImBack)
            {
                OBROZO.Current.ChangeStatus(Context.Id, PlayerStatus.Ready);
            }
            else if (MsgType == MessageType.Collapse)
            {
                // Collapse closes the hosting window and returns without the Hide call.
                Window.GetWindow(this).Close();
                return;
            }
            Hide();
        }
        private void HideDispatch()
        {
            this
                .Dispatcher
                .BeginInvoke(new Action(() =>
                {
                    Hide();
                }));
        }
        private void Hide()
        {
            // Resetting to None makes later Ready statuses and pending timed hides no-ops until a
            // new message is set.
            MsgType = MessageType.None;
            Visibility = Visibility.Collapsed;
        }
    }

    public enum MessageType
    {
        None,
        Information,
        ImBack,
        AllowLobbyBuyChips,
        Collapse,
        ServerMessage,
        ServerShuttingDown
    }
}
