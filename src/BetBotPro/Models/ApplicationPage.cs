/*
 * Names the application's windows and the exchanges it can connect to.
 */
namespace BetBotPro.Models{
    public enum ApplicationPage
    {
        MainWindow,
        LoginWindow,
    }

    public enum Exchange
    {
        Betfair,
        BetfairStreaming,
        Betdaq,
    }
}
