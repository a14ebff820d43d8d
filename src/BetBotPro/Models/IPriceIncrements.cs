/*
 * Declares a price-tick contract whose six operations exist in both double and decimal forms, plus
 * a two-value enum that names either Copy or Import.
 */
namespace BetBotPro.Models
{
    public interface IPriceIncrements
    {
        double TicksDown(double odds);
        double TicksUp(double odds);
        double RoundtoNearestTick(double p);
        double TickOffset(double odds, int ticks);
        double TickIntervalDown(double odds);
        double TickIntervalUp(double odds);

        /// <summary>
        /// The decimal overloads repeat the six double operations, and C# overload resolution picks
        /// them whenever the argument is a decimal.
        /// </summary>
        decimal TicksDown(decimal odds);
        decimal TicksUp(decimal odds);
        decimal RoundtoNearestTick(decimal price);
        decimal TickOffset(decimal odds, int ticks);
        decimal TickIntervalDown(decimal odds);
        decimal TickIntervalUp(decimal odds);
    }

    public enum ImportSystemType
    {
        Copy,
        Import,
    }
}
