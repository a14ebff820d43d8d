namespace BetBot.betfair {
    using System;
    using System.ComponentModel;
    
    /// <summary>
    /// Carries the reply of an asynchronous SOAP call (the proxies' xxxAsync methods) to its
    /// xxxCompleted event; each operation's xxxCompletedEventArgs derives from it.
    /// </summary>
    public class CompletedEventArgs<TResult> : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public TResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TResult)(this.results[0]));
            }
        }
    }
}
