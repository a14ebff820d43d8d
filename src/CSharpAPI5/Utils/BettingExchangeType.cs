namespace CSharpAPI5.Utils
{
    /// <summary>
    /// The Betfair exchange a task talks to. Tasks that take an exchange id map 1 to UK and 2 to AUS.
    /// </summary>
    public enum BettingExchangeType
    {
        UK,
        AUS
    }
}
