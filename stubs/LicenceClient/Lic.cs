// Stand-in for the client of the product's licence server, which cannot be had here. It always
// refuses: ValidLic() finds no licence, ServerLic gives none, and RegisterToken, RequestTrial,
// ResendToken and ResetPcId answer with a refusal. Only IsValidEmail and IsValidGUID do their
// work for real, since they check text and ask no server. Nothing here can pass a licence check.
// One copy serves both programs: the WinForms login names it BetBot.Licensing, the WPF program
// BetBotPro.Models.Licence, where Lic only inherits these static members.
using System;
using System.Threading.Tasks;

namespace BetBot.Licensing
{
    /// <summary>
    /// A licence state: Lic empty means no licence; Message tells why; Token is what a server
    /// would hand on with a licence.
    /// </summary>
    public class ValidLic
    {
        public string Lic { get; set; } = "";
        public string Message { get; set; } = "";
        public DateTime Expiry { get; set; }
        public string Token { get; set; } = "";
    }

    /// <summary>
    /// Not static, so that BetBotPro.Models.Licence.Lic can take over its static members.
    /// </summary>
    public class Lic
    {
        public const string Refusal = "The licence server is not available: no licence.";

        protected Lic() { }

        public static string LicenceEmail { get; } = "";
        public static string LicenceToken { get; } = "";

        public static ValidLic ValidLic()
        {
            return new ValidLic { Message = Refusal };
        }

        public static Task<ValidLic> ServerLic(string passphrase)
        {
            return Task.FromResult(ValidLic());
        }

        public static Task<string> RegisterToken(string token) => Task.FromResult(Refusal);

        public static Task<string> RequestTrial(string email) => Task.FromResult(Refusal);

        public static Task<string> ResendToken(string email) => Task.FromResult(Refusal);

        public static Task<string> ResetPcId(string email) => Task.FromResult(Refusal);

        public static bool IsValidEmail(string email) => EmailValidation.IsValidEmail(email);

        public static bool IsValidGUID(string token) => Guid.TryParse(token, out _);
    }
}

namespace BetBotPro.Models.Licence
{
    /// <summary>
    /// The same refusing client under the name the WPF program uses.
    /// </summary>
    public class Lic : BetBot.Licensing.Lic { }
}
