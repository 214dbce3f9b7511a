/*
 * Raises RequestNavigate for a hyperlink's NavigateUri as a click would, and raises nothing when
 * NavigateUri is null.
 */
using System.Windows.Documents;
using System.Windows.Navigation;

public static class HyperlinkExtensions
{
    public static void DoClick(this Hyperlink hyperlink)
    {
        if (hyperlink.NavigateUri != null)
        {
            var requestNavigateEventArgs
                = new RequestNavigateEventArgs(hyperlink.NavigateUri, null);

            hyperlink.RaiseEvent(requestNavigateEventArgs);
        }
    }
}
