/*
 * Holds one HTTP client's server-side state: a GUID-style id, a string-keyed bag of values,
 * timestamps and secure and temporary flags. The bag's "__authtag" entry carries the signed-in
 * HttpUserSession; IsAuthenticated reads it and ExpireSessionCookie logs it out. The cookie
 * methods write the id into a response cookie and refresh the last-request time that the store's
 * expiry checks. ClearAll notifies the registered cleared handlers and then empties the bag, and
 * Abandon is ClearAll for a non-expired clear.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer;
using Http.Connections;
using HttpResponses;
using UserSessions;

namespace HttpSessions
{
    internal class HttpSession
    {
        private string m_id = null;
        private DateTime timeAccessed;
        /// <summary>
        /// Only the constructor sets this, so it stays the creation time for the session's life.
        /// </summary>
        private DateTime timeCreated;
        /// <summary>
        /// Set at creation and by each AddSessionCookie or AddPersistentCookie call;
        /// MemorySessionStore measures idle time from this value, not from the last-accessed time.
        /// </summary>
        private DateTime lastRequestTime;

        private readonly IDictionary<string, object> valueObjs = new Dictionary<string, object>();
        /// <summary>
        /// Set by the value setter and by ClearAll, and reset only through SetIsModified.
        /// </summary>
        private bool isModified = false;
        private bool secure = false;
        private bool temporary = false;

        /// <summary>
        /// Milliseconds, since AddPersistentCookie passes it to AddMilliseconds when the caller
        /// gives no positive max age.
        /// </summary>
        internal static long DefaultTimeout = 94608000000L; // 3 years

        private HttpSessionClearedHandler sessionCleared;

        public HttpSession(string id)
        {
            // Create a dummy event handler to avoid have to do a null check
            sessionCleared = new HttpSessionClearedHandler(dummyEvt_SessionCleared);
            
            this.m_id = id;
            // timeAccessed is not set here, so it keeps DateTime's default until the first
            // successful read, write, SetLastAccessed or ClearAll.
            this.timeCreated = this.lastRequestTime = DateTime.Now;
        }

        /// <summary>
        /// Used by MemorySessionStore's indexer to give a found session a fresh id; the store's
        /// dictionary key is not updated here.
        /// </summary>
        internal void ChangeId(string id)
        {
            this.m_id = id;
        }

        public string GetId()
        {
            return this.m_id;
        }

        public bool GetSecure()
        {
            return secure;
        }

        public void SetSecure(bool value)
        {
            secure = value;
        }

        public bool GetTemporary()
        {
            return temporary;
        }

        public void SetTemporary(bool value)
        {
            temporary = value;
        }

        public object this[string key]
        {
            get {
                // A missing key returns null without touching the access time, so callers cannot
                // tell a missing key from one stored with a null value.
                if (valueObjs.ContainsKey(key))
                {
                    this.timeAccessed = DateTime.Now;
                    return this.valueObjs[key];
                }
                return null;
            }
            set {
                // Writing adds or replaces the entry, and both cases mark the session modified and
                // refresh the access time.
                if (valueObjs.ContainsKey(key))
                    valueObjs[key] = value;
                else
                    valueObjs.Add(key, value);
                
                this.isModified = true;
                this.timeAccessed = DateTime.Now;
            }
        }

        public DateTime GetLastRequestTime()
        {
            return this.lastRequestTime;
        }

        public void SetLastRequestTime(DateTime value)
        {
            this.lastRequestTime = value;
        }

        public DateTime GetLastAccessed()
        {
            return this.timeAccessed;
        }

        public void SetLastAccessed(DateTime value)
        {
            this.timeAccessed = value;
        }

        public DateTime GetCreatedTime()
        {
            return timeCreated;
        }

        public int GetCount()
        {
            return this.valueObjs.Count;
        }

        /// <summary>
        /// Whether a signed-in user is kept in the session.
        /// </summary>
        public bool IsAuthenticated
        {
            // A key that is present but holds null counts as not authenticated.
            get { return valueObjs.ContainsKey("__authtag") && valueObjs["__authtag"] != null; }
        }

        public bool GetIsModified()
        {
            return this.isModified;
        }

        public void SetIsModified(bool value)
        {
            this.isModified = value;
        }

        /// <summary>
        /// Unlike the setter, this leaves isModified and the access time unchanged, and a missing
        /// key is ignored.
        /// </summary>
        public void Remove(string key)
        {
            valueObjs.Remove(key);
        }

        public void AddSessionCookie(HttpResponse response)
        {
            SetLastRequestTime(DateTime.Now);
            // Passes DateTime.MinValue as the expiry, while AddPersistentCookie passes an absolute
            // time. The cookie name depends on the secure flag, so secure and non-secure sessions
            // use different names.
            response.GetCookies().Add(new ResponseCookie(HttpConnection.BuildCookieName(GetSecure()), GetId(), DateTime.MinValue, true, GetSecure()));
        }

        public void AddPersistentCookie(long maxAge, HttpResponse response)
        {
            SetLastRequestTime(DateTime.Now);
            // A zero or negative maxAge falls back to DefaultTimeout. For example, maxAge 3600000
            // gives an expiry one hour from now.
            long maxAgeVal = maxAge > 0 ? maxAge : DefaultTimeout;
            response.GetCookies().Add(new ResponseCookie(HttpConnection.BuildCookieName(GetSecure()), GetId(), DateTime.Now.AddMilliseconds(maxAgeVal), true, GetSecure()));
        }

        public void ExpireSessionCookie(HttpResponse response)
        {
            // Reading through the indexer updates the access time. The cast throws if the entry
            // holds something other than an HttpUserSession.
            HttpUserSession userSession = (HttpUserSession)this["__authtag"];
            if (userSession != null)
            {
                userSession.SetLoggedIn(false);
                // The user session is logged out before it is closed and dropped, so the logout
                // event fires while the object is still intact.
                userSession.Close3();
                this.Remove("__authtag");
            }
            // Unset cookie
            response.GetCookies().Add(new ResponseCookie(HttpConnection.BuildCookieName(GetSecure()), Guid.NewGuid().ToString(), DateTime.Now.AddDays(-1), true, GetSecure()));
        }

        public void Abandon()
        {
            // Passes false because the session is being ended deliberately rather than timing out.
            ClearAll(false);
        }

        public void ClearAll(bool expired)
        {
            // Warn all the listeners that the session is cleared.
            this.sessionCleared(this, new HttpSessionClearedArgs(expired));
            
            valueObjs.Clear();
            timeAccessed = DateTime.Now;
            this.isModified = true;
        }

        public void Reserved() { }

        /// <summary>
        /// Adds a handler that is called when the session is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void AddSessionCleared(HttpSessionClearedHandler handler)
        {
            // The lock on the instance keeps concurrent adds and removes from losing each other's
            // delegate combination.
            sessionCleared += handler;
        }

        /// <summary>
        /// Removes a handler that is called when the session is cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveSessionCleared(HttpSessionClearedHandler handler)
        {
            sessionCleared -= handler;
        }

        public IEnumerable<string> GetKeys()
        {
            // This is the dictionary's live key view, so changing the values while enumerating it
            // throws.
            return this.valueObjs.Keys;
        }

        private static void dummyEvt_SessionCleared(object sender, HttpSessionClearedArgs e)
        {
        }
    }
}
