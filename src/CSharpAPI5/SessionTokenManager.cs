/*
 * Pools session tokens for the whole process in a synchronized first-in, first-out queue, and
 * stamps each token with the time it was handed back. Callers take the oldest token (null if there
 * is none), use it for one call and hand back the token from the reply. GetStaleSessionTokens
 * removes and lists every token that has sat in the pool longer than a given age.
 */
using System;
using System.Collections;
using CSharpAPI5;
using BetBot;
using Microsoft.Win32;
namespace CSharpAPI5 {

	public class SessionTokenManager {

		private static Queue m_sessionTokens;

		static SessionTokenManager() {
			m_sessionTokens = Queue.Synchronized(new Queue());
		}
		public static string GetSessionToken() {
            string token = null;
			lock(m_sessionTokens.SyncRoot) {
				if(m_sessionTokens.Count > 0) {
					token = ((TimestampedSession) m_sessionTokens.Dequeue()).SessionToken;
				}
			}
            // The request is counted even when no token was found.
            CSharpAPI5.Utils.LoginTask.CountRequest();
            return token;
		}

		public static void ReturnSessionToken(string token) {
			lock(m_sessionTokens.SyncRoot) {
				m_sessionTokens.Enqueue(new TimestampedSession(token, DateTime.Now));
			}
		}

		public static IList GetStaleSessionTokens(TimeSpan staleAge) {
			IList staleSessionTokens = new ArrayList();
			lock(m_sessionTokens.SyncRoot) {
				Queue cloneQueue = (Queue) m_sessionTokens.Clone();
				m_sessionTokens.Clear();

				foreach(TimestampedSession tsSess in cloneQueue) {
					if(tsSess != null) {
						// With staleAge at 10 minutes, a token idle for 12 minutes is listed, one
						// idle for 3 minutes goes back into the queue in its old order, and null
						// entries are dropped.
						if(DateTime.Now.Subtract(tsSess.Timestamp) > staleAge) {
							staleSessionTokens.Add(tsSess.SessionToken);
						} else {
							m_sessionTokens.Enqueue(tsSess);
						}
					}
				}
			}
			return staleSessionTokens;
		}

		private class TimestampedSession {

			public string SessionToken;

			public DateTime Timestamp;

			public TimestampedSession(string session, DateTime timestamp) {
				SessionToken = session;
				Timestamp = timestamp;
			}
		}
	}
}
