using BetBotPro.ViewModels;
using System.Collections.Generic;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// Colours of the theme borders and of the toggle buttons, looked up by theme and by the
    /// button's text. The Dark theme has its own colours; every other theme takes the light ones.
    /// </summary>
    public static class ColorHelper
    {
        private static readonly Dictionary<string, string[]> colors = new Dictionary<string, string[]>
        {
            // key            Dark         Light
            { "Border1",   new[] { "#FF3F3F46", "#FFCCCEDB" } },
            { "Border2",   new[] { "#FF007ACC", "#FF0E70C0" } },
            { "Start",     new[] { "#FF2E7D32", "#FF43A047" } },
            { "Stop",      new[] { "#FFC62828", "#FFE53935" } },
            { "Live",      new[] { "#FFC62828", "#FFE53935" } },
            { "Simulator", new[] { "#FF1565C0", "#FF1E88E5" } },
            { "Single",    new[] { "#FF555555", "#FF9E9E9E" } },
            { "Multiple",  new[] { "#FFEF6C00", "#FFFB8C00" } },
        };

        public static string GetHexColor(ThemeName theme, string key) => GetHexColor(theme.ToString(), key);

        public static string GetHexColor(string theme, string key)
        {
            if (key == null || !colors.TryGetValue(key, out var pair))
                return null;
            return theme == ThemeName.Dark.ToString() ? pair[0] : pair[1];
        }
    }
}
