/*
 * Turns a SecureString into an ordinary managed string by copying it through unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace BetBotPro.Helpers
{
    public static class SecureStringHelpers
    {
        /// <summary>
        /// Copies the SecureString into a plain string; null gives null.
        /// </summary>
        public static string ConvertToUnsecureString(SecureString secure)
        {
            if (secure == null)
                return null;
            var ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even if reading it throws. The string
                // returned is a separate managed copy.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
