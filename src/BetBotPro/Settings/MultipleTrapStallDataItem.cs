/*
 * Holds one bindable pairing of an integer TrapStall value with a check state, raising
 * property-change notifications only when a value actually changes.
 */
namespace BetBotPro.Settings
{
    public class MultipleTrapStallDataItem : Helpers.NotifyPropertyBase
    {
        private int trapStall = 0;
        private bool isChecked = false;

        public int TrapStall
        {
            get { return trapStall; }
            set
            {
                if (trapStall != value)
                {
                    trapStall = value;
                    OnPropertyChanged(Helpers.PropertyOf<MultipleTrapStallDataItem>.Resolve(x => x.TrapStall));
                }
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { if (isChecked != value) { isChecked = value; OnPropertyChanged(Helpers.PropertyOf<MultipleTrapStallDataItem>.Resolve(x => x.IsChecked)); } }
        }
        /// <summary>
        /// Sets the backing fields directly, so creating an item raises no notifications.
        /// </summary>
        public MultipleTrapStallDataItem(int trapStall, bool ischecked) { this.trapStall = trapStall; this.isChecked = ischecked; }
    }
}
