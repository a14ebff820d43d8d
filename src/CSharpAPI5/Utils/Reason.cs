/*
 * Bundles an int type code, an optional time and a parameter array; IsCreated is true only when a
 * constructor built the value, and stays false in default(Reason). TimeToString shows the time as
 * local HH:mm:ss, or "-" when it has none.
 */
using System;

namespace CSharpAPI5.Utils
{
    public struct Reason
    {
        public int Type;

        public DateTime? Time;

        public object[] Params;

        public bool IsCreated;

        public Reason(int type, DateTime? time, object[] parameters)
        {
            Type = type;
            Time = time;
            Params = parameters;
            IsCreated = true;
        }

        public Reason(int type)
            : this(type, null, null)
        {
        }

        public void SetTime(DateTime? time)
        {
            Time = time;
        }

        public static string TimeToString(DateTime? time)
        {
            if (time.HasValue)
            {
                return Utilities.GetLocalTime(time.Value, TimeSpan.Zero).ToString("HH:mm:ss", Form1.culture_GB);
            }
            return "-";
        }

        public string TimeToString()
        {
            return TimeToString(Time);
        }
    }
}
