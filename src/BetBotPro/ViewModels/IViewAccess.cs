/*
 * Declares calls to show a message and to change the theme by string name; ThemeName lists three
 * themes.
 */
namespace BetBotPro.ViewModels
{
    public interface IViewAccess
    {
        void ShowMessage(string message);

        void ChangeTheme(string theme);
    }

    public enum ThemeName
    {
        Dark,
        Light,
        Blue,
    }
}
