using System;

namespace BetBotPro.ViewModels.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Writes the exception to the "Logs" logger, at Error unless another level is given.
        /// </summary>
        public static void Log(this Exception exception, global::NLog.LogLevel level = null)
        {
            NLog.Log(level ?? global::NLog.LogLevel.Error, exception, "Logs");
        }
    }
}
