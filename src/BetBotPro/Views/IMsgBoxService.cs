/*
 * Declares a notification popup and a confirmation prompt whose answer comes back as a bool.
 */
using BetBotPro.Models;

namespace BetBotPro.Views
{
    public interface IMsgBoxService
    {
        void ShowNotification(string message, string title);

        bool AskForConfirmation(string message, string title);
    }
}
