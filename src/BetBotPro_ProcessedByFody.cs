/// <summary>
/// Holds the Fody and Costura version strings as internal constants.
/// </summary>
class BetBotPro_ProcessedByFody
{
    internal const string FodyVersion = "6.2.0.0";
    internal const string Costura = "5.0.0";
}
