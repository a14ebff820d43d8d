/*
 * Holds one row of per-system performance figures for display and raises a change notice only for
 * a field whose value actually changes. Every setter follows one pattern: compare with the stored
 * value, store it, then notify under a name resolved from a lambda, so renaming a property keeps
 * its notice in step.
 */
using BetBotPro.Helpers;

namespace BetBotPro.ViewModels
{
    /// <summary>
    /// One row of the system performance grid: a system's staking stats, its next stake and its
    /// markets with unsettled bets. The grid's TOTAL row is one too.
    /// </summary>
    public class SystemPerformanceData : NotifyPropertyBase
    {
        /// <summary>
        /// Backing fields, one per property. In this class only the setters below write them, so
        /// every change passes through the compare-and-notify step.
        /// </summary>
        private string systemName;
        private string systemDisplayName;
        private double pl;
        private double plCum;
        private double balance;
        private double balanceMin;
        private double balanceMax;
        private int wins;
        private int winsConsec;
        private int losses;
        private int lossesConsec;
        private double toRecoverTotal;
        private double toRecoverInCycle;
        private double nextStake;
        private int unsettledBets;
        private int betNo;

        /// <summary>
        /// Strings compare by value, so assigning equal text raises nothing, while going from null
        /// to an empty string does raise.
        /// </summary>
        public string SystemName { get => systemName; set { if (systemName != value) { systemName = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.SystemName)); } } }
        public string SystemDisplayName { get => systemDisplayName; set { if (systemDisplayName != value) { systemDisplayName = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.SystemDisplayName)); } } }
        /// <summary>
        /// Doubles compare exactly, so 0.1 + 0.2 counts as different from 0.3 and raises a notice.
        /// NaN never equals itself, so assigning NaN raises every time, even when NaN is already
        /// stored.
        /// </summary>
        public double PL { get => pl; set { if (pl != value) { pl = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.PL)); } } }
        public double PLCum { get => plCum; set { if (plCum != value) { plCum = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.PLCum)); } } }
        public double Balance { get => balance; set { if (balance != value) { balance = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.Balance)); } } }
        public double BalanceMin { get => balanceMin; set { if (balanceMin != value) { balanceMin = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.BalanceMin)); } } }
        public double BalanceMax { get => balanceMax; set { if (balanceMax != value) { balanceMax = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.BalanceMax)); } } }
        /// <summary>
        /// Integer counts compare exactly, so setting Wins to 3 twice raises only once.
        /// </summary>
        public int Wins { get => wins; set { if (wins != value) { wins = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.Wins)); } } }
        public int WinsConsec { get => winsConsec; set { if (winsConsec != value) { winsConsec = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.WinsConsec)); } } }
        public int Losses { get => losses; set { if (losses != value) { losses = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.Losses)); } } }
        public int LossesConsec { get => lossesConsec; set { if (lossesConsec != value) { lossesConsec = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.LossesConsec)); } } }
        public double ToRecoverTotal { get => toRecoverTotal; set { if (toRecoverTotal != value) { toRecoverTotal = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.ToRecoverTotal)); } } }
        public double ToRecoverInCycle { get => toRecoverInCycle; set { if (toRecoverInCycle != value) { toRecoverInCycle = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.ToRecoverInCycle)); } } }
        public double NextStake { get => nextStake; set { if (nextStake != value) { nextStake = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.NextStake)); } } }
        public int UnsettledBets { get => unsettledBets; set { if (unsettledBets != value) { unsettledBets = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.UnsettledBets)); } } }
        public int BetNo { get => betNo; set { if (betNo != value) { betNo = value; OnPropertyChanged(PropertyOf<SystemPerformanceData>.Resolve(x => x.BetNo)); } } }

        /// <summary>
        /// Computed on each read, so Wins 3 and Losses 2 give 5. No notice is raised under this
        /// name, so a view sees a new total only when it reads the property again.
        /// </summary>
        public int BetCount => Wins + Losses;

        public override string ToString()
        {
            // Builds one line of name, PL, balance and counts, for example "SystemName=System3 :
            // PL=12.5 : ...". SystemDisplayName, BalanceMin, BalanceMax, NextStake and
            // UnsettledBets are left out, and numbers use the current culture's format.
            return $"SystemPerformanceData : SystemName={SystemName} : PL={PL} : PLCum={PLCum} : Balance={Balance} : Wins={Wins} : Losses={Losses}" +
                $" : WinsConsec={WinsConsec} : LossesConsec={LossesConsec} : BetNo={BetNo} : ToRecoverTotal={ToRecoverTotal} : ToRecoverInCycle={ToRecoverInCycle}";
        }
    }
}
