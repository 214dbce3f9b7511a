/*
 * Displays a circular player avatar with a name, stacked vertically by default. Each of the four
 * dependency properties has a changed callback that copies the new value into a named element.
 * Orientation goes to the stack panel and the name to the text block. The URL goes to the image,
 * and the size goes to the grid, the image widths and heights, and their circular clips. Callbacks
 * run only on a change, so the registered defaults are not pushed into the elements. Until a
 * property is set, the elements keep what the XAML gives them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace CyneNor.uc
{
    /// <summary>
    /// Interaction logic for ucPlayerAvatarWithName.xaml
    /// </summary>
    public partial class ucPlayerAvatarWithName : UserControl
    {
        public ucPlayerAvatarWithName()
        {
            InitializeComponent();
        }

        // Orientation property for the stack panel
        public static readonly DependencyProperty PanelOrientationProperty =
            DependencyProperty.Register(nameof(PanelOrientation), typeof(Orientation), typeof(ucPlayerAvatarWithName), new PropertyMetadata(Orientation.Vertical, OnPanelOrientationChanged));

        public Orientation PanelOrientation
        {
            get => (Orientation)GetValue(PanelOrientationProperty);
            set => SetValue(PanelOrientationProperty, value);
        }

        private static void OnPanelOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ucPlayerAvatarWithName control)
            {
                control.panelPlayerAvatar.Orientation = (Orientation)e.NewValue;
            }
        }

        // Player name property
        public static readonly DependencyProperty PlayerNameProperty =
            DependencyProperty.Register(nameof(PlayerName), typeof(string), typeof(ucPlayerAvatarWithName), new PropertyMetadata(string.Empty, OnPlayerNameChanged));

        public string PlayerName
        {
            get => (string)GetValue(PlayerNameProperty);
            set => SetValue(PlayerNameProperty, value);
        }

        private static void OnPlayerNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ucPlayerAvatarWithName control)
            {
                // A null name is shown as an empty string.
                control.txtPlayerName.Text = e.NewValue?.ToString() ?? string.Empty;
            }
        }

        // Avatar URL property for the CachedImage
        public static readonly DependencyProperty AvatarUrlProperty =
            DependencyProperty.Register(nameof(AvatarUrl), typeof(string), typeof(ucPlayerAvatarWithName), new PropertyMetadata(null, OnAvatarUrlChanged));

        public string AvatarUrl
        {
            get => (string)GetValue(AvatarUrlProperty);
            set => SetValue(AvatarUrlProperty, value);
        }

        private static void OnAvatarUrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ucPlayerAvatarWithName control)
            {
                // A null URL is passed on as null rather than as an empty string.
                control.imgAvatar.ImageUrl = e.NewValue?.ToString();
            }
        }

        // Avatar size property
        public static readonly DependencyProperty AvatarSizeProperty =
            DependencyProperty.Register(nameof(AvatarSize), typeof(double), typeof(ucPlayerAvatarWithName), new PropertyMetadata(60.0, OnAvatarSizeChanged));

        public double AvatarSize
        {
            get => (double)GetValue(AvatarSizeProperty);
            set => SetValue(AvatarSizeProperty, value);
        }

        private static void OnAvatarSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ucPlayerAvatarWithName control)
            {
                double size = (double)e.NewValue;
                // For the default size of 60 the radius is 30. Each clip is then an ellipse
                // centered at (30, 30) with radii of 30, which exactly fills the 60 by 60 box and
                // cuts the square image into a circle.
                double radius = size / 2; // Radius is half of the size

                // Update the circular grid size
                control.grPlayer.Width = size;
                // The grid gets the same width and height, so the avatar area stays square.
                control.grPlayer.Height = size;

                // Update the default avatar image size and clip
                control.DefaultAvatarImage2.Width = size;
                control.DefaultAvatarImage2.Height = size;
                // A new clip geometry is built on every change because its center and radii depend
                // on the size.
                control.DefaultAvatarImage2.Clip = new EllipseGeometry(new Point(radius, radius), radius, radius);

                // Update the main image size and clip
                control.imgAvatar.Width = size;
                control.imgAvatar.Height = size;
                control.imgAvatar.Clip = new EllipseGeometry(new Point(radius, radius), radius, radius);

                // Update the outer circle size if needed
                if (control.grPlayer.Children[0] is System.Windows.Shapes.Ellipse outerCircle)
                {
                    // The outer ring is resized only when the grid's first child is an Ellipse.
                    // Any other first child is left alone.
                    outerCircle.Width = size;
                    outerCircle.Height = size;
                }
            }
        }
    }
}
