/*
 * Tracks, for one system, whether it is in the live or the simulated phase and how that phase is
 * going, and switches to the other phase when any configured threshold is reached. The constructor
 * copies the cycle settings from ControlSettings and takes the incoming SystemPerformanceData as
 * the start-of-cycle baseline. Each call to UpdateState turns cumulative figures into per-cycle
 * ones by subtracting that baseline, refreshes the shown values, then asks CycleSimLiveIsNextCycle
 * whether to move on. When it should, TriggerNextCycle flips IsLive, zeroes the per-cycle counters
 * and takes a new baseline. Every property raises PropertyChanged only when its value actually
 * changes.
 */
using BetBotPro.Helpers;
using BetBotPro.Settings;
using BetBotPro.ViewModels;
using System;
using System.Text;

namespace BetBotPro.Views

{
    /// <summary>
    /// Represents the state of each row in the CycleSimLiveViewModel.ItemsSettings
    /// Updated every iteration
    /// </summary>
    public class CycleSimLiveState : NotifyPropertyBase
    {
        #region Constructors
        /// <summary>
        /// Leaves every field at its default: strings and nullable counters are null, IsLive is
        /// false, and the baseline stays null until the first UpdateState sets it.
        /// </summary>
        public CycleSimLiveState()
        {
        }

        /// <summary>
        /// Starts at cycle 0 with the per-cycle counters at zero and the incoming data as the
        /// baseline, so the first UpdateState measures PL, wins and losses from this point.
        /// </summary>
        public CycleSimLiveState(ControlSettings system, SystemPerformanceData systemPerformanceDataNew)
        {
            Active = system.CycleSimLive_Active;
            Cycles = system.CycleSimLive_Cycles;
            StartWith = system.CycleSimLive_StartWith;
            ResetStakingOnCycleChange = system.CycleSimLive_ResetStakingOnCycleChange;
            // The comparison is case-sensitive: only the exact text "Live" starts in the live
            // phase, any other value starts in simulation, and a null StartWith would throw here.
            IsLive = StartWith.Equals("Live");
            CurrentCycle = 0;

            this.System = systemPerformanceDataNew.SystemName;
            SystemDisplayName = systemPerformanceDataNew.SystemDisplayName;

            // These are copied as absolute values, not as differences from the baseline.
            Balance = systemPerformanceDataNew.Balance;
            BetNo = systemPerformanceDataNew.BetNo;
            ToRecoverTotal = systemPerformanceDataNew.ToRecoverTotal;
            ToRecoverInCycle = systemPerformanceDataNew.ToRecoverInCycle;

            PL = 0;
            Wins = 0;
            Losses = 0;
            WinsConsec = 0;
            LossesConsec = 0;
            systemPerformanceDataStartOfCycle = systemPerformanceDataNew;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Called once per iteration with the latest figures. The counters are refreshed before the
        /// threshold test so that the test sees this iteration's values; a triggered cycle change
        /// then overwrites them with zeros.
        /// </summary>
        public void UpdateState(ControlSettings system, SystemPerformanceData systemPerformanceDataNew)
        {
            // ensure systemPerformanceDataStartOfCycle has valid values
            if (systemPerformanceDataStartOfCycle == null)
            {
                // Covers an instance built with the parameterless constructor: the first update
                // becomes its own baseline, so wins, losses and PL all start at 0.
                systemPerformanceDataStartOfCycle = systemPerformanceDataNew;
            }

            // update PL, Win... Because it is copy of SystemPerformanceData we do not have wwins/losses
            int wins = (systemPerformanceDataNew.Wins - systemPerformanceDataStartOfCycle.Wins);
            int losses = (systemPerformanceDataNew.Losses - systemPerformanceDataStartOfCycle.Losses);

            // The per-cycle counts are the cumulative counts minus the baseline's; for example,
            // baseline Wins 10 and new Wins 12 give wins = 2. A rise since the last update extends
            // the winning run and ends any losing run, and a rise of two still adds only 1. If
            // wins and losses both rose in one update, both blocks run and the second one decides:
            // WinsConsec ends at 0 and LossesConsec goes up.
            if (wins > this.Wins)
            {
                this.WinsConsec++;
                this.LossesConsec = 0;
            }

            if (losses > this.Losses)
            {
                this.LossesConsec++;
                this.WinsConsec = 0;
            }

            this.Wins = wins;
            this.Losses = losses;

            // PL is the balance change since the cycle began; a start balance of 100 and a new
            // balance of 112.5 give PL = 12.5.
            this.PL = systemPerformanceDataNew.Balance - systemPerformanceDataStartOfCycle.Balance;
            this.Balance = systemPerformanceDataNew.Balance;
            this.BetNo = systemPerformanceDataNew.BetNo;
            this.ToRecoverTotal = systemPerformanceDataNew.ToRecoverTotal;
            this.ToRecoverInCycle = systemPerformanceDataNew.ToRecoverInCycle;

            // The state and the incoming data are logged under the "Staking" category both before
            // and after the switch, so the change can be followed in the log.
            if (CycleSimLiveIsNextCycle(system))
            {
                NLog.Log(global::NLog.LogLevel.Info, "CycleSimLiveState triggerNextCycle Before " + ToString() + " " + systemPerformanceDataNew.ToString(), "Staking");
                TriggerNextCycle(system, systemPerformanceDataNew);
                NLog.Log(global::NLog.LogLevel.Info, "CycleSimLiveState triggerNextCycle After " + ToString() + " " + systemPerformanceDataNew.ToString(), "Staking");
            }
        }

        /// <summary>
        /// This is guarded again by CurrentCycle &lt; CycleSimLive_Cycles, read from the settings
        /// passed in rather than from the Cycles copy kept here. With Cycles = 3 and a live start,
        /// the phases run Live, Sim, Live, Sim and then stay in Sim.
        /// </summary>
        private void TriggerNextCycle(ControlSettings system, SystemPerformanceData systemPerformanceDataNew)
        {
            if (CurrentCycle < system.CycleSimLive_Cycles)
            {
                CurrentCycle++;
                IsLive = !IsLive;

                // The shown figures are refreshed and the per-cycle counters zeroed, overwriting
                // what UpdateState just computed, so the new phase starts from nothing.
                Balance = systemPerformanceDataNew.Balance;
                BetNo = systemPerformanceDataNew.BetNo;
                ToRecoverTotal = systemPerformanceDataNew.ToRecoverTotal;
                ToRecoverInCycle = systemPerformanceDataNew.ToRecoverInCycle;

                PL = 0;
                Wins = 0;
                Losses = 0;
                WinsConsec = 0;
                LossesConsec = 0;

                // reset staking plan (keep banked)
                if (ResetStakingOnCycleChange)
                {
                    // Only this branch resets the staking plan; without ResetStakingOnCycleChange,
                    // the plan carries on across the phase change.
                    system.StakingPlanReset(true); // keep banked

                    // Builds a baseline with zero win and loss counts but the current balance.
                    // UpdateState reads only Wins, Losses and Balance from a baseline, so later
                    // per-cycle wins and losses equal the cumulative counts, while PL still starts
                    // from the current balance.
                    SystemPerformanceData systemPerformanceDataNewZero = new SystemPerformanceData();
                    systemPerformanceDataNewZero.SystemName = systemPerformanceDataNew.SystemName;
                    systemPerformanceDataNewZero.SystemDisplayName = systemPerformanceDataNew.SystemDisplayName;

                    systemPerformanceDataNewZero.PL = 0;
                    systemPerformanceDataNewZero.PLCum = 0;

                    systemPerformanceDataNewZero.Balance = systemPerformanceDataNew.Balance;
                    systemPerformanceDataNewZero.BalanceMin = systemPerformanceDataNew.BalanceMin;
                    systemPerformanceDataNewZero.BalanceMax = systemPerformanceDataNew.BalanceMax;

                    systemPerformanceDataNewZero.Wins = 0;
                    systemPerformanceDataNewZero.WinsConsec = 0;
                    systemPerformanceDataNewZero.Losses = 0;
                    systemPerformanceDataNewZero.LossesConsec = 0;

                    systemPerformanceDataNewZero.ToRecoverTotal = systemPerformanceDataNew.ToRecoverTotal;
                    systemPerformanceDataNewZero.ToRecoverInCycle = systemPerformanceDataNew.ToRecoverInCycle;

                    systemPerformanceDataNewZero.NextStake = systemPerformanceDataNew.NextStake;
                    systemPerformanceDataNewZero.UnsettledBets = systemPerformanceDataNew.UnsettledBets;

                    // BetNo of this baseline is filled from BetCount rather than BetNo;
                    // UpdateState never reads the baseline's BetNo.
                    systemPerformanceDataNewZero.BetNo = systemPerformanceDataNew.BetCount;

                    systemPerformanceDataStartOfCycle = systemPerformanceDataNewZero;
                }
                else
                {
                    // Without a staking reset, the current data becomes the baseline, so counts
                    // and PL are measured from the cumulative values at this switch.
                    systemPerformanceDataStartOfCycle = systemPerformanceDataNew;
                }
            }
        }

        /// <summary>
        /// Check values to see if behaviour should be Live or Sim
        /// </summary>
        /// <param name="system">Settings holding the cycle thresholds</param>
        /// <returns>True when the next cycle should be started</returns>
        private bool CycleSimLiveIsNextCycle(ControlSettings system)
        {
            // if inactive or last cycle done nothing
            if (!system.CycleSimLive_Active)
            {
                return false;
            }
            // Reaching the configured cycle count stops further switching; with Cycles = 0, no
            // switch ever happens.
            if (CurrentCycle >= system.CycleSimLive_Cycles)
            {
                return false;
            }

            // check values and return true to trigger next cycle
            if (IsLive)
            {
                // Live and Sim each have their own ten thresholds, and the current phase picks
                // which set is tested. The tests are checked in order and the first one met
                // returns true, so one threshold is enough; a threshold of -1 is skipped.
                if (!system.CycleSimLive_Liv_PL.Equals(-1) && PL >= system.CycleSimLive_Liv_PL)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_Balance1.Equals(-1) && Balance >= system.CycleSimLive_Liv_Balance1)
                {
                    return true;
                }
                // This is the only ceiling test: it fires when the balance has fallen to or below
                // the setting.
                if (!system.CycleSimLive_Liv_Balance2.Equals(-1) && Balance <= system.CycleSimLive_Liv_Balance2)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_Wins.Equals(-1) && Wins >= system.CycleSimLive_Liv_Wins)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_Losses.Equals(-1) && Losses >= system.CycleSimLive_Liv_Losses)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_WinsConsec.Equals(-1) && WinsConsec >= system.CycleSimLive_Liv_WinsConsec)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_LossesConsec.Equals(-1) && LossesConsec >= system.CycleSimLive_Liv_LossesConsec)
                {
                    return true;
                }
                // BetNo and the recovery values are nullable; while they hold null, the >=
                // comparison is false, so the matching threshold cannot fire.
                if (!system.CycleSimLive_Liv_BetNo.Equals(-1) && BetNo >= system.CycleSimLive_Liv_BetNo)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_ToRecoverTotal.Equals(-1) && ToRecoverTotal >= system.CycleSimLive_Liv_ToRecoverTotal)
                {
                    return true;
                }
                if (!system.CycleSimLive_Liv_ToRecoverInCycle.Equals(-1) && ToRecoverInCycle >= system.CycleSimLive_Liv_ToRecoverInCycle)
                {
                    return true;
                }
            }
            else
            {
                // The same ten tests, in the same order, against the Sim thresholds.
                if (!system.CycleSimLive_Sim_PL.Equals(-1) && PL >= system.CycleSimLive_Sim_PL)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_Balance1.Equals(-1) && Balance >= system.CycleSimLive_Sim_Balance1)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_Balance2.Equals(-1) && Balance <= system.CycleSimLive_Sim_Balance2)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_Wins.Equals(-1) && Wins >= system.CycleSimLive_Sim_Wins)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_Losses.Equals(-1) && Losses >= system.CycleSimLive_Sim_Losses)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_WinsConsec.Equals(-1) && WinsConsec >= system.CycleSimLive_Sim_WinsConsec)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_LossesConsec.Equals(-1) && LossesConsec >= system.CycleSimLive_Sim_LossesConsec)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_BetNo.Equals(-1) && BetNo >= system.CycleSimLive_Sim_BetNo)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_ToRecoverTotal.Equals(-1) && ToRecoverTotal >= system.CycleSimLive_Sim_ToRecoverTotal)
                {
                    return true;
                }
                if (!system.CycleSimLive_Sim_ToRecoverInCycle.Equals(-1) && ToRecoverInCycle >= system.CycleSimLive_Sim_ToRecoverInCycle)
                {
                    return true;
                }
            }
            // No threshold was met, so the current phase continues.
            return false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Baseline taken at the start of each cycle; UpdateState subtracts its Wins, Losses and
        /// Balance from the latest figures.
        /// </summary>
        private SystemPerformanceData systemPerformanceDataStartOfCycle;

        private string system;
        public string System
        {
            get { return system; }
            set
            {
                if (this.system != value)
                {
                    this.system = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.System));
                }
            }
        }

        private string systemDisplayName;
        public string SystemDisplayName
        {
            get { return systemDisplayName; }
            set
            {
                if (this.systemDisplayName != value)
                {
                    this.systemDisplayName = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.SystemDisplayName));
                }
            }
        }

        private string startWith;
        public string StartWith
        {
            get { return startWith; }
            set
            {
                if (this.startWith != value)
                {
                    this.startWith = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.StartWith));
                }
            }
        }

        private bool active;
        public bool Active
        {
            get { return active; }
            set
            {
                if (this.active != value)
                {
                    this.active = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.Active));
                }
            }
        }

        private bool resetStakingOnCycleChange;
        public bool ResetStakingOnCycleChange
        {
            get { return resetStakingOnCycleChange; }
            set
            {
                if (this.resetStakingOnCycleChange != value)
                {
                    this.resetStakingOnCycleChange = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.ResetStakingOnCycleChange));
                }
            }
        }

        /// <summary>
        /// Copied from the settings at construction for display only; the cycle checks read
        /// CycleSimLive_Cycles from the settings directly.
        /// </summary>
        private int cycles;
        public int Cycles
        {
            get { return cycles; }
            set
            {
                if (this.cycles != value)
                {
                    this.cycles = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.Cycles));
                }
            }
        }

        /// <summary>
        /// Number of phase switches made so far; it starts at 0, and within this class only
        /// TriggerNextCycle raises it.
        /// </summary>
        private int currentCycle;
        public int CurrentCycle
        {
            get { return currentCycle; }
            set
            {
                if (this.currentCycle != value)
                {
                    this.currentCycle = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.CurrentCycle));
                }
            }
        }

        /// <summary>
        /// True while in the live phase; it is set from StartWith at construction and inverted on
        /// each cycle switch.
        /// </summary>
        private bool isLive;
        public bool IsLive
        {
            get { return isLive; }
            set
            {
                if (this.isLive != value)
                {
                    this.isLive = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.IsLive));
                }
            }
        }

        private double pL;
        public double PL
        {
            get { return pL; }
            set
            {
                if (this.pL != value)
                {
                    this.pL = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.PL));
                }
            }
        }

        private double balance;
        public double Balance
        {
            get { return balance; }
            set
            {
                if (this.balance != value)
                {
                    this.balance = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.Balance));
                }
            }
        }

        private int wins;
        public int Wins
        {
            get { return wins; }
            set
            {
                if (this.wins != value)
                {
                    this.wins = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.Wins));
                }
            }
        }

        private int losses;
        public int Losses
        {
            get { return losses; }
            set
            {
                if (this.losses != value)
                {
                    this.losses = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.Losses));
                }
            }
        }

        /// <summary>
        /// Nullable, unlike Wins and Losses. The constructor sets it to 0, but after the
        /// parameterless constructor it stays null, and the ++ in UpdateState leaves a null
        /// unchanged.
        /// </summary>
        private int? winsConsec;
        public int? WinsConsec
        {
            get { return winsConsec; }
            set
            {
                if (this.winsConsec != value)
                {
                    this.winsConsec = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.WinsConsec));
                }
            }
        }

        private int? lossesConsec;
        public int? LossesConsec
        {
            get { return lossesConsec; }
            set
            {
                if (this.lossesConsec != value)
                {
                    this.lossesConsec = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.LossesConsec));
                }
            }
        }

        private int? betNo;
        public int? BetNo
        {
            get { return betNo; }
            set
            {
                if (this.betNo != value)
                {
                    this.betNo = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.BetNo));
                }
            }
        }

        private double? toRecoverTotal;
        public double? ToRecoverTotal
        {
            get { return toRecoverTotal; }
            set
            {
                if (this.toRecoverTotal != value)
                {
                    this.toRecoverTotal = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.ToRecoverTotal));
                }
            }
        }

        private double? toRecoverInCycle;
        public double? ToRecoverInCycle
        {
            get { return toRecoverInCycle; }
            set
            {
                if (this.toRecoverInCycle != value)
                {
                    this.toRecoverInCycle = value;
                    this.OnPropertyChanged(PropertyOf<CycleSimLiveState>.Resolve(x => x.ToRecoverInCycle));
                }
            }
        }

        /// <summary>
        /// Produces a single-line dump of every setting and counter, used in the log lines around a
        /// cycle switch; nullable values holding null print as empty text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0}", "CycleSimLiveState");
            sb.AppendFormat(" : System={0}", System);
            sb.AppendFormat(" : StartWith={0}", StartWith);
            sb.AppendFormat(" : Active={0}", Active);
            sb.AppendFormat(" : ResetStakingOnCycleChange={0}", ResetStakingOnCycleChange);
            sb.AppendFormat(" : Cycles={0}", Cycles);
            sb.AppendFormat(" : CurrentCycle={0}", CurrentCycle);
            sb.AppendFormat(" : IsLive={0}", IsLive);
            sb.AppendFormat(" : PL={0}", PL);
            sb.AppendFormat(" : Balance={0}", Balance);
            sb.AppendFormat(" : Wins={0}", Wins);
            sb.AppendFormat(" : Losses={0}", Losses);
            sb.AppendFormat(" : WinsConsec={0}", WinsConsec);
            sb.AppendFormat(" : LossesConsec={0}", LossesConsec);
            sb.AppendFormat(" : BetNo={0}", BetNo);
            sb.AppendFormat(" : ToRecoverTotal={0}", ToRecoverTotal);
            sb.AppendFormat(" : ToRecoverInCycle={0}", ToRecoverInCycle);
            
            return sb.ToString();
        }

        #endregion
    }
}
