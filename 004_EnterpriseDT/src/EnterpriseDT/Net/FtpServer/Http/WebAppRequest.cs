using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Utility;
using System.Collections.Specialized;
using Requests;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// Http request object passed to web app modules, holding
    /// the properties of the request that web apps need.
    /// </summary>
    public class WebAppRequest
    {
        /// <summary>
        /// Used by the framework
        /// </summary>
        /// <param name="request"></param>
        internal WebAppRequest(ConnectionState2 request)
        {
            _args          = new OrderedDictionary<string, WebAppArgument>();
            _getArgs       = new OrderedDictionary<string, WebAppArgument>();
            _postArgs      = new OrderedDictionary<string, WebAppArgument>();
            _fileArgs      = new OrderedDictionary<string, WebAppFileArgument>();
            _headersArgs   = new OrderedDictionary<string, string>();

            // handle the requests GET / POST arguments (but do not mix them in the case of conflicting
            // names between GET and POST)
            AddHttpInputToArgList(request.QueryString, _getArgs);
            // Query and form arguments go into separate lists, so a name used in both keeps both
            // values. GetArguments and PostArguments each see their own value.
            AddHttpInputToArgList(request.GetForm(), _postArgs);

            // handle file uploads
            if (request.GetForm() != null)
            {
                // Each file field becomes one argument holding every file uploaded under that
                // name.
                foreach (string strKey in request.GetForm().Files.Keys)
                {
                    // The value is null, so the request indexer returns null for a file field. The
                    // files are read through its unnamed sub items.
                    WebAppArgument arg = new WebAppArgument(strKey, null);

                    foreach(HttpFile aFile in request.GetForm().Files[strKey])
                    {
                        // A WebAppFileArgument's Value is the uploaded file name.
                        arg.AddUnnamedSubItem(new WebAppFileArgument(strKey, aFile.Filename, aFile.ContentType));
                    }
                    // This replaces any plain form argument of the same name added above.
                    _postArgs[strKey] = arg;
                }
            }

            // Query arguments are copied first so that form arguments can overwrite them. For
            // example, ?id=1 with a posted id=2 gives this["id"] == "2".
            foreach (string key in _getArgs.Keys)
                _args[key] = _getArgs[key];

            foreach (string key in _postArgs.Keys)
                _args[key] = _postArgs[key];

            foreach (string key in request.GetHeaders().Keys)
                _headersArgs[key] = request.GetHeaders()[key];

            _cookieCollection = request.GetCookies();

            _Url = request.GetUrl();
        }

        /// <summary>
        /// Add HttpInput structure to a web arg name/value.
        /// </summary>
        /// <param name="itemIn"></param>
        /// <param name="argList"></param>
        private static void AddHttpInputToArgList(HttpInput itemIn, OrderedDictionary<string, WebAppArgument> argList)
        {
            if (itemIn == null)
                return;

            foreach (HttpInputItem item in itemIn)
            {
                // The item is fetched again by name, and its sub items are read from the fetched
                // item.
                HttpInputItem httpItem = itemIn[item.Name];

                WebAppArgument arg = new WebAppArgument(item.Name, item.Value);

                foreach (HttpInputItem subItem in httpItem)
                {
                    // A sub item with a name is stored under that name, and a later one with the
                    // same name replaces it. A sub item with an empty name adds every one of its
                    // values, in order.
                    if (subItem.Name != "")
                    {
                        arg.AddNamedSubItem(subItem.Name, subItem.Value);
                    }
                    else
                    {
                        foreach (string val in subItem.Values)
                            arg.AddUnnamedSubItem(new WebAppArgument(null, val));
                    }
                }
                // A later item with the same name replaces the earlier argument.
                argList[item.Name] = arg;
            }
        }

        /// <summary>
        /// Add the cookies to an argument list.
        /// </summary>
        /// <param name="cookies"></param>
        /// <param name="argList"></param>
        private static void AddCookiesToArgList(RequestCookies cookies, Dictionary<string, WebAppArgument> argList)
        {
            if (cookies == null) return;
            foreach (RequestCookie cookie in cookies)
            {
                argList[cookie.Name] = new WebAppArgument(cookie.Name, cookie.Value);
            }
        }

        /// <summary>
        /// Holds the browser generated uri for this resource
        /// </summary>
        private Uri _Url = null;

        /// <summary>
        /// Holds the GET/POST arguments
        /// </summary>
        private OrderedDictionary<string, WebAppArgument> _args = null;

        /// <summary>
        /// Holds GET arguments
        /// </summary>
        private OrderedDictionary<string, WebAppArgument> _getArgs = null;

        /// <summary>
        /// Holds POST arguments
        /// </summary>
        private OrderedDictionary<string, WebAppArgument> _postArgs = null;

        /// <summary>
        /// Holds POST file upload arguments
        /// </summary>
        private OrderedDictionary<string, WebAppFileArgument> _fileArgs = null;

        /// <summary>
        /// Holds the Http headers
        /// </summary>
        private OrderedDictionary<string, string> _headersArgs = null;

        /// <summary>
        /// Holds the network cookies sent from the browser
        /// </summary>
        private RequestCookies _cookieCollection = null;

        /// <summary>
        /// The fully qualified Uri for this request
        /// </summary>
        public Uri Uri
        {
            get { return _Url; }
            set { _Url = value; }
        }

        /// <summary>
        /// Get the value of a named argument
        /// </summary>
        public string this[string name]
        {
            get
            {
                // A missing name gives null. Otherwise the value comes from the merged list, so a
                // form value beats a query value.
                if (!_args.ContainsKey(name))
                    return null;
                return _args[name].Value;
            }
        }

        /// <summary>
        /// Get the query string arguments
        /// </summary>
        public OrderedDictionary<string, WebAppArgument> GetArguments
        {
            get { return _getArgs; }
        }

        /// <summary>
        /// Get the post data arguments
        /// </summary>
        public OrderedDictionary<string, WebAppArgument> PostArguments
        {
            get
            {
                return _postArgs;
            }
        }

        /// <summary>
        /// Gets all GET and POST arguments, POST arguments taking
        /// precedence over GET arguments of the same name.
        /// </summary>
        public OrderedDictionary<string, WebAppArgument> AllArguments
        {
            get { return _args; }
        }

        /// <summary>
        /// Gets the Http header collection
        /// </summary>
        public OrderedDictionary<string, string> Headers
        {
            get { return _headersArgs; }
        }

        /// <summary>
        /// Get the request cookies
        /// </summary>
        public RequestCookies Cookies
        {
            get { return _cookieCollection; }
        }

        /// <summary>
        /// State information for the processor
        /// </summary>
        public object State
        {
            get;
            set;
        }

        /// <summary>
        /// Return the request Uri as a string
        /// </summary>
        public override string ToString()
        {
            return Uri.ToString();
        }
    }

    /// <summary>
    /// Argument value for web requests
    /// </summary>
    public class WebAppArgument
    {
        /// <summary>
        /// The constructor overwrites these defaults, so Name and Value may be null.
        /// </summary>
        private string _Name = "";
        private string _Value = "";
        private Dictionary<string, WebAppArgument> _namedArguments = new Dictionary<string, WebAppArgument>();
        private List<WebAppArgument> _unnamedArguments = new List<WebAppArgument>();

        /// <summary>
        /// Creates a argument by name and value.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public WebAppArgument(string name, string value)
        {
            _Name = name;
            _Value = value;
        }

        /// <summary>
        /// The name of the argument
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Value of the argument
        /// </summary>
        public string Value
        {
            get { return _Value; }
        }

        /// <summary>
        /// All named sub arg names
        /// </summary>
        public ICollection<string> AllSubItemNames
        {
            get
            {
                return _namedArguments.Keys;
            }
        }

        /// <summary>
        /// Get a named sub value
        /// </summary>
        public WebAppArgument this[string name]
        {
            get
            {
                // A missing name throws KeyNotFoundException, unlike the request indexer, which
                // returns null. Check AllSubItemNames first.
                return _namedArguments[name];
            }
        }

        /// <summary>
        /// Get an unnamed sub value
        /// </summary>
        public WebAppArgument this[int i]
        {
            get
            {
                // An index outside 0 to UnnamedSubItemCount - 1 throws
                // ArgumentOutOfRangeException.
                return _unnamedArguments[i];
            }
        }

        /// <summary>
        /// Get the count of named arguments
        /// </summary>
        public int NamedSubItemCount
        {
            get { return _namedArguments.Count; }
        }

        /// <summary>
        /// Get the count of unnamed arguments
        /// </summary>
        public int UnnamedSubItemCount
        {
            get { return _unnamedArguments.Count; }
        }

        /// <summary>
        /// Return a list of named sub items
        /// </summary>
        /// <returns></returns>
        public List<WebAppArgument> GetNamedSubItems()
        {
            // Returns a new list each call. Order follows the dictionary and is not defined.
            return new List<WebAppArgument>(_namedArguments.Values);
        }

        /// <summary>
        /// Return a list of unnamed sub items
        /// </summary>
        /// <returns></returns>
        public List<WebAppArgument> GetUnnamedSubItems()
        {
            // Returns the stored list itself, so changes made through it show up in this argument.
            return _unnamedArguments;
        }

        /// <summary>
        /// Add a named argument
        /// </summary>
        internal void AddNamedSubItem(string name, string value)
        {
            // Adding an existing name replaces its earlier value.
            _namedArguments[name] = new WebAppArgument(name, value);
        }

        /// <summary>
        /// Add an unnamed argument
        /// </summary>
        internal void AddUnnamedSubItem(WebAppArgument arg)
        {
            _unnamedArguments.Add(arg);
        }

        /// <summary>
        /// Get string rep for this argument
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null value, as on a file field argument, prints as an empty string.
            if( _Value == null ) return "";
            return _Value.ToString();
        }
    }
    /// <summary>
    /// Bag for posted files
    /// </summary>
    public class WebAppFileArgument : WebAppArgument
    {
        private string _FileName = "";
        private string _ContentType = "";

        /// <summary>
        /// Creates a argument by name, file name and content type.
        /// </summary>
        /// <param name="argName"></param>
        /// <param name="fileName"></param>
        /// <param name="contentType"></param>
        public WebAppFileArgument(string argName, string fileName, string contentType )
            : base(argName, fileName)
        {
            // The base value is also the file name, so Value, ToString and FileName all give the
            // same string.
            _FileName = fileName;
            _ContentType = contentType;
        }

        /// <summary>
        /// The FileName of the uploaded file
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
        }

        /// <summary>
        /// The ContentType for the uploaded file
        /// </summary>
        public string ContentType
        {
            get { return _ContentType; }
        }
    }
}
