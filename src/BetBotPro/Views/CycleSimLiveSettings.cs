/*
 * Holds the threshold values a user edits for one item in the live simulator, laid out for a
 * Telerik property grid through data-annotation attributes. Display sets each row's label, tooltip
 * text and position, Range bounds what may be entered, and Editor shows the numeric rows in a
 * RadNumericUpDown bound to its Value property. Every setter stores the new value and raises
 * PropertyChanged only when it differs from the stored one, so assigning the same value again
 * causes no refresh. The name passed with each notification comes from PropertyOf.Resolve with a
 * lambda naming the property.
 */
using BetBotPro.Helpers;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace BetBotPro.Views

{
    /// <summary>
    /// User selected values in Live Simulator
    /// </summary>
    public class CycleSimLiveSettings : NotifyPropertyBase
    {
        /// <summary>
        /// Label shown as the first grid row; ReadOnly(true) stops the grid from editing it, but
        /// code can still assign it through the setter.
        /// </summary>
        private string itemName;
        [Display(Order = 0, Name = "Selected Item")]
        [System.ComponentModel.ReadOnly(true)]
        public string ItemName
        {
            get { return itemName; }
            set
            {
                // Strings compare by value here, so assigning the same text again, or null over
                // null, raises no notification.
                if (this.itemName != value)
                {
                    this.itemName = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.ItemName));
                }
            }
        }

        private double pL;
        /// <summary>
        /// Unlike the other thresholds, the Range lower bound here goes far below -1, so negative
        /// profit-or-loss targets can be entered; the description reserves -1 itself for ignoring
        /// this row.
        /// </summary>
        [Display(Order = 1, Name = "PL >=", Description = "Cycle when PL is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-99999999d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public double PL
        {
            get { return pL; }
            set
            {
                if (this.pL != value)
                {
                    this.pL = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.PL));
                }
            }
        }

        private double balance1;
        /// <summary>
        /// Balance1 and Balance2 form a pair, going by their descriptions: Balance1 is a floor test
        /// (balance &gt;= value) and Balance2 a ceiling test (balance &lt;= value). With Balance1 =
        /// 500 and Balance2 = 200, a balance of 520 would meet the first and 180 the second.
        /// </summary>
        [Display(Order = 2, Name = "Balance >=", Description = "Cycle when Balance is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public double Balance1
        {
            get { return balance1; }
            set
            {
                if (this.balance1 != value)
                {
                    this.balance1 = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.Balance1));
                }
            }
        }

        /// <summary>
        /// Shares Balance1's lower bound of -1, so a ceiling below zero cannot be entered, and -1
        /// is read as "ignore".
        /// </summary>
        private double balance2;
        [Display(Order = 3, Name = "Balance <=", Description = "Cycle when Balance is less or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public double Balance2
        {
            get { return balance2; }
            set
            {
                if (this.balance2 != value)
                {
                    this.balance2 = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.Balance2));
                }
            }
        }

        /// <summary>
        /// The Range bounds are written as doubles although the property is an int; the accepted
        /// span is -1 through 99999999.
        /// </summary>
        private int wins;
        /// <summary>
        /// The grid sorts rows by Order, so these values only need to rise, not run consecutively;
        /// this row comes after "Balance &lt;=" because 6 &gt; 3.
        /// </summary>
        [Display(Order = 6, Name = "Wins >=", Description = "Cycle when Wins id greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public int Wins
        {
            get { return wins; }
            set
            {
                if (this.wins != value)
                {
                    this.wins = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.Wins));
                }
            }
        }

        private int losses;
        [Display(Order = 7, Name = "Losses >=", Description = "Cycle when Losses is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public int Losses
        {
            get { return losses; }
            set
            {
                if (this.losses != value)
                {
                    this.losses = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.Losses));
                }
            }
        }

        /// <summary>
        /// Counts an unbroken run of wins, as opposed to the running total in Wins.
        /// </summary>
        private int winsConsec;
        [Display(Order = 8, Name = "WinsConsec >=", Description = "Cycle when WinsConsec is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public int WinsConsec
        {
            get { return winsConsec; }
            set
            {
                if (this.winsConsec != value)
                {
                    this.winsConsec = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.WinsConsec));
                }
            }
        }

        /// <summary>
        /// Counts an unbroken run of losses, as opposed to the running total in Losses.
        /// </summary>
        private int lossesConsec;
        [Display(Order = 9, Name = "LossesConsec >=", Description = "Cycle when LossesConsec is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public int LossesConsec
        {
            get { return lossesConsec; }
            set
            {
                if (this.lossesConsec != value)
                {
                    this.lossesConsec = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.LossesConsec));
                }
            }
        }

        /// <summary>
        /// Compared against a bet number rather than a count of results.
        /// </summary>
        private int betNo;
        [Display(Order = 10, Name = "BetNo >=", Description = "Cycle when BetNo is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public int BetNo
        {
            get { return betNo; }
            set
            {
                if (this.betNo != value)
                {
                    this.betNo = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.BetNo));
                }
            }
        }

        /// <summary>
        /// Like the other recovery threshold, this takes fractional values.
        /// </summary>
        private double toRecoverTotal;
        [Display(Order = 11, Name = "ToRecoverTotal >=", Description = "Cycle when ToRecoverTotal is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public double ToRecoverTotal
        {
            get { return toRecoverTotal; }
            set
            {
                if (this.toRecoverTotal != value)
                {
                    this.toRecoverTotal = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.ToRecoverTotal));
                }
            }
        }

        /// <summary>
        /// Last row in the grid, since 12 is the highest Order value.
        /// </summary>
        private double toRecoverInCycle;
        [Display(Order = 12, Name = "ToRecoverInCycle >=", Description = "Cycle when ToRecoverInCycle is greater or equal this setting value. Set to -1 to ignore value.")]
        [Range(-1d, 99999999d)]
        [Editor(typeof(RadNumericUpDown), "Value")]
        public double ToRecoverInCycle
        {
            get { return toRecoverInCycle; }
            set
            {
                if (this.toRecoverInCycle != value)
                {
                    this.toRecoverInCycle = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveSettings>.Resolve(x => x.ToRecoverInCycle));
                }
            }
        }

        /// <summary>
        /// Makes the object display as its item name wherever it is turned into text, such as in a
        /// list or the grid header; the result is null until ItemName is set.
        /// </summary>
        public override string ToString()
        {
            return itemName;
        }
    }

}
