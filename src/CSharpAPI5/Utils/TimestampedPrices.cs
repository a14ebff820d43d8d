using System.Collections.Generic;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Prices by selection id, with the time they were read (Form1.Now() ticks), so the bot can
    /// refuse prices that are too old.
    /// </summary>
    public class TimestampedPrices : Dictionary<int, double>
    {
        public long TimeStamp;
    }
}
