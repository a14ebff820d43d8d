/*
 * Holds two initially empty public string lists, one for include strings and one for exclude
 * strings.
 */
using System.Collections.Generic;

namespace BetBotPro.Models.Betdaq
{
    public class BetfairResultMatcher
    {
        public List<string> InludeStrings = new List<string>();
        public List<string> ExcludeStrings = new List<string>();
    }
}
