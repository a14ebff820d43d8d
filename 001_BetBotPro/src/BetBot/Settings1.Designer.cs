namespace BetBot
{
    /// <summary>
    /// The WinForms program's options. Each value is a user setting whose default lives in app.config.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public sealed partial class Settings1 : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings1 defaultInstance = ((Settings1)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings1())));

        public static Settings1 Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.betfair.com/global/v3/BFGlobalService")]
        public string BetBot_betfair_api_BFGlobalService
        {
            get { return ((string)(this["BetBot_betfair_api_BFGlobalService"])); }
            set { this["BetBot_betfair_api_BFGlobalService"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.betfair.com/exchange/v5/BFExchangeService")]
        public string BetBot_betfair_uk_BFExchangeService
        {
            get { return ((string)(this["BetBot_betfair_uk_BFExchangeService"])); }
            set { this["BetBot_betfair_uk_BFExchangeService"] = value; }
        }
    }
}
