using BetBotPro.Models;
using BetBotPro.Views;
using System;

namespace BetBotPro
{
    /// <summary>
    /// Opens the main window, after a login and again after a reset of the main window.
    /// </summary>
    public class ApplicationController
    {
        private static readonly ApplicationController controller = new ApplicationController();

        public static ApplicationController GetInstance()
        {
            return controller;
        }

        public void GoToMainWindow(Exchange exchange, User user, string instance, bool startStarted, bool startLive, DateTime? lastAutoLoad)
        {
            var mainWindow = new MainWindow(exchange, user, instance, startStarted, startLive, lastAutoLoad);
            mainWindow.Closed += App.ShutdownWhenNoWindowIsLeft;
            mainWindow.Show();
        }
    }
}
