/*
 * Mirrors a TreeNode hierarchy as bindable view models. The whole child tree is built once in the
 * constructor, and each child keeps its Parent so that check changes can travel both up and down.
 * The checked value itself is stored on the wrapped TreeNode, while expansion and selection are
 * kept only in this class.
 */
using BetBotPro.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// View model of one market-tree node: wraps the TreeNode, its children and the view's
    /// expanded, selected and checked states. A tick or untick reaches every node below, and each
    /// node above becomes true or false when its children agree and null when they differ.
    /// </summary>
    public class TreeNodeViewModel : NotifyPropertyBase
    {
        private readonly TreeNode treeNode;
        private bool isExpanded;
        private bool isSelected;

        public TreeNodeViewModel(TreeNode treeNode) : this(treeNode, null)
        {
        }

        private TreeNodeViewModel(TreeNode treeNode, TreeNodeViewModel parent)
        {
            this.treeNode = treeNode;
            Parent = parent;
            // Children are wrapped recursively and eagerly. The collection is a snapshot, so nodes
            // added to treeNode.Children later get no view model.
            Children = new ObservableCollection<TreeNodeViewModel>(treeNode.Children.Select(child => new TreeNodeViewModel(child, this)));
        }

        public ObservableCollection<TreeNodeViewModel> Children { get; }
        public TreeNodeViewModel Parent { get; }
        public string Name => treeNode.Name;
        public string Path => treeNode.Path;
        public MarketTreeJSONData FilterableData => treeNode.FilterableData;

        public bool? IsChecked
        {
            get { return treeNode.IsChecked; }
            set { SetIsChecked(value, true, true); }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // This equality test ends the recursion: a node asked for the value it already has
            // neither notifies nor climbs further.
            if (treeNode.IsChecked == value)
                return;
            treeNode.IsChecked = value;
            // Null means mixed and is never pushed down, so the children keep their own states.
            if (updateChildren && value.HasValue)
            {
                foreach (TreeNodeViewModel child in Children)
                    child.SetIsChecked(value, true, false);
            }
            if (updateParent && Parent != null)
                Parent.SetIsChecked(Parent.Children.All(child => child.IsChecked == value) ? value : null, false, true);
            OnPropertyChanged(PropertyOf<TreeNodeViewModel>.Resolve(x => x.IsChecked));
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { if (isExpanded != value) { isExpanded = value; OnPropertyChanged(PropertyOf<TreeNodeViewModel>.Resolve(x => x.IsExpanded)); } }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { if (isSelected != value) { isSelected = value; OnPropertyChanged(PropertyOf<TreeNodeViewModel>.Resolve(x => x.IsSelected)); } }
        }

        public bool NameContainsText(string text)
        {
            // A case-insensitive substring match. Null or empty text, or a node with no name,
            // always gives false.
            return !string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(Name) && Name.IndexOf(text, StringComparison.InvariantCultureIgnoreCase) > -1;
        }
    }
}
