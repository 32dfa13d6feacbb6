/*
 * Holds one cookie name/value pair and renders it as URL-encoded "name=value; " text, so several
 * cookies can be joined into one string. The name is fixed at construction, and the value can be
 * replaced later.
 */
using System;
using System.Web;

namespace EnterpriseDT.Net.FtpServer.Http {
    public class RequestCookie {
        
        private readonly string _id;
        private string _content;

        public RequestCookie(string id, string content) {
            
            // A null or empty name throws ArgumentNullException. Content may be empty but not
            // null.
            if (String.IsNullOrEmpty(id)) {
                throw new ArgumentNullException("id");
            }
            if (content == null) {
                throw new ArgumentNullException("content");
            }
            _id        = id;
            _content   = content;
        }

        public override string ToString() {
            // For example, name "a b" and value "x" give "a+b=x; ".
            return String.Format("{0}={1}; ", HttpUtility.UrlEncode(_id), HttpUtility.UrlEncode(_content));
        }

        public string Name {
            get {
                return _id;
            }
        }

        public string Value {
            get {
                return _content;
            }
            set {
                _content = value;
            }
        }
    }
}
