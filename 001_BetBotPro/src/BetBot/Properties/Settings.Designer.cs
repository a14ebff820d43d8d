namespace BetBot.Properties
{
    /// <summary>
    /// Service URLs of the AU exchange and the Betdaq read-only service; defaults live in app.config.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api-au.betfair.com/exchange/v5/BFExchangeService")]
        public string BetBot_betfair_AU_exchange_BFExchangeService
        {
            get { return ((string)(this["BetBot_betfair_AU_exchange_BFExchangeService"])); }
            set { this["BetBot_betfair_AU_exchange_BFExchangeService"] = value; }
        }
    }
}
