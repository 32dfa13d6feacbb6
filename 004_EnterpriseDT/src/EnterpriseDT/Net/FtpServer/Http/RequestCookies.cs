using System;
using System.Collections;
using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// Collection of request cookies.
    /// </summary>
    public sealed class RequestCookies: IEnumerable<RequestCookie>
    {
        /// <summary>
        /// Map from cookie name to cookie
        /// </summary>
        private readonly IDictionary<string, RequestCookie> cookies;

        /// <summary>
        /// Create from request cookie header
        /// </summary>
        /// <param name="cookies"></param>
        public RequestCookies(string cookies)
        {
            // map from name to cookie
            this.cookies = new Dictionary<string, RequestCookie>();

            // A null or empty header leaves the collection empty rather than throwing.
            if(string.IsNullOrEmpty(cookies))
            {
                return;
            }

            string[] cookieArray = System.Text.RegularExpressions.Regex.Split(cookies, ";\\s*");
            foreach(string aCookie in cookieArray)
            {
                // Each pair is split at its first '=', so "a=b=c" gives name "a" and value "b=c".
                int index = aCookie.IndexOf('=');
                // Pairs with no name or no value are skipped, so "x=1; =2; y=" yields only x. A
                // name or value of only spaces is skipped as well.
                if( index > 0 && index < aCookie.Length-1)
                {
                    string name = aCookie.Substring(0, index).Trim();
                    string value = aCookie.Substring(index+1).Trim();
                    if (name.Length > 0 && value.Length > 0)
                    {
                        this.AddCookie(new RequestCookie(name, value));
                    }
                }
            }
        }

        /// <summary>
        /// Add a cookie
        /// </summary>
        /// <param name="cookie"></param>
        internal void AddCookie(RequestCookie cookie)
        {
            if(cookie == null)
            {
                throw new ArgumentNullException("cookie");
            }
            if (cookie.Name == null || cookie.Name.Trim() == string.Empty)
            {
                throw new ArgumentException("Name must be specified.");
            }
            if (cookie.Value == null || cookie.Value.Trim() == string.Empty)
            {
                throw new ArgumentException("Content must be specified.");
            }

            // A repeated name replaces the earlier cookie, so the last occurrence in the header
            // wins. The default comparer is case-sensitive, so "Id" and "id" are kept as two
            // cookies.
            if (this.cookies.ContainsKey(cookie.Name))
            {
                cookies[cookie.Name] = cookie;
            }
            else
            {
                cookies.Add(cookie.Name, cookie);
            }
        }

        /// <summary>
        /// Number of cookies
        /// </summary>
        public int Count
        {
            get { return this.cookies.Count; }
        }

        /// <summary>
        /// Retrieve cookie value
        /// </summary>
        public RequestCookie this[string id]
        {
            get 
            { 
                // A missing name returns null instead of throwing, unlike the dictionary indexer.
                if (!cookies.ContainsKey(id))
                    return null;
                return cookies[id]; 
            }
        }

        /// <summary>
        /// Get the cookie enumerator
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return this.cookies.Values.GetEnumerator();
        }

        /// <summary>
        /// Clear the cookie collection
        /// </summary>
        public void Clear()
        {
            this.cookies.Clear();
        }

        /// <summary>
        /// Get the cookie enumerator
        /// </summary>
        /// <returns></returns>
        IEnumerator<RequestCookie> IEnumerable<RequestCookie>.GetEnumerator()
        {
            return this.cookies.Values.GetEnumerator();
        }

        /// <summary>
        /// Remove a cookie by its name
        /// </summary>
        /// <param name="cookieName"></param>
        public void Remove(string cookieName)
        {
            lock(this.cookies) 
            {
                if (!cookies.ContainsKey(cookieName))
                    return;
                cookies.Remove(cookieName);
            }
        }
    }
}
