/*
 * Moves main menu items that don't fit the host's width into an overflow menu item, and moves them
 * back when space returns. The constructor records the original items and hooks size and
 * visibility changes. Each change queues one background-priority Refresh. Refresh restores every
 * original item and measures them against the width left after the reserved elements. It then
 * moves items from the right end into the overflow until the rest plus the overflow item fit.
 */
using CyneNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CyneNor
{
    public sealed class MainMenuOverflowHelper : IDisposable
    {
        private readonly FrameworkElement _host;
        private readonly Menu _menu;
        private readonly MenuItem _overflowItem;
        private readonly List<FrameworkElement> _reservedElements;
        /// <summary>
        /// Snapshot of the menu's items at construction, in order and without the overflow item.
        /// Every Refresh rebuilds the menu from this list, so items added to the menu later are
        /// dropped.
        /// </summary>
        private readonly List<object> _baseItems;
        private bool _isDisposed;
        private bool _isUpdating;
        /// <summary>
        /// Combines bursts of SizeChanged and IsVisibleChanged events into one queued Refresh.
        /// </summary>
        private bool _isRefreshPending;

        public MainMenuOverflowHelper(FrameworkElement host, Menu menu, MenuItem overflowItem, params FrameworkElement[] reservedElements)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            _menu = menu ?? throw new ArgumentNullException(nameof(menu));
            _overflowItem = overflowItem ?? throw new ArgumentNullException(nameof(overflowItem));
            _reservedElements = reservedElements?.Where(x => x != null).ToList() ?? new List<FrameworkElement>();
            _baseItems = _menu.Items.Cast<object>().Where(item => !ReferenceEquals(item, _overflowItem)).ToList();

            _host.SizeChanged += OnLayoutChanged;
            _menu.SizeChanged += OnLayoutChanged;

            foreach (var reservedElement in _reservedElements)
            {
                reservedElement.SizeChanged += OnLayoutChanged;
                reservedElement.IsVisibleChanged += OnReservedElementIsVisibleChanged;
            }

            // Queued rather than run now, because Refresh does nothing until the menu is loaded.
            RefreshAsync();
        }

        public void RefreshAsync()
        {
            if (_isDisposed || _isRefreshPending)
                return;

            _isRefreshPending = true;
            _menu.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Cleared before Refresh so that changes raised during it can queue another pass.
                _isRefreshPending = false;
                Refresh();
            }), DispatcherPriority.Background);
        }

        public void Refresh()
        {
            // _isUpdating blocks re-entry if a direct call arrives while items are being moved.
            if (_isDisposed || _isUpdating || !_menu.IsLoaded)
                return;

            var availableWidth = CalculateAvailableWidth();
            // When the host has no width yet, or reserved elements take all of it, the menu is
            // left as it is.
            if (availableWidth <= 0)
                return;

            _isUpdating = true;
            try
            {
                // Starting from the full list each time lets items leave the overflow when the
                // window widens.
                RestoreBaseMenuItems();

                var totalItemsWidth = MeasureVisibleItemsWidth(_menu.Items);
                if (totalItemsWidth <= availableWidth)
                    return;

                var overflowWidth = MeasureMenuItemWidth(_overflowItem, includeCollapsed: true);
                // Fallback width used when the overflow item measures as zero.
                if (overflowWidth <= 0)
                    overflowWidth = 32;

                // For example, with 300 available, items of 100, 100, 100 and 80, and an overflow
                // of 32: 412 > 300 moves the 80 item, 332 > 300 moves one 100 item, then 232 fits
                // and two items sit in the overflow.
                while (totalItemsWidth + overflowWidth > availableWidth && TryGetLastVisibleMenuItem(out var itemToMove))
                {
                    totalItemsWidth -= MeasureMenuItemWidth(itemToMove);
                    _menu.Items.Remove(itemToMove);
                    // Inserting at the front keeps the overflow items in their original
                    // left-to-right order.
                    _overflowItem.Items.Insert(0, itemToMove);
                }

                if (_overflowItem.Items.Count > 0)
                {
                    _overflowItem.Visibility = Visibility.Visible;
                    _menu.Items.Add(_overflowItem);
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        private void RestoreBaseMenuItems()
        {
            _menu.Items.Clear();
            // Must run before the base items are re-added. A WPF element can have only one logical
            // parent, and moved items are still children of the overflow item.
            _overflowItem.Items.Clear();
            _overflowItem.Visibility = Visibility.Collapsed;

            foreach (var baseItem in _baseItems)
                _menu.Items.Add(baseItem);
        }

        private bool TryGetLastVisibleMenuItem(out MenuItem item)
        {
            for (int index = _menu.Items.Count - 1; index >= 0; index--)
            {
                // Separators and other non-MenuItem entries are never moved and are not counted in
                // the width.
                if (_menu.Items[index] is MenuItem menuItem &&
                    menuItem.Visibility == Visibility.Visible &&
                    !ReferenceEquals(menuItem, _overflowItem))
                {
                    item = menuItem;
                    return true;
                }
            }

            item = null;
            return false;
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            _host.SizeChanged -= OnLayoutChanged;
            _menu.SizeChanged -= OnLayoutChanged;

            foreach (var reservedElement in _reservedElements)
            {
                reservedElement.SizeChanged -= OnLayoutChanged;
                reservedElement.IsVisibleChanged -= OnReservedElementIsVisibleChanged;
            }

            // A refresh that is already queued still runs but returns at the _isDisposed check, so
            // the menu keeps its current split.
            _isDisposed = true;
        }

        private void OnLayoutChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshAsync();
        }

        private void OnReservedElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshAsync();
        }

        private double CalculateAvailableWidth()
        {
            double reservedWidth = 0;
            foreach (var reservedElement in _reservedElements)
            {
                // Hidden elements still count because they keep their layout space; only Collapsed
                // ones are skipped.
                if (reservedElement.Visibility != Visibility.Collapsed)
                    reservedWidth += reservedElement.ActualWidth + reservedElement.Margin.Left + reservedElement.Margin.Right;
            }

            var width = _host.ActualWidth - reservedWidth - _menu.Margin.Left - _menu.Margin.Right;
            return width > 0 ? width : 0;
        }

        private static double MeasureVisibleItemsWidth(System.Collections.IList items)
        {
            double totalWidth = 0;
            for (int index = 0; index < items.Count; index++)
            {
                if (items[index] is MenuItem item)
                    totalWidth += MeasureMenuItemWidth(item);
            }

            return totalWidth;
        }

        private static double MeasureMenuItemWidth(MenuItem item, bool includeCollapsed = false)
        {
            if (item == null)
                return 0;

            if (!includeCollapsed && item.Visibility != Visibility.Visible)
                return 0;

            // Uses the laid-out width when there is one. Otherwise, as with an item just added
            // back or the collapsed overflow item, it measures with unlimited space and takes the
            // desired width.
            if (item.IsLoaded && item.ActualWidth > 0)
                return item.ActualWidth;

            item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return item.DesiredSize.Width;
        }
    }
}
