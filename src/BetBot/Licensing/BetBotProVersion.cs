namespace BetBot.Licensing
{
    /// <summary>
    /// Licence settings shared by the whole product.
    /// </summary>
    public static class BetBotProVersion
	{
		// 	ProductSku			: Unique identifier for the product/Sku
		// Please never change this value
		public static string ProductSku { get; private set; }

		// 	AppDataPath		: Location to store license file 
		public static string AppDataPath { get; private set; }

		static BetBotProVersion()
		{
			// Identifies the product for licensing.
			ProductSku = "BBP1BQP";
			AppDataPath = InstanceManager.common_directory;
		}
	}
}
