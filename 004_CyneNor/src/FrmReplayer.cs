/*
 * Replays one hand in an embedded browser. ViewHandReplay brings an open window for the same hand
 * to front, or else creates a window and calls RePlayHand, which points the browser at the replay
 * page and subscribes to page-load and server-message events. Once the page loads, a ReplayHand
 * request is sent, and the matching reply's text goes to the page's PlayHand script.
 */
using System;
using System.Windows.Forms;
using CyneNor.Server;

namespace CyneNor
{
    public partial class FrmReplayer : Form
    {
        public FrmReplayer()
        {
            InitializeComponent();
        }

        private long HandNumber
        {
            get;
            set;
        }

        private void RePlayHand(long handNumber)
        {
            HandNumber = handNumber;
            Text = Dic.Get("ButtonReplayHand") + " #" + handNumber;
            webBrowser1.ScriptErrorsSuppressed = false;
            webBrowser1.Url = new Uri("http://cr.cardroom.example/replayer/handHistory.html", UriKind.Absolute);
            webBrowser1.DocumentCompleted += webBrowser1_DocumentCompleted;
            OBROZO.Current.OnServerMsg += Current_OnServerMsg;
        }

        void Current_OnServerMsg(OBROZO sender, ServerMsg msg)
        {
            // Each window keeps only replies whose Value equals its own HandNumber.
            if (msg.Type == ServerMsgType.HandReplay && msg.Value == HandNumber)
            {
                // BeginInvoke moves the script call onto the form's thread, which the WebBrowser
                // control requires.
                this.BeginInvoke(new Action(() =>
                    {
                        webBrowser1.Document.InvokeScript("PlayHand", new object[]{msg.Text});
                    }));
            }
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Removing the handler first sends the request only once, even if DocumentCompleted
            // fires again.
            webBrowser1.DocumentCompleted -= webBrowser1_DocumentCompleted;
            OBROZO.Current.Send(new ClientMsg() {Type = ClientMsgType.HandReplay, Value = HandNumber});
        }

        private void FrmReplayer_Load(object sender, EventArgs e)
        {
        }

        private void FrmReplayer_FormClosed(object sender, FormClosedEventArgs e)
        {
            webBrowser1.DocumentCompleted -= webBrowser1_DocumentCompleted;
            // Without this, the closed form would keep receiving messages through OBROZO.Current.
            OBROZO.Current.OnServerMsg -= Current_OnServerMsg;
        }

        public static void ViewHandReplay(long handNumber)
        {
            foreach (Form win in System.Windows.Forms.Application.OpenForms)
            {
                if (win is FrmReplayer && (win as FrmReplayer).HandNumber == handNumber)
                {
                    win.Activate();
                    return;
                }
            }
            var frm = new FrmReplayer();
            frm.RePlayHand(handNumber);
            frm.Show();
        }
    }
}
