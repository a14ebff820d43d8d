namespace BetBot.Stake_Plans
{
    /// <summary>
    /// A plan that carries a loss to recover; Form1 asks it for the next stake and whether the
    /// recovery state changed, and listens for its stop and status events.
    /// </summary>
    public interface IRecoveryPlan
    {
        void CalculateNextStake(bool lastPLCalculation);
        bool RecoveryChangeCheck();

        event RecoveryData.StopBotEventHandler StopBot;
        event RecoveryData.RecoveryStatusEventHandler RecoveryStatus;
    }
}
