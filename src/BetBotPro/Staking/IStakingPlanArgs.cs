namespace BetBotPro.Staking
{
    /// <summary>
    /// Settings handed to a staking plan's ResetStaking and ChangeSettings; each plan casts it
    /// to its own args class.
    /// </summary>
    public interface IStakingPlanArgs
    {
    }
}
