/*
 * Declares the contract for a staking plan: it is reset or reconfigured from IStakingPlanArgs,
 * turns candidate bets into BetCalc stakes, and asynchronously turns cleared orders plus
 * commission into a BetResult.
 */
using BetBotPro.Models;
using BetBotPro.Models.Betfair.Methods;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BetBotPro.Staking
{
    public interface IStakingPlan
    {
        Action<int, double> UpdateAndSaveSimWalletAction { get; set; }

        StakingProgress StakingProgress { get; set; }

        void ResetStaking(IStakingPlanArgs args, bool clearHistory);

        void ChangeSettings(IStakingPlanArgs args);

        List<BetCalc> CalcBet(List<BetToPlace> betsToCalc);

        Task<BetResult> UpdateResult(List<ClearedOrderSummary> clearedOrderSummaryList, CalculateMarketCommission marketCommission);

        void RecordBets(bool recordbets);
    }

    public enum StakingAction
    {
        NOACTION,
        RESET,
        STOP,
        MAXLIABILITY
    }
}
