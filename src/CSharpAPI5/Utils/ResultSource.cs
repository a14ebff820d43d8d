namespace CSharpAPI5.Utils
{
    /// <summary>
    /// Base of the tasks that fetch race results from a source other than Betfair's own feed.
    /// </summary>
    public abstract class ResultSource
    {
    }
}
