using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyneNor.uc
{
    /// <summary>
    /// The note and colour a player keeps on another player, asked for from the table.
    /// </summary>
    public partial class ucSetPlayerNote : UserControl
    {
        private static readonly Color[] NoteColors = { Color.FromRgb(0xE5, 0x39, 0x35), Color.FromRgb(0xFB, 0x8C, 0x00), Color.FromRgb(0xFD, 0xD8, 0x35),
            Color.FromRgb(0x43, 0xA0, 0x47), Color.FromRgb(0x1E, 0x88, 0xE5), Color.FromRgb(0x8E, 0x24, 0xAA) };

        private SolidColorBrush _noteColor;

        public event EventHandler<NoteConfirmedEventArgs> NoteConfirmed;
        public event EventHandler NoteCancelled;

        public ucSetPlayerNote()
        {
            InitializeComponent();
            foreach (var color in NoteColors)
            {
                var button = new Button { Width = 24, Height = 24, Margin = new Thickness(0, 0, 4, 0), Background = new SolidColorBrush(color) };
                button.Click += (s, e) => NoteColor = (SolidColorBrush)((Button)s).Background;
                panelColors.Children.Add(button);
            }
            Reset();
        }

        public string NoteText
        {
            get => txtNote.Text;
            set => txtNote.Text = value;
        }

        public SolidColorBrush NoteColor
        {
            get => _noteColor;
            set
            {
                _noteColor = value;
                foreach (Button button in panelColors.Children)
                {
                    button.BorderThickness = new Thickness(((SolidColorBrush)button.Background).Color == value?.Color ? 3 : 1);
                }
            }
        }

        public void Reset()
        {
            NoteColor = (SolidColorBrush)((Button)panelColors.Children[0]).Background;
        }

        public void Translate()
        {
            txtTitle.Text = Dic.Get("TableSetPlayerNote");
            btnConfirm.Content = Dic.Get("GlobalOk");
            btnCancel.Content = Dic.Get("GlobalCancel");
        }

        public void FocusTextBox()
        {
            txtNote.Focus();
            txtNote.CaretIndex = txtNote.Text.Length;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            NoteConfirmed?.Invoke(this, new NoteConfirmedEventArgs(NoteText, NoteColor.Color.ToString()));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            NoteCancelled?.Invoke(this, EventArgs.Empty);
        }
    }
}
