/*
 * Signature for reporting a stake plan's recovery flag together with a status text.
 */
namespace BetBot
{
    public delegate void StakePlanStatusEventHandler(bool inrecovery, string text);
}
