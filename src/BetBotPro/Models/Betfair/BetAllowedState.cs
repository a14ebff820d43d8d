/*
 * Marks whether betting is currently allowed or blocked.
 */
namespace BetBotPro.Models.Betfair
{
    public enum BetAllowedState
    {
        Allowed,
        Blocked,
    }
}
