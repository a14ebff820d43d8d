/*
 * Holds quick-market filter settings for one exchange: three on/off flags and a list of checkable
 * market types whose checked names are kept as one comma-joined string. The constructor builds the
 * list from the exchange's quick-select type names and wires every item to a handler that rebuilds
 * the string whenever any property of an item changes. An item named "All" pushes its checked
 * state onto every item. Bulk operations detach that handler around each IsChecked write, so the
 * string isn't rebuilt per item and the "All" cascade can't re-enter. They rebuild the string once
 * at the end, except SetQuickSelectCheckAllItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Linq.Expressions;
using System.Windows;
using BetBotPro.Helpers;
using BetBotPro.Models;
using BetBotPro.Models.Betfair;

namespace BetBotPro.Settings
{
    public class QuickMarketSettings : NotifyPropertyBase
    {
        private Exchange exchange;
        private bool autoLoad;
        private bool todayOnly;
        private bool inplayOnly;
        private SmartCollection<QuickSelectTypeDataItem> quickSelectTypeItems;
        private string quickSelectTypeCheckedItemsText;

        /// <summary>
        /// Every item starts unchecked and subscribed, but QuickSelectTypeCheckedItemsText stays
        /// null until something calls UpdateQuickSelectCheckedText.
        /// </summary>
        public QuickMarketSettings(Exchange ex)
        {
            exchange = ex;
            quickSelectTypeItems = new SmartCollection<QuickSelectTypeDataItem>();

            QuickSelectTypeItems.AddRange(LoadQuickSelectTypeItems());
        }

        public bool AutoLoad
        {
            get { return autoLoad; }
            set
            {
                if (autoLoad != value)
                {
                    autoLoad = value;
                    OnPropertyChanged(PropertyOf<QuickMarketSettings>.Resolve(x => x.AutoLoad));
                }
            }
        }


        public bool TodayOnly
        {
            get { return todayOnly; }
            set
            {
                if (todayOnly != value)
                {
                    todayOnly = value;
                    OnPropertyChanged(PropertyOf<QuickMarketSettings>.Resolve(x => x.TodayOnly));
                }
            }
        }

        public bool InplayOnly
        {
            get { return inplayOnly; }
            set
            {
                if (inplayOnly != value)
                {
                    inplayOnly = value;
                    OnPropertyChanged(PropertyOf<QuickMarketSettings>.Resolve(x => x.InplayOnly));
                }
            }
        }


        public SmartCollection<QuickSelectTypeDataItem> QuickSelectTypeItems
        {
            get
            {
                return quickSelectTypeItems;
            }
            // The new collection's items aren't subscribed here; only items built by
            // LoadQuickSelectTypeItems, or touched by the bulk methods that re-attach the handler,
            // feed the text.
            set
            {
                if (quickSelectTypeItems != value)
                {
                    quickSelectTypeItems = value;
                    OnPropertyChanged(PropertyOf<QuickMarketSettings>.Resolve(x => x.QuickSelectTypeItems));
                }
            }
        }

        public string QuickSelectTypeCheckedItemsText
        {
            get { return quickSelectTypeCheckedItemsText; }
            set
            {
                if (quickSelectTypeCheckedItemsText != value)
                {
                    quickSelectTypeCheckedItemsText = value;
                    OnPropertyChanged(PropertyOf<QuickMarketSettings>.Resolve(x => x.QuickSelectTypeCheckedItemsText));
                }
            }
        }

        /// <summary>
        /// A null or empty string does nothing, leaving checked states and the text as they were,
        /// so it can't be used to clear a selection; use ResetQuickSelectCheckedItems for that.
        /// </summary>
        public void LoadQuickSelectCheckedItems(string quickSelectTypeCheckedItemsText)
        {
            if (!string.IsNullOrEmpty(quickSelectTypeCheckedItemsText))
            {
                // Pieces are not trimmed, so "Win, Place" yields " Place", which matches no item.
                string[] quicktypes = quickSelectTypeCheckedItemsText.Split(',');
                foreach (QuickSelectTypeDataItem item in QuickSelectTypeItems)
                {
                    item.PropertyChanged -= this.OnQuickSelectTypeDataItemPropertyChanged;

                    // Matching is exact and case-sensitive; names in the text that no item has are
                    // ignored.
                    bool ischecked = quicktypes.Any(item.QuickSelectTypeName.Equals);

                    item.IsChecked = ischecked;

                    item.PropertyChanged += this.OnQuickSelectTypeDataItemPropertyChanged;
                }

                UpdateQuickSelectCheckedText();
            }
        }

        public void ResetQuickSelectCheckedItems()
        {
            foreach (QuickSelectTypeDataItem item in QuickSelectTypeItems)
            {
                item.PropertyChanged -= this.OnQuickSelectTypeDataItemPropertyChanged;

                item.IsChecked = false;

                item.PropertyChanged += this.OnQuickSelectTypeDataItemPropertyChanged;
            }

            UpdateQuickSelectCheckedText();
        }

        /// <summary>
        /// Item order follows QuickSelectTypeList, and that order sets the order of names in the
        /// joined text.
        /// </summary>
        private List<QuickSelectTypeDataItem> LoadQuickSelectTypeItems()
        {
            List<QuickSelectTypeDataItem> quickTypes = new List<QuickSelectTypeDataItem>();

            foreach (string type in new BetfairMarketType().QuickSelectTypeList(exchange))
            {
                QuickSelectTypeDataItem quickType = new QuickSelectTypeDataItem(type, false);

                quickType.PropertyChanged += this.OnQuickSelectTypeDataItemPropertyChanged;

                quickTypes.Add(quickType);
            }

            return quickTypes;
        }

        /// <summary>
        /// Walks the items in list order, appending "name," for each checked one. For example,
        /// checked "Win" and "Place" give "Win,Place,", and the trailing comma is then removed to
        /// give "Win,Place". With nothing checked the result is an empty string.
        /// </summary>
        public void UpdateQuickSelectCheckedText()
        {
            int count = QuickSelectTypeItems.Count;

            StringBuilder strBuilder = new StringBuilder();

            for (int i = 0; i < count; i++)
            {
                QuickSelectTypeDataItem quickSelectTypeDataItem = this.QuickSelectTypeItems[i];
                if (quickSelectTypeDataItem.IsChecked)
                {
                    strBuilder.AppendFormat("{0},", quickSelectTypeDataItem.QuickSelectTypeName);
                }
            }

            if (strBuilder.Length > 2)
            {
                strBuilder.Remove(strBuilder.Length - 1, 1);
            }

            QuickSelectTypeCheckedItemsText = strBuilder.ToString();
        }

        /// <summary>
        /// This includes the "All" item itself. It does not rebuild the text, so callers other than
        /// the item handler must call UpdateQuickSelectCheckedText afterwards.
        /// </summary>
        public void SetQuickSelectCheckAllItems(bool isChecked)
        {
            foreach (QuickSelectTypeDataItem item in QuickSelectTypeItems)
            {
                // Without detaching, setting "All" here would re-enter the handler and call this
                // method again from inside the loop.
                item.PropertyChanged -= this.OnQuickSelectTypeDataItemPropertyChanged;

                item.IsChecked = isChecked;

                item.PropertyChanged += this.OnQuickSelectTypeDataItemPropertyChanged;
            }
        }


        /// <summary>
        /// The handler runs for a change to any property, including QuickSelectTypeName, not only
        /// IsChecked.
        /// </summary>
        private void OnQuickSelectTypeDataItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            QuickSelectTypeDataItem quickSelectTypeDataItem = (QuickSelectTypeDataItem)sender;

            // Checking "All" checks every item, so the rebuilt text lists every name, "All"
            // included. Unchecking it clears them all.
            if (quickSelectTypeDataItem.QuickSelectTypeName == "All")
            {
                SetQuickSelectCheckAllItems(quickSelectTypeDataItem.IsChecked);
            }

            UpdateQuickSelectCheckedText();
        }

    }

    public class QuickSelectTypeDataItem : NotifyPropertyBase
    {
        private string quickSelectTypeName;
        private bool isChecked;

        public string QuickSelectTypeName
        {
            get { return quickSelectTypeName; }
            set
            {
                if (quickSelectTypeName != value)
                {
                    quickSelectTypeName = value;
                    OnPropertyChanged(PropertyOf<QuickSelectTypeDataItem>.Resolve(x => x.QuickSelectTypeName));
                }
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged(PropertyOf<QuickSelectTypeDataItem>.Resolve(x => x.IsChecked));
                }
            }
        }

        /// <summary>
        /// The fields are set directly, so construction raises no PropertyChanged, and the handler
        /// isn't attached yet when the item is created.
        /// </summary>
        public QuickSelectTypeDataItem(string quickSelectTypeName, bool ischecked)
        {
            this.quickSelectTypeName = quickSelectTypeName;
            this.isChecked = ischecked;
        }
    }
}
