/*
 * Makes the control visible and plays the RingV1 sound each time Show is called; the constructor
 * only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for uc72win.xaml
    /// </summary>
    public partial class uc72win : UserControl
    {
        public uc72win()
        {
            InitializeComponent();
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
            SoundPlay.Play(SoundName.RingV1);
        }
    }
}
