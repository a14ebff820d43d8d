namespace CSharpAPI5.Utils
{
    /// <summary>
    /// One request to an exchange or result source. Callers run PerformTask directly or on a new
    /// thread; the task reports its reply through its own static event.
    /// </summary>
    public interface IApiTask
    {
        void PerformTask();
    }
}
