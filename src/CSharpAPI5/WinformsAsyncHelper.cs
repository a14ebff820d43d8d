/*
 * Runs a slow delegate on a background thread through delegate BeginInvoke, then in its completion
 * callback calls EndInvoke and passes a follow-up delegate to the control's UI thread with
 * Control.Invoke.
 */
using System;
using System.Windows.Forms;

namespace CSharpAPI5
{
    public static class WinformsAsyncHelper
    {
        public static void ExecuteAsync(this Control sender, Action lengthyMethod, Action resultingMethod)
        {
            var asyncFunc = new AsyncCallback(asyncResult =>
            {
                // EndInvoke rethrows any exception from lengthyMethod, and in that case
                // resultingMethod is not called.
                lengthyMethod.EndInvoke(asyncResult);
                sender.Invoke(resultingMethod);
            });
            lengthyMethod.BeginInvoke(asyncFunc, null);
        }

        public static void ExecuteAsync<T>(this Control sender, Action<T> lengthyMethod, T arg, Action<T> resultingMethod)
        {
            var asyncFunc = new AsyncCallback(asyncResult =>
            {
                lengthyMethod.EndInvoke(asyncResult);
                // The same arg given to lengthyMethod is passed again to resultingMethod on the UI
                // thread.
                sender.Invoke(resultingMethod, new object[] { arg });
            });
            lengthyMethod.BeginInvoke(arg, asyncFunc, null);
        }

        public static void ExecuteAsync<T, TR>(this Control sender, Func<T, TR> lengthyMethod, T arg, Action<TR> resultingMethod)
        {
            var asyncFunc = new AsyncCallback(asyncResult =>
            {
                var result = lengthyMethod.EndInvoke(asyncResult);
                // Here resultingMethod gets lengthyMethod's return value instead of arg.
                sender.Invoke(resultingMethod, new object[] { result });
            });
            lengthyMethod.BeginInvoke(arg, asyncFunc, null);
        }
    }
}
