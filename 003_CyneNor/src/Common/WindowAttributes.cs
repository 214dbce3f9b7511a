/*
 * Holds a window's position, size and state. Two static stores are shared process-wide: the most
 * recent attributes and a table of attributes keyed by int.
 */
using System.Collections.Generic;
using System.Windows;

namespace CyneNor.Common
{
    public class WindowAttributes
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public WindowState WindowState { get; set; }

        public static WindowAttributes LastWindowAttr { get; set; }

        public static Dictionary<int, WindowAttributes> TableWindows { get; set; } = new Dictionary<int, WindowAttributes>();

    }
}
