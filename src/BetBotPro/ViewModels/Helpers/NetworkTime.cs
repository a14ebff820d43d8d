using System;
using System.Net;
using System.Net.Sockets;

namespace BetBotPro.ViewModels.Helpers
{
    /// <summary>
    /// The time of an NTP server (pool.ntp.org), asked over UDP port 123; used when the system
    /// clock and the exchange's time disagree.
    /// </summary>
    public class NetworkTime
    {
        public DateTime GetDateTime(bool utc)
        {
            // A 48-byte SNTP request: no leap warning, version 3, client mode.
            var ntpData = new byte[48];
            ntpData[0] = 0x1B;
            using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 3000;
                socket.Connect(new IPEndPoint(Dns.GetHostEntry("pool.ntp.org").AddressList[0], 123));
                socket.Send(ntpData);
                socket.Receive(ntpData);
            }
            // The server's transmit time at offset 40: whole seconds and a 1/2^32 fraction since
            // 1900, both big-endian.
            ulong seconds = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | ntpData[43];
            ulong fraction = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | ntpData[47];
            var time = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000L);
            return utc ? time : time.ToLocalTime();
        }
    }
}
