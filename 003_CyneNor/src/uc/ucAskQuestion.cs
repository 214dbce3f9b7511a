/*
 * Shows a question with two answer buttons and an optional time limit. Display stores the
 * AskQuestion, fills the text and labels and shows the control. With a positive Timeout, it starts
 * a colour-changing, shrinking bar and a one-shot timer that hide the control after the same
 * number of milliseconds. Either button sends the question's Callback as the message type, with
 * its table id and 1 for yes or 0 for no.
 */
using CyneNor.Models;
using CyneNor.Server;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;
using System.ComponentModel;
using System;

namespace CyneNor.uc
{
    public partial class ucAskQuestion : UserControl
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why timer_Elapsed
        /// hides through SetVisibleDispatch.
        /// </summary>
        private Timer _timer;
        AskQuestion _askQuestion;

        public ucAskQuestion()
        {
            InitializeComponent();
            _timer = new Timer();

            // Dictionary lookups are skipped in the designer, where the buttons keep no text.
            if (!DesignerProperties.GetIsInDesignMode(this))
                Translate();
        }

        private void Translate()
        {
            cmdYes.Content = Dic.Get("GlobalYes");
            cmdNo.Content = Dic.Get("GlobalNo");
        }

        public void Display(AskQuestion aq)
        {
            _timer.Stop();
            _askQuestion = aq;
            lblQuestion.Text = aq.Text;
            // For yes/no questions, the question's own labels replace the translated defaults.
            // Other types keep whatever labels were set last.
            if (aq.QuestionType == QuestionType.YesNo)
            {
                cmdYes.Content = aq.YesText;
                cmdNo.Content = aq.NoText;
            }

            Util.SetVisibleDispatch(this, true);
            // Timeout is read as milliseconds for both the animation and the timer. Zero or below
            // means the question stays until answered.
            if (aq.Timeout > 0)
            {
                var time = aq.Timeout;
                StartAnimation(time);

                // AutoReset false makes the timer fire once per start.
                _timer.AutoReset = false;
                _timer.Interval = time;
                _timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
                _timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                _timer.Start();
            }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Util.SetVisibleDispatch(this, false);
        }

        private void cmdYes_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Callback is cast directly to the message type, so the server decides which message
            // the answer becomes.
            OBROZO.Current.Send(new ClientMsg
            {
                Type = (ClientMsgType)_askQuestion.Callback,
                IdTable = _askQuestion.IdTable,
                Value2 = 1
            });
            Util.SetVisible(this, false);
        }

        private void cmdNo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OBROZO.Current.Send(new ClientMsg
            {
                Type = (ClientMsgType)_askQuestion.Callback,
                IdTable = _askQuestion.IdTable,
                Value2 = 0
            });
            Util.SetVisibleDispatch(this, false);
        }

        /// <summary>
        /// The storyboard is built inside BeginInvoke on divTimer's dispatcher, so it runs on the
        /// UI thread whichever thread called Display.
        /// </summary>
        void StartAnimation(int timeMs)
        {
            var timespan = TimeSpan.FromMilliseconds(timeMs);
            Duration duration = new Duration(timespan);

            divTimer.Dispatcher.BeginInvoke(new Action(() =>
            {
                Storyboard storyboard = new Storyboard();

                // Animação de mudança de cor
                ColorAnimationUsingKeyFrames colorAnimation = new ColorAnimationUsingKeyFrames();
                colorAnimation.Duration = duration;

                // Adiciona transições de cor: verde -> amarelo -> vermelho
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(0, 255, 0), KeyTime.FromPercent(0.0)));
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 255, 0), KeyTime.FromPercent(0.5)));
                colorAnimation.KeyFrames.Add(new EasingColorKeyFrame(Color.FromRgb(255, 0, 0), KeyTime.FromPercent(1.0)));

                // Both animations share one duration. Example: 10000 ms turns the bar yellow at 5
                // s and red at 10 s, while it shrinks from 300 to 0 pixels at 30 per second.
                Storyboard.SetTargetProperty(colorAnimation, new PropertyPath("(Border.Background).(SolidColorBrush.Color)"));
                storyboard.Children.Add(colorAnimation);

                // Animação da largura do retângulo (de 300 para 0)
                DoubleAnimation widthAnimation = new DoubleAnimation(300, 0, duration);
                Storyboard.SetTargetProperty(widthAnimation, new PropertyPath(Border.WidthProperty));
                storyboard.Children.Add(widthAnimation);

                // Neither animation names a target, so Begin(divTimer) applies both to divTimer.
                storyboard.Begin(divTimer);
            }));
        }
    }
}
