/*
 * Reports whether System.Net.Mail.MailAddress accepts a string as an address, returning false
 * instead of letting any exception escape.
 */
using System;
using System.Net.Mail;

namespace BetBot.Licensing
{
    static class EmailValidation
    {
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

}
