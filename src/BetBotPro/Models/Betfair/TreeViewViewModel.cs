using BetBotPro.Models.Betfair.Methods;
using BetBotPro.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace BetBotPro.Models.Betfair
{
    /// <summary>
    /// The tree view view model, which acts as a view model for the
    /// tree view control.
    /// </summary>
    public class TreeViewViewModel
    {
        /// <summary>
        /// Every search that finds nothing shows its notification through this service.
        /// </summary>
        private readonly IMsgBoxService _messageService = new MsgBoxService();
        private readonly ObservableCollection<TreeNodeViewModel> _firstGeneration;
        private readonly TreeNodeViewModel _rootTreeNode;
        private readonly ICommand _searchCommand;
        private System.Action<string> _bringIntoViewAction;
        private string _searchText = string.Empty;
        /// <summary>
        /// Walks the current search's matches lazily. Each search command advances it by one, and
        /// it is null until the first search or after the text changes.
        /// </summary>
        private IEnumerator<TreeNodeViewModel> _matchingNodeEnumerator;
        /// <summary>
        /// Every FindCheckedMarkets call replaces this with a fresh instance, so callers keep the
        /// dictionary they were given.
        /// </summary>
        private ConcurrentDictionary<string, string> checkedMarketNodes;
        /// <summary>
        /// The view sets this before searching. PerformSearch calls it with the matched node's
        /// Path.
        /// </summary>
        public System.Action<string> BringIntoViewAction
        {
            get { return _bringIntoViewAction; }
            set { _bringIntoViewAction = value; }
        }

        public TreeViewViewModel(TreeNode rootTreeNode)
        {
            _rootTreeNode = new TreeNodeViewModel(rootTreeNode);

            // The view binds to a one-element collection that holds only the root, and
            // SecondGeneration relies on it at index 0.
            _firstGeneration = new ObservableCollection<TreeNodeViewModel>(new TreeNodeViewModel[] { _rootTreeNode });
            _searchCommand = new SearchTreeViewCommand(this);
        }

        #region Public Properties
        /// <summary>
        /// Returns the generation of tree nodes which should
        /// appear in the view.
        /// </summary>
        public ObservableCollection<TreeNodeViewModel> FirstGeneration
        {
            get { return _firstGeneration; }
        }

        /// <summary>
        /// Returns the generation of tree nodes which should
        /// appear in the view.
        /// </summary>
        public ObservableCollection<TreeNodeViewModel> SecondGeneration
        {
            get { return _firstGeneration[0].Children; }
        }

        /// <summary>
        /// Returns the command used to when searching
        /// the tree view.
        /// </summary>
        public ICommand SearchCommand
        {
            get { return _searchCommand; }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // The same text keeps the enumerator, so repeating a search moves to the next
                // match instead of the first.
                if (value == _searchText)
                    return;

                _searchText = value;
                // Forces the next search to start a new traversal from the root.
                _matchingNodeEnumerator = null;
            }
        }
        #endregion // Public Properties
        private void PerformSearch()
        {
            // Rebuilds on the first search and when the previous pass is used up, so searching
            // wraps back to the first match.
            if (_matchingNodeEnumerator == null || !_matchingNodeEnumerator.MoveNext())
                VerifyMatchingNodeEnumerator();

            var treeNode = _matchingNodeEnumerator.Current;
            // Current is null when nothing matched, and then nothing is selected.
            if (treeNode is null)
                return;
            // Only the direct parent is expanded; higher ancestors keep their state.
            if (treeNode.Parent != null)
                treeNode.Parent.IsExpanded = true;
            treeNode.IsSelected = true;
            // Not the default .NET framework way, but this is the WPF MVVM way
            _bringIntoViewAction(treeNode.Path);
        }

        /// <summary>
        /// This method is called each time the user searches for
        /// a new value.  It is also called when the enumerator has
        /// gotten to the end of the tree and needs to start over.
        /// </summary>
        private void VerifyMatchingNodeEnumerator()
        {
            IEnumerable<TreeNodeViewModel> match = FindMatches(_searchText, _rootTreeNode);
            _matchingNodeEnumerator = match.GetEnumerator();
            // Advancing here puts the enumerator on the first match, so PerformSearch can read
            // Current without another MoveNext.
            if (!_matchingNodeEnumerator.MoveNext())
                _messageService.ShowNotification("No matching names were found", "Search Market Tree");
        }

        /// <summary>
        /// Recursively searches the tree with a depth-first pre-ordered traversal
        /// and yields any trees found with the IEnumerable iterator.
        /// </summary>
        /// <param name="searchText">The text searched for</param>
        /// <param name="treeNode">the node in the tree to begin the search</param>
        /// <returns>An enumerable list of tree nodes</returns>
        private IEnumerable<TreeNodeViewModel> FindMatches(string searchText, TreeNodeViewModel treeNode)
        {
            // Pre-order: a node is yielded before any of its descendants, so matches come out top
            // to bottom.
            if (treeNode.NameContainsText(searchText))
            {
                yield return treeNode;
            }

            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                foreach (TreeNodeViewModel match in FindMatches(searchText, node))
                {
                    yield return match;
                }
            }
        }

        /// <summary>
        /// Sets the checked state of the first node found at the specified path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isChecked"></param>
        public void CheckNodeByPath(string path, bool isChecked)
        {
            // When several nodes share a path, only the first in pre-order is changed.
            TreeNodeViewModel node = FindNodeByPath(path, _rootTreeNode).FirstOrDefault();
            if (node != null)
            {
                node.IsChecked = isChecked;
            }
        }
        public void CheckNodeByMarketId(string marketId, bool isChecked)
        {
            TreeNodeViewModel node = FindNodeByMarketId(marketId, _rootTreeNode).FirstOrDefault();
            if (node != null)
            {
                node.IsChecked = isChecked;
            }
        }
        public IEnumerable<TreeNodeViewModel> FindNodeByPath(string path, TreeNodeViewModel treeNode)
        {
            if (treeNode.Path == path)
            {
                yield return treeNode;
            }

            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                foreach (TreeNodeViewModel match in FindNodeByPath(path, node))
                {
                    yield return match;
                }
            }
        }
        public IEnumerable<TreeNodeViewModel> FindNodeByMarketId(string marketId, TreeNodeViewModel treeNode)
        {
            // Every node must have FilterableData. A null marketId matches the first node whose
            // MarketId is null.
            if (treeNode.FilterableData.MarketId == marketId )
            {
                yield return treeNode;
            }

            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                foreach (TreeNodeViewModel match in FindNodeByMarketId(marketId, node))
                {
                    yield return match;
                }
            }
        }
        public void UpdateMarketCatalogue(ConcurrentDictionary<string,MarketCatalogue> marketCatalogueDict)
        {
            UpdateNodes(_rootTreeNode, marketCatalogueDict);            
        }
        // post populated market node retrieved to the ViewModel TreeNode
        public void UpdateNodes(TreeNodeViewModel treeNode, ConcurrentDictionary<string, MarketCatalogue> marketCatalogueDict)
        {
            string marketId = treeNode.FilterableData.MarketId;
            // Nodes without a MarketId, or with no entry in the dictionary, keep whatever
            // catalogue they already had.
            if (marketId != null && marketCatalogueDict.TryGetValue(marketId, out var marketCatalogue))
            {
                treeNode.FilterableData.marketCatalogue = marketCatalogue;                   
            }

            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                UpdateNodes(node, marketCatalogueDict);
            }
        }
        public ConcurrentDictionary<string, string> FindCheckedMarkets()
        {
            checkedMarketNodes = new ConcurrentDictionary<string, string>(); // Clear the dictionary
            findCheckedMarketNodes(_rootTreeNode);
            return checkedMarketNodes;
        }
        // Recursively find checked market nodes
        private void findCheckedMarketNodes(TreeNodeViewModel treeNode)
        {
            string marketId = treeNode.FilterableData.MarketId;
            // A node whose IsChecked is null is not collected, but its children are still visited
            // below.
            if (treeNode.IsChecked.HasValue)
            {
                if (treeNode.IsChecked.Value && !string.IsNullOrEmpty(marketId))
                {
                    var nodePath = treeNode.Path;
                    // With duplicate MarketIds the first path in pre-order is kept and later ones
                    // are ignored.
                    if (!checkedMarketNodes.TryGetValue(marketId, out var _))
                    {
                        // Add the node to the dictionary if its MarketId is not yet present
                        checkedMarketNodes.AddOrUpdate(marketId, nodePath, (key, oldValue) => nodePath);
                    }
                }
            }
            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                findCheckedMarketNodes(node);
            }
        }
        public void UncheckAllNodes()
        {
            UncheckNodes(_rootTreeNode);
        }
        private void UncheckNodes(TreeNodeViewModel treeNode)
        {
            // Only true becomes false; a null IsChecked is left as it is here.
            if(treeNode.IsChecked.HasValue)
            {
                if (treeNode.IsChecked.Value)
                {
                    treeNode.IsChecked = false;
                }
            }              

            foreach (TreeNodeViewModel node in treeNode.Children)
            {
                UncheckNodes(node);
            }
        }

        /// <summary>
        /// Command for searching the tree view.
        /// </summary>
        private class SearchTreeViewCommand : ICommand
        {
            private readonly TreeViewViewModel _treeView;
            public SearchTreeViewCommand(TreeViewViewModel treeView)
            {
                _treeView = treeView;
            }

            #region ICommand Members
            /// <summary>
            /// The command is always executable, so CanExecuteChanged never needs to fire and its
            /// accessors ignore handlers.
            /// </summary>
            public bool CanExecute(object parameter) { return true; }
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public void Execute(object parameter)
            {
                _treeView.PerformSearch();
            }
            #endregion // ICommand Members
        }
    }
}
