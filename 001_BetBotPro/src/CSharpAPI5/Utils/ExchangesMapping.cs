namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Called once per settings load (Form1.InitilizeSettings). The Betfair/Betdaq market and
    /// selection pairs themselves are kept by Form1 (marketsMap, selectionsMap, ReadMapping), so
    /// there is nothing left here to set up.
    /// </summary>
    public static class ExchangesMapping
    {
        public static void Init()
        {
        }
    }
}
