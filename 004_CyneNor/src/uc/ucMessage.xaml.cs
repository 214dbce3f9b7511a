namespace CyneNor.uc
{
  /// <summary>
  /// Interaction logic for ucMessage.xaml
  /// </summary>
  using System;
  using System.ComponentModel;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;

  using CyneNorServer;

  /// <summary>
  /// Interaction logic for ucMessage.xaml
  /// </summary>
  public partial class ucMessage : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ucMessage"/> class.
    /// </summary>
    public ucMessage()
    {
      this.InitializeComponent();
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        this.Translate();
      }

      OBROZO.Current.OnServerMsg += this.Current_OnServerMsg;
    }

    /// <summary>
    /// Translates this instance.
    /// </summary>
    private void Translate()
    {
      this.cmdHide.Content = Dic.Get("TableHideMessage");
    }

    /// <summary>
    /// Gets or sets the context.
    /// </summary>
    /// <value>The context.</value>
    public Table Context { get; set; }

    /// <summary>
    /// Handles the Unloaded event of the UserControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      OBROZO.Current.OnServerMsg -= this.Current_OnServerMsg;
    }

    /// <summary>
    /// Gets or sets the type of the MSG.
    /// </summary>
    /// <value>The type of the MSG.</value>
    private MessageType MsgType { get; set; }

    /// <summary>
    /// Handles the OnServerMsg event of the Current control.
    /// </summary>
    /// <param name="sender">The <see cref="OBROZO"/> instance containing the event data.</param>
    /// <param name="msg">Le message du serveur.</param>
    private void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
    {
      switch (msg.Type)
      {
        case ServerMsgType.Text:
          if (msg.IdTable == 0 || msg.IdTable == this.Context.Id)
          {
            this.SetMessage(msg.Text, null, MessageType.ServerMessage);
          }

          break;

        case ServerMsgType.Shutdown:
          this.SetMessage("Server is shutting down!", null, MessageType.ServerShuttingDown);
          break;
      }
    }

    /// <summary>
    /// Called when [table MSG].
    /// </summary>
    /// <param name="msg">The MSG.</param>
    public void OnTableMsg(ServerMsg msg)
    {
      if (msg.IdPlayer != OBROZO.Current.MyId)
      {
        return;
      }

      switch (msg.Type)
      {
        case ServerMsgType.Status:
          switch ((PlayerStatus)msg.Value)
          {
            case PlayerStatus.Sitted:
            case PlayerStatus.Rebuy:
              if (this.MsgType == MessageType.ImBack)
              {
                this.HideDispatch();
              }

              break;

            case PlayerStatus.SitOut:
              this.SetMessage(Dic.Get("TableSitOut"), Dic.Get("TableSitOutGetBack"), MessageType.ImBack);
              break;
          }

          break;
      }
    }

    /// <summary>
    /// Sets the message.
    /// </summary>
    /// <param name="messageText">The message text.</param>
    /// <param name="timeVisible">The time visible.</param>
    public void SetMessage(string messageText, TimeSpan? timeVisible = null)
    {
      this.SetMessage(messageText, null, MessageType.Information, timeVisible);
    }

    /// <summary>
    /// Sets the message.
    /// </summary>
    /// <param name="messageText">The message text.</param>
    /// <param name="buttonText">The text of the button</param>
    /// <param name="timeVisible">The time visible.</param>
    public void SetMessage(string messageText, string buttonText, MessageType tag, TimeSpan? timeVisible = null)
    {
      this.MsgType = tag;
      this.Dispatcher.BeginInvoke(
        new Action(
          () =>
            {
              if (messageText == null)
              {
                this.lblMessage.Visibility = Visibility.Collapsed;
              }
              else
              {
                this.lblMessage.Text = messageText;
                this.lblMessage.Visibility = Visibility.Visible;
              }

              Util.SetVisible(this.cmdOk, !string.IsNullOrEmpty(buttonText));
              this.cmdOk.Content = buttonText;

              this.Visibility = Visibility.Visible;
            }));

      if (timeVisible != null)
      {
        TimeSpan d = (TimeSpan)timeVisible;
        Task.Factory.StartNew(
          () =>
            {
              System.Threading.Thread.Sleep(d);
              if (this.MsgType == tag)
              {
                this.HideDispatch();
              }
            });
      }
    }

    /// <summary>
    ///     Handles the Click event of the cmdHide control.
    ///     Cache le message
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void cmdHide_Click(object sender, RoutedEventArgs e)
    {
      this.Hide();
    }

    /// <summary>
    /// Handles the Click event of the cmdOk control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void cmdOk_Click(object sender, RoutedEventArgs e)
    {
      if (this.MsgType == MessageType.ImBack)
      {
        OBROZO.Current.ChangeStatus(this.Context.Id, PlayerStatus.Sitted);
      }
      else if (this.MsgType == MessageType.Collapse)
      {
        Window.GetWindow(this).Close();
        return;
      }

      this.Hide();
    }

    /// <summary>
    ///     Cache le message.
    /// </summary>
    private void HideDispatch()
    {
      this.Dispatcher.BeginInvoke(new Action(this.Hide));
    }

    /// <summary>
    ///     Cache le message.
    /// </summary>
    private void Hide()
    {
      this.MsgType = MessageType.None;
      this.Visibility = Visibility.Collapsed;
    }
  }
}
