/*
 * Snaps prices onto the exchange's fixed ladder of valid odds from 1.01 to 1000 and moves along
 * it, with the step size set by the band a price falls in, as tabled in the summary below. TicksUp
 * and TicksDown move one step and clamp at the ends of the ladder, TickOffset chains them for
 * multi-step moves, RoundtoNearestTick snaps an arbitrary price onto the ladder, and
 * TickIntervalUp and TickIntervalDown report a step size without moving. Double and decimal
 * overloads repeat the same logic, and the class holds no fields, so one instance can serve any
 * number of callers.
 */
using System;

namespace BetBotPro.Models.Betfair.Methods
{
    /// <summary>
    /// Defines the TICK increments to be used, a.k.a. valid price points to examine.
    /// Pricepoint  Increments
    ///     1.01 - 2	    .01
    ///     2 - 3	        .02
    ///     3 - 4	        .05
    ///     4 - 6	        .10
    ///     6 - 10	        .20
    ///     10 - 20	        .50
    ///     20 - 30	        1
    ///     30 - 50	        2
    ///     50 - 100	    5
    ///     100 - 1000	    10	
    /// </summary>
    public class BetfairPriceIncrements : IPriceIncrements
    {
        /// <summary>
        /// Bands are tested with &lt;=, so a price on a band boundary steps down by the smaller
        /// step of the band below it: 3.0 takes 0.02 and gives 2.98. Prices under 1.01 return 1.01
        /// at once and prices above 1000 return 1000.
        /// </summary>
        public double TicksDown(double odds)
        {
            double decrement = 0;

            if (odds < 1.01)
                return 1.01;
            if (odds <= 2)
                decrement = 0.01;
            else if (odds <= 3)
                decrement = 0.02;
            else if (odds <= 4)
                decrement = 0.05;
            else if (odds <= 6)
                decrement = 0.10;
            else if (odds <= 10)
                decrement = 0.20;
            else if (odds <= 20)
                decrement = 0.50;
            else if (odds <= 30)
                decrement = 1;
            else if (odds <= 50)
                decrement = 2;
            else if (odds <= 100)
                decrement = 5;
            else if (odds <= 1000)
                decrement = 10;
            else if (odds > 1000)
                return 1000;

            // Rounding to two places strips binary floating-point residue from the subtraction so
            // the result compares equal to a two-decimal ladder price.
            var value = Math.Round(odds - decrement, 2);

            // This clamp covers the bottom of the ladder: 1.01 - 0.01 = 1.00 is raised back to
            // 1.01, so stepping down from the minimum changes nothing.
            if (value < 1.01)
                value = 1.01;

            return value;
        }
        public double TicksUp(double odds)
        {
            double increment = 0;
            // Each threshold sits one tick below its band's top so the last step lands on the
            // boundary: 1.99 + 0.01 = 2.00, and 2.00 then exceeds 1.99 and takes 0.02 to reach
            // 2.02; likewise 2.98 + 0.02 = 3.00, then 3.05.
            if (odds <= 1.99)
                increment = 0.01;
            else if (odds <= 2.98)
                increment = 0.02;
            else if (odds <= 3.95)
                increment = 0.05;
            else if (odds <= 5.9)
                increment = 0.10;
            else if (odds <= 9.8)
                increment = 0.20;
            else if (odds <= 19.5)
                increment = 0.50;
            else if (odds <= 29)
                increment = 1;
            else if (odds <= 48)
                increment = 2;
            else if (odds <= 95)
                increment = 5;
            else if (odds <= 1000)
                increment = 10;

            var value = Math.Round(odds + increment, 2);

            // Above 1000 no branch matches and the increment stays 0, so such prices reach this
            // clamp along with 1000 + 10 = 1010, and both return 1000.
            if (value > 1000) value = 1000;

            return value;
        }
        public double RoundtoNearestTick(double p)
        {
            //round it to the nearest valid odds
            if (p < 1.01) return 1.01;

            double increment;
            // Strict < puts a boundary price in the upper band, so 2.0 rounds with a step of 0.02,
            // unlike TicksDown, where 2.0 takes 0.01.
            if (p < 2) increment = 0.01;
            else if (p < 3) increment = 0.02;
            else if (p < 4) increment = 0.05;
            else if (p < 6) increment = 0.1;
            else if (p < 10) increment = 0.2;
            else if (p < 20) increment = 0.5;
            else if (p < 30) increment = 1;
            else if (p < 50) increment = 2;
            else if (p < 100) increment = 5;
            else if (p < 1000) increment = 10;
            else return 1000;


            // Floor(p / increment + 0.5) rounds half up to a whole number of steps, and each band
            // start is a multiple of its step, so the result is on the ladder. For 3.07, 3.07 /
            // 0.05 = 61.4, plus 0.5 floors to 61, giving 3.05; 3.08 gives 62.1, floors to 62 and
            // becomes 3.10. The outer round removes floating residue from the multiply.
            return Math.Round(Math.Floor(p / increment + 0.5) * increment, 2);
        }
        /// <summary>
        /// Moving one tick at a time re-picks the step at every band crossing, e.g. 2.98 with +2
        /// goes 3.00 then 3.05, and the clamps in TicksUp and TicksDown turn steps past 1.01 or
        /// 1000 into no-ops. Math.Abs throws OverflowException for int.MinValue.
        /// </summary>
        public double TickOffset(double odds, int ticks)
        {
            var ticksOffset = Math.Abs(ticks);
            if (ticks < 0)
            {
                var result = odds;
                for (int i = 1; i <= ticksOffset; i++)
                {
                    result = TicksDown(result);
                }
                return result;
            }
            if (ticks > 0)
            {
                var result = odds;
                for (int i = 1; i <= ticksOffset; i++)
                {
                    result = TicksUp(result);
                }
                return result;
            }
            // Zero ticks returns the input as given, without snapping it to the ladder.
            return odds;
        }
        /// <summary>
        /// If it was to go another tick down what would the difference be i.e. 3.15 would be 0.05, 3 would be 0.02
        /// </summary>
        /// <param name="odds"></param>
        /// <returns></returns>
        public double TickIntervalDown(double odds)
        {
            double decrement = 0;

            // Uses <= like TicksDown but has no clamp, so 1.01 or below still reports 0.01, and
            // anything above 100, including prices over 1000, reports 10.
            if (odds <= 2)
                decrement = 0.01;
            else if (odds <= 3)
                decrement = 0.02;
            else if (odds <= 4)
                decrement = 0.05;
            else if (odds <= 6)
                decrement = 0.10;
            else if (odds <= 10)
                decrement = 0.20;
            else if (odds <= 20)
                decrement = 0.50;
            else if (odds <= 30)
                decrement = 1;
            else if (odds <= 50)
                decrement = 2;
            else if (odds <= 100)
                decrement = 5;
            else
                decrement = 10;

            return decrement;
        }
        public double TickIntervalUp(double odds)
        {

            double increment = 0;
            // Strict < reports the upper band's step at a boundary: 3.0 gives 0.05 here while
            // TickIntervalDown(3.0) gives 0.02. There is no cap, so 1000 and above report 10.
            if (odds < 2)
                increment = 0.01;
            else if (odds < 3)
                increment = 0.02;
            else if (odds < 4)
                increment = 0.05;
            else if (odds < 6)
                increment = 0.1;
            else if (odds < 10)
                increment = 0.2;
            else if (odds < 20)
                increment = 0.5;
            else if (odds < 30)
                increment = 1;
            else if (odds < 50)
                increment = 2;
            else if (odds < 100)
                increment = 5;
            else
                increment = 10;

            return increment;
        }
        /// <summary>
        /// Decimal holds these prices and steps exactly, so the Math.Round below only changes
        /// inputs with more than two decimal places, using its default round-half-to-even rule.
        /// </summary>
        public decimal TicksDown(decimal odds)
        {
            decimal decrement = new decimal();

            if (odds < 1.01m)
                return 1.01m;
            if (odds <= 2.0m)
                decrement = 0.01m;
            else if (odds <= 3.0m)
                decrement = 0.02m;
            else if (odds <= 4.0m)
                decrement = 0.05m;
            else if (odds <= 6.0m)
                decrement = 0.10m;
            else if (odds <= 10.0m)
                decrement = 0.20m;
            else if (odds <= 20.0m)
                decrement = 0.50m;
            else if (odds <= 30.0m)
                decrement = 1.0m;
            else if (odds <= 50.0m)
                decrement = 2.0m;
            else if (odds <= 100.0m)
                decrement = 5.0m;
            else if (odds <= 1000.0m)
                decrement = 10.0m;
            else if (odds > 1000)
                return 1000.0m;

            var value = Math.Round(odds - decrement, 2);

            if (value < 1.01m)
                value = 1.01m;

            return value;
        }
        public decimal TicksUp(decimal odds)
        {
            decimal increment = new decimal();
        
            if (odds <= 1.99m)
                increment = 0.01m;
            else if (odds <= 2.98m)
                increment = 0.02m;
            else if (odds <= 3.95m)
                increment = 0.05m;
            else if (odds <= 5.9m)
                increment = 0.10m;
            else if (odds <= 9.8m)
                increment = 0.20m;
            else if (odds <= 19.5m)
                increment = 0.50m;
            else if (odds <= 29.0m)
                increment = 1.0m;
            else if (odds <= 48.0m)
                increment = 2.0m;
            else if (odds <= 95.0m)
                increment = 5.0m;
            else if (odds <= 1000.0m)
                increment = 10.0m;

            var value = Math.Round(odds + increment, 2);

            // As in the double version, prices above 1000 keep a zero increment and this clamp
            // returns 1000, as it does for 1000 + 10.
            if (value > 1000m) value = 1000m;

            return value;
        }
        public decimal RoundtoNearestTick(decimal price)
        {
            //round it to the nearest valid odds
            if (price < 1.01m) return 1.01m;

            decimal increment;
            if (price < 2.0m) increment = 0.01m;
            else if (price < 3.0m) increment = 0.02m;
            else if (price < 4.0m) increment = 0.05m;
            else if (price < 6.0m) increment = 0.1m;
            else if (price < 10.0m) increment = 0.2m;
            else if (price < 20.0m) increment = 0.5m;
            else if (price < 30.0m) increment = 1m;
            else if (price < 50.0m) increment = 2m;
            else if (price < 100.0m) increment = 5m;
            else if (price < 1000.0m) increment = 10m;
            else return 1000;

            // Decimal arithmetic on these steps is exact, so no outer rounding is needed: 3.08m /
            // 0.05m = 61.6, plus 0.5 floors to 62, times 0.05m gives 3.10.
            return Math.Floor(price / increment + 0.5m) * increment;
        }
        /// <summary>
        /// Same one-tick walk as the double TickOffset, with the clamps at 1.01 and 1000 making
        /// overshooting steps no-ops.
        /// </summary>
        public decimal TickOffset(decimal odds, int ticks)
        {
            var ticksOffset = Math.Abs(ticks);
            if (ticks < 0)
            {
                var result = odds;
                for (int i = 1; i <= ticksOffset; i++)
                {
                    result = TicksDown(result);
                }
                return result;
            }
            if (ticks > 0)
            {
                var result = odds;
                for (int i = 1; i <= ticksOffset; i++)
                {
                    result = TicksUp(result);
                }
                return result;
            }
            return odds;
        }
        /// <summary>
        /// If it was to go another tick down what would the difference be i.e. 3.15 would be 0.05, 3 would be 0.02
        /// </summary>
        /// <param name="odds"></param>
        /// <returns></returns>
        public decimal TickIntervalDown(decimal odds)
        {
            decimal increment = new decimal();

            // A boundary price reports the lower band's step, e.g. 2.0m gives 0.01m and 3.0m gives
            // 0.02m.
            if (odds <= 2.0m)
                increment = 0.01m;
            else if (odds <= 3.0m)
                increment = 0.02m;
            else if (odds <= 4.0m)
                increment = 0.05m;
            else if (odds <= 6.0m)
                increment = 0.10m;
            else if (odds <= 10.0m)
                increment = 0.20m;
            else if (odds <= 20.0m)
                increment = 0.50m;
            else if (odds <= 30.0m)
                increment = 1.0m;
            else if (odds <= 50.0m)
                increment = 2.0m;
            else if (odds <= 100.0m)
                increment = 5.0m;
            else
                increment = 10.0m;

            return increment;
        }
        public decimal TickIntervalUp(decimal odds)
        {

            decimal increment = new decimal();
            // A boundary price reports the upper band's step, e.g. 2.0m gives 0.02m and 3.0m gives
            // 0.05m.
            if (odds < 2.0m)
                increment = 0.01m;
            else if (odds < 3.0m)
                increment = 0.02m;
            else if (odds < 4.0m)
                increment = 0.05m;
            else if (odds < 6.0m)
                increment = 0.1m;
            else if (odds < 10.0m)
                increment = 0.2m;
            else if (odds < 20.0m)
                increment = 0.5m;
            else if (odds < 30.0m)
                increment = 1.0m;
            else if (odds < 50.0m)
                increment = 2.0m;
            else if (odds < 100.0m)
                increment = 5.0m;
            else
                increment = 10.0m;

            return increment;
        }
    }
}
