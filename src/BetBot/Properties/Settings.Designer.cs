namespace BetBot.Properties
{
    /// <summary>
    /// Service URLs of the AU exchange and the Betdaq read-only services; defaults live in app.config.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api-au.betfair.com/exchange/v5/BFExchangeService")]
        public string BetBot_betfair_AU_exchange_BFExchangeService
        {
            get { return ((string)(this["BetBot_betfair_AU_exchange_BFExchangeService"])); }
            set { this["BetBot_betfair_AU_exchange_BFExchangeService"] = value; }
        }
    

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://gbextrader.betdaq.com/v2.0/ReadOnlyService.asmx")]
        public string BetBot_com_betdaq_gbextrader_ReadOnlyService
        {
            get { return ((string)(this["BetBot_com_betdaq_gbextrader_ReadOnlyService"])); }
            set { this["BetBot_com_betdaq_gbextrader_ReadOnlyService"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://gbextrader.betdaq.co.uk/v2.0/ReadOnlyService.asmx")]
        public string BetBot_uk_co_betdaq_gbextrader_ReadOnlyService
        {
            get { return ((string)(this["BetBot_uk_co_betdaq_gbextrader_ReadOnlyService"])); }
            set { this["BetBot_uk_co_betdaq_gbextrader_ReadOnlyService"] = value; }
        }
    }
}
