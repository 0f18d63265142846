// Stand-in for the Syncfusion WPF TreeViewAdv (paid licence, not served here): a plain WPF
// TreeView that raises LoadOnDemand when an item whose IsLoadOnDemand is true is expanded.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Tools.Controls
{
    public class TreeViewAdv : TreeView
    {
        public event EventHandler<LoadonDemandEventArgs> LoadOnDemand;

        public TreeViewAdv()
        {
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(OnItemExpanded));
        }

        private void OnItemExpanded(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as TreeViewItemAdv;
            if (item != null && item.IsLoadOnDemand && LoadOnDemand != null)
            {
                LoadOnDemand(this, new LoadonDemandEventArgs(item));
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }
    }

    public class TreeViewItemAdv : TreeViewItem
    {
        public static readonly DependencyProperty IsLoadOnDemandProperty =
            DependencyProperty.Register("IsLoadOnDemand", typeof(bool), typeof(TreeViewItemAdv), new PropertyMetadata(false));

        public bool IsLoadOnDemand
        {
            get { return (bool)GetValue(IsLoadOnDemandProperty); }
            set { SetValue(IsLoadOnDemandProperty, value); }
        }

        /// <summary>
        /// Sets the current value, so a binding on IsSelected stays and hears of the change.
        /// </summary>
        public new bool IsSelected
        {
            get { return base.IsSelected; }
            set { SetCurrentValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// An item that is not loaded yet has no children and so no expander: a double click
        /// expands it.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (IsLoadOnDemand)
            {
                IsExpanded = true;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }
    }

    public class LoadonDemandEventArgs : EventArgs
    {
        public LoadonDemandEventArgs(TreeViewItemAdv treeViewItem)
        {
            TreeViewItem = treeViewItem;
        }

        public TreeViewItemAdv TreeViewItem { get; private set; }
    }
}
