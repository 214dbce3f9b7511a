using Microsoft.Win32;
using Newtonsoft.Json;
using CyneNor;
using CyneNor.Models;
using CyneNor.Server;
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// UI control for the anti-bot captcha dialog.
    /// Displays multiple image options and allows the user to select the correct one.
    /// </summary>
    public partial class ucCaptcha : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes the captcha control.
        /// </summary>
        public ucCaptcha()
        {
            InitializeComponent();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                Translate();
            }
        }

        /// <summary>
        /// Applies translations (currently placeholder).
        /// </summary>
        private void Translate()
        {
        }

        /// <summary>
        /// ID of the table this captcha belongs to.
        /// </summary>
        public int TableId { get; set; }

        /// <summary>
        /// The currently displayed captcha question.
        /// </summary>
        public AntiBotQuestion Question { get; set; }

        /// <summary>
        /// Sets the current captcha question and updates the UI.
        /// </summary>
        public void SetQuestion(AntiBotQuestion question, int tableId)
        {
            Visibility = Visibility.Visible;
            this.Question = question;
            this.TableId = tableId;

            txtQuestion.Text = question.QuestionText;
            txtText.Text = question.Text;

            btn1.IsChecked = false;
            btn2.IsChecked = false;
            btn3.IsChecked = false;
            btn4.IsChecked = false;
            btnVerify.IsEnabled = false;

            btn1.Content = Util.SafeCreateBitmapImage(new Uri(question.Image1));
            btn2.Content = Util.SafeCreateBitmapImage(new Uri(question.Image2));
            btn3.Content = Util.SafeCreateBitmapImage(new Uri(question.Image3));
            btn4.Content = Util.SafeCreateBitmapImage(new Uri(question.Image4));

            btnSkip.IsEnabled = !question.ForcePopup;

            if (question.SkippedCount > 0)
            {
                txtSkipCountInfo.Visibility = Visibility.Visible;
                txtSkipCount.Text = question.SkippedCount.ToString();
            }
            else
            {
                txtSkipCountInfo.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handles verification button click, sends user's answer.
        /// </summary>
        private void btnVerify_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;

            long answerNumber = 0;
            if (btn1.IsChecked == true) answerNumber = 1;
            else if (btn2.IsChecked == true) answerNumber = 2;
            else if (btn3.IsChecked == true) answerNumber = 3;
            else if (btn4.IsChecked == true) answerNumber = 4;

            OBROZO.Current.Send(new ClientMsg() {
                Type = ClientMsgType.AntiBotAnswer,
                IdTable = TableId,
                Value = Question.AnswerId,
                Value2 = Question.Id,
                Value3 = answerNumber
            });
        }

        /// <summary>
        /// Handles skip button click, sends skip request.
        /// </summary>
        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;

            OBROZO.Current.Send(new ClientMsg()
            {
                Type = ClientMsgType.AntiBotAnswer,
                IdTable = TableId,
                Value = Question.AnswerId,
                Value2 = Question.Id,
                Value3 = 0
            });
        }

        /// <summary>
        /// Enables Verify button when any answer is selected.
        /// </summary>
        private void btn_Checked(object sender, RoutedEventArgs e)
        {
            btnVerify.IsEnabled = true;
        }
    }
}
