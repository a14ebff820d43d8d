/*
 * Declares an empty internal class with no fields, methods or behaviour.
 */
using System.Data.SQLite;
using System.Web.UI;
namespace BetBotPro.Settings
{
	internal class MigrateSettings
	{
	}
}
