// Stand-in for CustomChromeLibrary.CustomChromeWindow: a plain Window with the system chrome; the client uses only Window's members.
using System.Windows;

namespace CustomChromeLibrary
{
    public class CustomChromeWindow : Window
    {
    }
}
