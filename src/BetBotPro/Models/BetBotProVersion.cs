/*
 * Holds the application name, data paths and product SKU as process-wide static strings with plain
 * get/set. Each is null until some code assigns it, and all callers share the same values.
 */
namespace BetBotPro.Models
{
    public static class BetBotProVersion
    {
        static string appName;
        static string appDataPath;
        static string betBotProPath;
        static string productSku;

        public static string AppName
        {
            get { return appName; }
            set { appName = value; }
        }
        public static string AppDataPath
        {
            get { return appDataPath; }
            set { appDataPath = value; }
        }

        public static string BetBotProPath
        {
            get { return betBotProPath; }
            set { betBotProPath = value; }
        }

        public static string ProductSku
        {
            get { return productSku; }
            set { productSku = value; }
        }
    }
}
