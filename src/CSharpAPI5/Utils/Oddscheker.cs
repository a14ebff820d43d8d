using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The runners listed on the oddschecker racing page. Each runner link ends
    /// ".../yyyy-MM-dd-venue/HH:mm/winner/bet-history/runner-name" and gives a race (the venue),
    /// a time and a selection (the runner's words joined by '-').
    /// </summary>
    public static class Oddscheker
    {
        public static List<Dictionary<string, string>> Parse()
        {
            try
            {
                HtmlNodeCollection links = new HtmlWeb().Load("https://www.oddschecker.com/horse-racing").DocumentNode.SelectNodes("//a[@href]");
                return (links == null ? Enumerable.Empty<HtmlNode>() : links)
                    .Select(a => Regex.Match(a.GetAttributeValue("href", ""), @"/\d{4}-\d{2}-\d{2}-([^/]+)/(\d{2}:\d{2})/winner/bet-history/([^/?#]+)"))
                    .Where(m => m.Success)
                    .Select(m => new Dictionary<string, string> { { "race", m.Groups[1].Value.Replace("-", " ") }, { "time", m.Groups[2].Value }, { "selection", m.Groups[3].Value } })
                    .ToList();
            }
            catch (Exception ex)
            {
                Utilities.Exc(ex);
                return null;
            }
        }
    }
}
