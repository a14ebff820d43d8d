/*
 * Maps exchange odds onto a tiered price ladder from 1.01 to 1000, where the step size grows with
 * the price as tabled in the class comment. Each operation exists twice, once on double and once
 * on decimal, with the same thresholds. TicksDown and TicksUp move one rung and clamp to the
 * ladder's ends, and TickOffset repeats them to move several rungs. RoundtoNearestTick snaps an
 * arbitrary price onto the ladder, and the two TickInterval methods report the rung size just
 * below or just above a price. The class holds no fields, so the methods can be called in any
 * order.
 */
using System;

namespace BetBotPro.Models.Betdaq
{
    /// <summary>
    /// Holds no state; every result depends only on the arguments passed in.
    /// </summary>
    public class BetdaqPriceIncrements : IPriceIncrements
    {
        //Above  Below Increment
        //1.00   2.00    0.01
        //2.00   3.00    0.02
        //3.00   4.00    0.05
        //4.00   6.00    0.10
        //6.00  10.00    0.20
        //10.00  20.00   0.50
        //20.00  50.00   1.00
        //50.00 200.00   2.00
        //200.00 1000.00  5.00

        public double TicksDown(double odds)
        {
            double inc = 0;

            // Anything under the bottom rung, including zero and negatives, is lifted straight to
            // 1.01 rather than stepped.
            if (odds < 1.01)
            {
                return 1.01;
            }
            else if (odds <= 2.00)
            {
                // Bands match with <= on the upper edge, so a price exactly on a boundary steps
                // down with the smaller increment of the band below: 2.00 gives 1.99 and 3.00
                // gives 2.98, the last rung of that band.
                inc = 0.01;
            }
            else if (odds <= 3.00)
            {
                inc = 0.02;
            }
            else if (odds <= 4.00)
            {
                inc = 0.05;
            }
            else if (odds <= 6.00)
            {
                inc = 0.10;
            }
            else if (odds <= 10.00)
            {
                inc = 0.20;
            }
            else if (odds <= 20.00)
            {
                inc = 0.50;
            }
            else if (odds <= 50.00)
            {
                inc = 1;
            }
            else if (odds <= 200.00)
            {
                inc = 2;
            }
            else if (odds <= 1000.00)
            {
                inc = 5;
            }
            else if (odds > 1000.00)
            {
                // Prices above the top rung are pulled back to 1000 rather than stepped.
                return 1000.00;
            }

            // Rounding to two places strips the binary drift that double subtraction leaves. The
            // input is not snapped first, so an off-ladder price stays off-ladder, e.g. 2.51
            // becomes 2.49.
            double s = Math.Round(odds - inc, 2);

            // Keeps the bottom in place when a step would cross it, e.g. 1.01 - 0.01 = 1.00 is
            // raised back to 1.01.
            if (s < 1.01)
            {
                s = 1.01;
            }
            return s;
        }

        public double TicksUp(double odds)
        {
            // Stays zero for prices above 1000, which are then only rounded and capped.
            double inc = 0;
            // The thresholds are the last rung of each band, so stepping up from that rung still
            // uses the old band's increment and lands exactly on the boundary: 1.99 + 0.01 = 2.00,
            // 9.8 + 0.2 = 10.0.
            if (odds <= 1.99)
            {
                inc = 0.01;
            }
            else if (odds <= 2.98)
            {
                inc = 0.02;
            }
            else if (odds <= 3.95)
            {
                inc = 0.05;
            }
            else if (odds <= 5.9)
            {
                inc = 0.10;
            }
            else if (odds <= 9.8)
            {
                inc = 0.20;
            }
            else if (odds <= 19.5)
            {
                inc = 0.50;
            }
            else if (odds <= 49)
            {
                inc = 1; ;
            }
            else if (odds <= 198)
            {
                inc = 2;
            }
            else if (odds <= 1000)
            {
                // At exactly 1000 this produces 1005, which the cap below turns back into 1000.
                inc = 5;
            }

            // Rounding removes floating-point drift from the addition, so 2.98 + 0.02 comes back
            // as 3.00. There is no lower clamp, so a price under 1.01 is only raised by 0.01.
            double s = Math.Round((odds + inc), 2);
            if (s > 1000.00)
            {
                s = 1000;
            }

            return s;
        }

        /// <summary>
        /// Snaps a price to the nearest rung of its band with Floor(p / inc + 0.5) * inc, so exact
        /// halves go upward; e.g. 3.12 / 0.05 = 62.4, plus 0.5 is 62.9, floored to 62, giving 3.10.
        /// </summary>
        public double RoundtoNearestTick(double p)
        {

            //Round2Tick
            if (p < 1.01)
            {
                return (1.01);
            }
            else if (p < 2.00)
            {
                // Bands here use < on the upper edge, the opposite of TicksDown, so 2.00 falls in
                // the 0.02 band. A price just under an edge can snap up onto it, e.g. 1.996
                // becomes 2.00. Math.Round(..., 2) removes drift from multiplying by an increment
                // that binary cannot hold exactly.
                return Math.Round(Math.Floor((p / 0.01) + 0.5) * 0.01, 2);
            }
            else if (p < 3.00)
            {
                return Math.Round(Math.Floor((p / 0.02) + 0.5) * 0.02, 2);
            }
            else if (p < 4.00)
            {
                return Math.Round(Math.Floor((p / 0.05) + 0.5) * 0.05, 2);
            }
            else if (p < 6.00)
            {
                return Math.Round(Math.Floor((p / 0.10) + 0.5) * 0.1, 2);
            }
            else if (p < 10.00)
            {
                return Math.Round(Math.Floor((p / 0.20) + 0.5) * 0.2, 2);
            }
            else if (p < 20.00)
            {
                // From this band on, the increments 0.5, 1, 2 and 5 are exact in binary, so the
                // product needs no two-place rounding.
                return (Math.Floor((p / 0.50) + 0.5) * 0.5);
            }
            else if (p < 50.00)
            {
                return (Math.Floor((p / 1) + 0.5) * 1);
            }
            else if (p < 200.00)
            {
                return (Math.Floor((p / 2) + 0.5) * 2);
            }
            else if (p < 1000.00)
            {
                return (Math.Floor((p / 5.00) + 0.5) * 5);
            }
            else
            {

                // Everything from 1000 upward collapses to the top rung.
                return (1000);
            }
        }

        /// <summary>
        /// Walks the ladder one rung at a time, so a crossing of a band edge uses each band's own
        /// increment: TickOffset(2.96, 3) goes 2.98, 3.00, 3.05. Large offsets saturate at the
        /// clamps of the step methods instead of failing, and the cost grows linearly with the tick
        /// count.
        /// </summary>
        public double TickOffset(double odds, int ticks)
        {
            // returns the odds that are ticks away the specified odds
            int ticksAbs = System.Math.Abs(ticks);

            if (ticks < 0)
            {
                // ticks will move backwards (downwards)
                double backwardsTicks = odds;
                for (int ticksMove = 1; ticksMove <= ticksAbs; ticksMove++)
                {
                    backwardsTicks = this.TicksDown(backwardsTicks);
                }
                return backwardsTicks;
            }
            else if (ticks > 0)
            {
                // ticks will move forwards
                double forwardsTicks = odds;
                for (int ticksMove = 1; ticksMove <= ticksAbs; ticksMove++)
                {
                    forwardsTicks = this.TicksUp(forwardsTicks);
                }
                return forwardsTicks;
            }
            else
            {
                // Zero ticks returns the input untouched, without snapping or clamping. Any
                // non-zero offset is rounded to two places by the step methods.
                return odds;
            }
        }

        /// <summary>
        /// Gives the size of the step below a price, the same increment TicksDown uses within 1.01
        /// to 1000. Upper edges are inclusive, so 2.00 gives 0.01, the gap down to 1.99.
        /// </summary>
        public double TickIntervalDown(double odds)
        {
            double retVal = 0;

            if (odds <= 2.00)
            {
                retVal = 0.01;
            }
            else if (odds <= 3.00)
            {
                retVal = 0.02;
            }
            else if (odds <= 4.00)
            {
                retVal = 0.05;
            }
            else if (odds <= 6.00)
            {
                retVal = 0.1;
            }
            else if (odds <= 10.00)
            {
                retVal = 0.2;
            }
            else if (odds <= 20.00)
            {
                retVal = 0.5;
            }
            else if (odds <= 50.00)
            {
                retVal = 1;
            }
            else if (odds <= 200.00)
            {
                retVal = 2;
            }
            else
            {
                // Catches everything above 200, including prices beyond 1000 and NaN.
                retVal = 5;
            }

            return retVal;
        }

        /// <summary>
        /// Gives the step above a price. Lower edges are inclusive, so 2.00 gives 0.02, the gap up
        /// to 2.02. The two interval methods differ only at exact band edges.
        /// </summary>
        public double TickIntervalUp(double odds)
        {
            double retVal = 0;
            if (odds < 2.00)
            {
                retVal = 0.01;
            }
            else if (odds < 3.00)
            {
                retVal = 0.02;
            }
            else if (odds < 4.00)
            {
                retVal = 0.05;
            }
            else if (odds < 6.00)
            {
                retVal = 0.1;
            }
            else if (odds < 10.00)
            {
                retVal = 0.2;
            }
            else if (odds < 20.00)
            {
                retVal = 0.5;
            }
            else if (odds < 50.00)
            {
                retVal = 1;
            }
            else if (odds < 200.00)
            {
                retVal = 2;
            }
            else
            {
                retVal = 5;
            }
            return retVal;
        }





        /// <summary>
        /// Decimal twin of TicksDown(double) with the same bands and clamps; the (decimal) casts
        /// turn double literals into decimal constants.
        /// </summary>
        public decimal TicksDown(decimal odds)
        {
            decimal inc = 0;

            if (odds < (decimal)1.01)
            {
                return (decimal)1.01;
            }
            else if (odds <= (decimal)2.00)
            {
                inc = (decimal)0.01;
            }
            else if (odds <= (decimal)3.00)
            {
                inc = (decimal)0.02;
            }
            else if (odds <= (decimal)4.00)
            {
                inc = (decimal)0.05;
            }
            else if (odds <= (decimal)6.00)
            {
                inc = (decimal)0.10;
            }
            else if (odds <= (decimal)10.00)
            {
                inc = (decimal)0.20;
            }
            else if (odds <= (decimal)20.00)
            {
                inc = (decimal)0.50;
            }
            else if (odds <= (decimal)50.00)
            {
                inc = (decimal)1;
            }
            else if (odds <= (decimal)200.00)
            {
                inc = (decimal)2;
            }
            else if (odds <= (decimal)1000.00)
            {
                inc = (decimal)5;
            }
            else if (odds > (decimal)1000.00)
            {
                return (decimal)1000.00;
            }

            // Decimal subtraction of two-place values is exact, so this rounding only trims inputs
            // that carry more than two places.
            decimal s = Math.Round(odds - inc, 2);

            if (s < (decimal)1.01)
            {
                s = (decimal)1.01;
            }
            return s;
        }

        /// <summary>
        /// Decimal twin of TicksUp(double). The same last-rung thresholds make 1.99 + 0.01 land
        /// exactly on 2.00, and prices above 1000 keep a zero increment and are only rounded and
        /// capped.
        /// </summary>
        public decimal TicksUp(decimal odds)
        {
            decimal inc = 0;
            if (odds <= (decimal)1.99)
            {
                inc = (decimal)0.01;
            }
            else if (odds <= (decimal)2.98)
            {
                inc = (decimal)0.02;
            }
            else if (odds <= (decimal)3.95)
            {
                inc = (decimal)0.05;
            }
            else if (odds <= (decimal)5.9)
            {
                inc = (decimal)0.10;
            }
            else if (odds <= (decimal)9.8)
            {
                inc = (decimal)0.20;
            }
            else if (odds <= (decimal)19.5)
            {
                inc = (decimal)0.50;
            }
            else if (odds <= (decimal)49)
            {
                inc = (decimal)1; ;
            }
            else if (odds <= (decimal)198)
            {
                inc = (decimal)2;
            }
            else if (odds <= (decimal)1000)
            {
                inc = (decimal)5;
            }

            decimal s = Math.Round((odds + inc), 2);
            if (s > (decimal)1000.00)
            {
                s = (decimal)1000;
            }

            return s;
        }

        /// <summary>
        /// Decimal twin of RoundtoNearestTick, with no two-place rounding because decimal
        /// arithmetic on these values is exact. Halves go upward: 2.03 / 0.02 = 101.5, plus 0.5 is
        /// 102, giving 2.04.
        /// </summary>
        public decimal RoundtoNearestTick(decimal p)
        {

            //Round2Tick
            if (p < (decimal)1.01)
            {
                return (decimal)1.01;
            }
            else if (p < (decimal)2.00)
            {
                return (Math.Floor((p / (decimal)0.01) + (decimal)0.5) * (decimal)0.01);
            }
            else if (p < (decimal)3.00)
            {
                return (Math.Floor((p / (decimal)0.02) + (decimal)0.5) * (decimal)0.02);
            }
            else if (p < (decimal)4.00)
            {
                return (Math.Floor((p / (decimal)0.05) + (decimal)0.5) * (decimal)0.05);
            }
            else if (p < (decimal)6.00)
            {
                return (Math.Floor((p / (decimal)0.10) + (decimal)0.5) * (decimal)0.1);
            }
            else if (p < (decimal)10.00)
            {
                return (Math.Floor((p / (decimal)0.20) + (decimal)0.5) * (decimal)0.2);
            }
            else if (p < (decimal)20.00)
            {
                return (Math.Floor((p / (decimal)0.50) + (decimal)0.5) * (decimal)0.5);
            }
            else if (p < (decimal)50.00)
            {
                return (Math.Floor((p / (decimal)1) + (decimal)0.5) * (decimal)1);
            }
            else if (p < (decimal)200.00)
            {
                return (Math.Floor((p / (decimal)2) + (decimal)0.5) * (decimal)2);
            }
            else if (p < (decimal)1000.00)
            {
                return (Math.Floor((p / (decimal)5.00) + (decimal)0.5) * (decimal)5);
            }
            else
            {

                return ((decimal)1000);
            }
        }

        /// <summary>
        /// Decimal twin of TickOffset: it takes |ticks| single clamped steps through TicksDown or
        /// TicksUp, and zero returns the input unchanged.
        /// </summary>
        public decimal TickOffset(decimal odds, int ticks)
        {
            // returns the odds that are ticks away the specified odds
            int ticksAbs = System.Math.Abs(ticks);

            if (ticks < 0)
            {
                // ticks will move backwards (downwards)
                decimal backwardsTicks = odds;
                for (int ticksMove = 1; ticksMove <= ticksAbs; ticksMove++)
                {
                    backwardsTicks = this.TicksDown(backwardsTicks);
                }
                return backwardsTicks;
            }
            else if (ticks > 0)
            {
                // ticks will move forwards
                decimal forwardsTicks = odds;
                for (int ticksMove = 1; ticksMove <= ticksAbs; ticksMove++)
                {
                    forwardsTicks = this.TicksUp(forwardsTicks);
                }
                return forwardsTicks;
            }
            else
            {
                return odds;
            }
        }

        /// <summary>
        /// Decimal twin of TickIntervalDown: upper edges are inclusive, so exactly 3.00 yields
        /// 0.02.
        /// </summary>
        public decimal TickIntervalDown(decimal odds)
        {
            decimal retVal = 0;

            if (odds <= (decimal)2.00)
            {
                retVal = (decimal)0.01;
            }
            else if (odds <= (decimal)3.00)
            {
                retVal = (decimal)0.02;
            }
            else if (odds <= (decimal)4.00)
            {
                retVal = (decimal)0.05;
            }
            else if (odds <= (decimal)6.00)
            {
                retVal = (decimal)0.1;
            }
            else if (odds <= (decimal)10.00)
            {
                retVal = (decimal)0.2;
            }
            else if (odds <= (decimal)20.00)
            {
                retVal = (decimal)0.5;
            }
            else if (odds <= (decimal)50.00)
            {
                retVal = (decimal)1;
            }
            else if (odds <= (decimal)200.00)
            {
                retVal = (decimal)2;
            }
            else
            {
                retVal = (decimal)5;
            }

            return retVal;
        }

        /// <summary>
        /// Decimal twin of TickIntervalUp: lower edges are inclusive, so exactly 3.00 yields 0.05.
        /// </summary>
        public decimal TickIntervalUp(decimal odds)
        {
            decimal retVal = 0;
            if (odds < (decimal)2.00)
            {
                retVal = (decimal)0.01;
            }
            else if (odds < (decimal)3.00)
            {
                retVal = (decimal)0.02;
            }
            else if (odds < (decimal)4.00)
            {
                retVal = (decimal)0.05;
            }
            else if (odds < (decimal)6.00)
            {
                retVal = (decimal)0.1;
            }
            else if (odds < (decimal)10.00)
            {
                retVal = (decimal)0.2;
            }
            else if (odds < (decimal)20.00)
            {
                retVal = (decimal)0.5;
            }
            else if (odds < (decimal)50.00)
            {
                retVal = (decimal)1;
            }
            else if (odds < (decimal)200.00)
            {
                retVal = (decimal)2;
            }
            else
            {
                retVal = (decimal)5;
            }
            return retVal;
        }
    }

}
