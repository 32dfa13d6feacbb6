using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// A cookie sent with a response (Set-Cookie). An expiry of DateTime.MinValue makes it a
    /// cookie of the browser session.
    /// </summary>
    public class ResponseCookie
    {
        private readonly string name;
        private readonly string value;
        private readonly DateTime expires;
        private readonly bool httpOnly;
        private readonly bool secure;

        public ResponseCookie(string name, string value, DateTime expires, bool httpOnly, bool secure)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            this.name = name;
            this.value = value ?? "";
            this.expires = expires;
            this.httpOnly = httpOnly;
            this.secure = secure;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public DateTime Expires
        {
            get { return expires; }
        }

        /// <summary>
        /// The value of the Set-Cookie header, e.g. "id=x; expires=Thu, 01 Jan 2026 00:00:00 GMT; path=/; HttpOnly".
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append(HttpUtility.UrlEncode(name)).Append('=').Append(HttpUtility.UrlEncode(value));
            if (expires != DateTime.MinValue)
                text.Append("; expires=").Append(expires.ToUniversalTime().ToString("r"));
            text.Append("; path=/");
            if (secure)
                text.Append("; secure");
            if (httpOnly)
                text.Append("; HttpOnly");
            return text.ToString();
        }
    }

    /// <summary>
    /// The cookies of a response; a cookie added again under its name replaces the earlier one.
    /// </summary>
    public class ResponseCookies : IEnumerable<ResponseCookie>
    {
        private readonly List<ResponseCookie> cookies = new List<ResponseCookie>();

        public int Count
        {
            get { return cookies.Count; }
        }

        public ResponseCookie this[string name]
        {
            get { return cookies.Find(cookie => cookie.Name == name); }
        }

        public void Add(ResponseCookie cookie)
        {
            cookies.RemoveAll(c => c.Name == cookie.Name);
            cookies.Add(cookie);
        }

        public IEnumerator<ResponseCookie> GetEnumerator()
        {
            return cookies.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return cookies.GetEnumerator();
        }
    }
}
