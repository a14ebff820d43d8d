using System;

namespace BetBot
{
    /// <summary>
    /// Licence status that RegistrationPanel reports to frmLogin; login stays disabled while it is
    /// EXPIRED.
    /// </summary>
    public enum StatusEnum
    {
        EXPIRED,
        ACTIVE_FULL
    }

    public delegate void StatusEventHandler(object o, StatusEventArgs e);

    public class StatusEventArgs : EventArgs
    {
        public StatusEnum Status { get; private set; }
        public StatusEventArgs(StatusEnum status)
        {
            Status = status;
        }
    }
}
