using System.Collections.Generic;

namespace BetBot.Stake_Plans
{
    /// <summary>
    /// A staking plan kept in Form1.StakePlans under its code. reports and i_reports are
    /// "Key: Value" lists; i_reports holds the internal I_* entries, one a line, which import
    /// and set take back.
    /// </summary>
    public interface IStake_Plan
    {
        string name { get; }
        string code { get; }
        bool forlaybets { get; }
        bool forbackbets { get; }
        bool dependsonprice { get; }
        string[] controls { get; }
        string[] disabled { get; }
        string reports { get; }
        string i_reports { get; }
        double stake { get; }
        double init_stake { set; }
        double sel_price { set; }
        double[] sel_prices { set; }
        double bot_wallet { set; }
        int unit_stake { get; }

        void init();
        void reset();
        void set(KeyValuePair<string, string> kvp);
        void import(KeyValuePair<string, string> kvp);
        bool addPL(double pl);
        /// <summary>o holds the selections' prices (double[]) and the market id (int).</summary>
        Dictionary<int, bool> Check(object[] o);
        void PostEnable();

        event StakePlanStatusEventHandler StakePlanStatusChanged;
    }
}
