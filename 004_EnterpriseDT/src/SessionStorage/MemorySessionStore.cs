/*
 * Keeps the live HttpSession objects in memory under their ids and guards every dictionary access
 * by locking the dictionary. A thread-pool timer runs once a second and drops sessions whose last
 * request is older than the site's TimeoutHTTP milliseconds, logging out any attached user session
 * first. Newly created sessions are not stored until SaveSession is called. A lookup through the
 * indexer re-keys the session, so it must be saved again afterward. FindSession reads without side
 * effects, and AbandonSession removes a session and clears it.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using System.Threading;
using HttpSessions;
using UserSessions;

namespace SessionStorage
{
    class MemorySessionStore
    {
        private static Logger log = Logger.GetLogger("MemorySessionStore");

        private readonly IDictionary<string, HttpSession> activeSessions =
            new Dictionary<string, HttpSession>();

        private Timer m_timerPurge;
        private EnterpriseDT.Net.FtpServer.Core.Site m_site;

        internal MemorySessionStore(Site site)
        {
            this.m_site = site;
            // TimeoutHTTP is in milliseconds. For example, 600000 logs "600 sec", and zero or a
            // negative value logs "never", matching ExpireOldSessions, which expires nothing then.
            string exptime = site.HTTPConfiguration.TimeoutHTTP > 0 ? string.Format("{0} sec", site.HTTPConfiguration.TimeoutHTTP / 1000) : "never";
            log.Debug("Expire time for sessions is {0}", exptime);
            // Setup a timer to remove expired session entries
            m_timerPurge = new Timer(new TimerCallback(timerPurge_Elapsed), null, 1000, 1000);
        }

        public void StopExpiryTimer()
        {
            // Disposing stops further callbacks, but a purge already in progress may still finish.
            m_timerPurge.Dispose();
        }

        private void timerPurge_Elapsed(Object obj)
        {
            ExpireOldSessions();
        }

        public HttpSession this[string sessionID]
        {
            get
            {
                lock (activeSessions)
                {
                    if (!activeSessions.ContainsKey(sessionID))
                        return null;

                    // Each lookup renews the session's id and removes the old key from the store;
                    // the caller has to save the session again under its new id so the
                    // renewed cookie can be found.
                    HttpSession found = activeSessions[sessionID];
                    found.SetLastAccessed(DateTime.Now);
                    // An empty id is returned without being renewed or removed from the store.
                    if (sessionID.Length > 0) {
                        // Thwart Session Hijacking
                        found.ChangeId(Guid.NewGuid().ToString());
                        // Until the caller calls SaveSession, the session is in no dictionary
                        // slot, so neither the expiry timer nor FindSession can see it.
                        activeSessions.Remove(sessionID);
                    }
                    return found;
                }
            }
        }

        public HttpSession CreateSession()
        {
            // The new session is not added to the store; the caller must pass it to SaveSession.
            return CreateSessionWithId(Guid.NewGuid().ToString());
        }

        public HttpSession CreateSessionWithId(string sessionId)
        {
            // A null or empty id is replaced by a fresh GUID, so a created session always has a
            // non-empty id.
            if (string.IsNullOrEmpty(sessionId))
                sessionId = Guid.NewGuid().ToString();

            return new HttpSession(sessionId);
        }

        public HttpSession FindSession(string sessionId)
        {
            lock (activeSessions)
            {
                // Unlike the indexer, this neither changes the id nor updates the last-accessed
                // time.
                if (activeSessions.ContainsKey(sessionId))
                    return this.activeSessions[sessionId];
                else
                    return null;
            }
        }

        public void SaveSession(HttpSession entry)
        {
            lock (activeSessions)
            {
                // Keyed by the session's current id, so a session re-keyed by the indexer is
                // stored under its new id.
                if (activeSessions.ContainsKey(entry.GetId()))
                {
                    this.activeSessions[entry.GetId()] = entry;
                }
                else
                {
                    this.activeSessions.Add(entry.GetId(), entry);
                }
            }
        }

        public void ExpireOldSessions()
        {
            // Read on every run, so a changed site timeout takes effect on the next tick.
            long maxInactiveMillis = m_site.HTTPConfiguration.TimeoutHTTP;
            
            lock (activeSessions)
            {
                List<string> expiredKeys = new List<string>();
                foreach (KeyValuePair<string, HttpSession> kv in activeSessions)
                {
                    try
                    {
                        TimeSpan diff = DateTime.Now.Subtract(kv.Value.GetLastRequestTime());
                        
                        // For example, with TimeoutHTTP 600000 and a last request 660000 ms ago,
                        // the session is expired. Zero or less disables expiry.
                        if (maxInactiveMillis > 0 && diff.TotalMilliseconds > maxInactiveMillis)
                        {
                            HttpSession session = kv.Value;
                            if (session!=null) {
                                // If this cast throws, the outer catch logs the error and the key
                                // is never collected, so the session stays and is retried on the
                                // next tick.
                                HttpUserSession httpSession = (HttpUserSession)session["__authtag"];
                                if (httpSession != null)
                                {
                                    try
                                    {
                                        httpSession.SetLoggedIn(false);
                                    }
                                    catch (Exception r)
                                    {
                                        // A logout failure is only logged, so the session is still
                                        // cleared and removed.
                                        log.Error(r);
                                    }
                                }
                            }
                            log.Debug("Expiring session {0}", kv.Value.GetId());
                            // Passing true tells the cleared handlers the session timed out rather
                            // than being abandoned.
                            kv.Value.ClearAll(true);

                            // Removing an entry while enumerating invalidates the enumerator, so
                            // expired keys are collected and removed after the loop.
                            expiredKeys.Add(kv.Key);
                        }
                    }
                    catch (Exception er)
                    {
                        // A failure on one entry is logged and the loop moves on to the remaining
                        // sessions.
                        log.Error(er);
                    }
                }
                foreach (string key in expiredKeys)
                {
                    this.activeSessions.Remove(key);
                }
            }
        }

        public void AbandonSession(string sid)
        {
            HttpSession entry;
            lock (activeSessions)
            {
                if (!activeSessions.ContainsKey(sid))
                    return;
                entry = activeSessions[sid];
                this.activeSessions.Remove(sid);
            }
            // Called after the lock is released, so the cleared handlers run without holding the
            // store lock.
            entry.Abandon();
        }
    }
}
