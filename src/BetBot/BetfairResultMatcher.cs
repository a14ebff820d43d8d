/*
 * Holds two string lists: strings to include and strings to exclude.
 */
using System.Collections.Generic;

namespace BetBot
{
    public class BetfairResultMatcher
    {
        public List<string> InludeStrings = new List<string>();

        public List<string> ExcludeStrings = new List<string>();
    }
}
