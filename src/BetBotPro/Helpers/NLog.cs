using System;
using global::NLog;

namespace BetBotPro
{
    /// <summary>
    /// The program's logging call, NLog.Log(level, message or exception, logger). The logger
    /// names ("Logs", "Staking", "APICallLog") are the targets of NLog.config.
    /// </summary>
    public static class NLog
    {
        public static class LogLevel
        {
            public static readonly global::NLog.LogLevel Info = global::NLog.LogLevel.Info;
            public static readonly global::NLog.LogLevel Error = global::NLog.LogLevel.Error;
        }

        public static void Log(global::NLog.LogLevel level, object message, string logger = "Logs")
        {
            LogManager.GetLogger(logger).Log(level, message);
        }

        public static void Log(global::NLog.LogLevel level, Exception exception, string logger = "Logs")
        {
            LogManager.GetLogger(logger).Log(level, exception, exception?.Message);
        }
    }
}
