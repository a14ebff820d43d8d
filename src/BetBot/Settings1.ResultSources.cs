namespace BetBot
{
    /// <summary>
    /// The pages result sources 1 to 3 read (Result.SourcesName): the fast results of
    /// GetResultsTask_SportingLife, the index of GetResultsTask_TheDogs and the two pages of
    /// GetResultsTask_Tab. Only the first has a known address; the others are set by the user.
    /// </summary>
    public sealed partial class Settings1
    {
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.sportinglife.com/racing/fast-results")]
        public string URL_RESULTS_SPORTINGLIFE
        {
            get { return ((string)(this["URL_RESULTS_SPORTINGLIFE"])); }
            set { this["URL_RESULTS_SPORTINGLIFE"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RESULTS_THEDOGS
        {
            get { return ((string)(this["URL_RESULTS_THEDOGS"])); }
            set { this["URL_RESULTS_THEDOGS"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RESULTS_TAB_RACING
        {
            get { return ((string)(this["URL_RESULTS_TAB_RACING"])); }
            set { this["URL_RESULTS_TAB_RACING"] = value; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string URL_RESULTS_TAB_GREYHOUNDS
        {
            get { return ((string)(this["URL_RESULTS_TAB_GREYHOUNDS"])); }
            set { this["URL_RESULTS_TAB_GREYHOUNDS"] = value; }
        }
    }
}
