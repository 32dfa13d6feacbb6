namespace EnterpriseDT.Net.FtpServer.Http
{
    using System.Collections;

    /// <summary>
    /// Content types collection
    /// </summary>
    public class ContentTypes : IEnumerable
    {
        private readonly string[] _types;

        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="types">the semicolon separated list of content types that will be broken up into this collection</param>
        public ContentTypes(string types)
        {
            if (types == null)
            {
                // A null list defaults to HTML alone, so First returns text/html.
                _types = new[] { ContentType.Html };
                return;
            }

            // Entries are kept as split, with no trimming. "text/html; text/xml" keeps " text/xml"
            // with a leading space, and an empty string gives one empty entry.
            _types = types.Split(';');
        }

        /// <summary>
        /// Get the first item in the collection
        /// </summary>
        public string First
        {
            get
            {
                if (_types.Length > 0)
                {
                    return this._types[0];
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Get the first type in the collection which contains the given type, or the empty string if no type is found
        /// </summary>
        public string this[string type]
        {
            get
            {
                foreach (var t in _types)
                {
                    // This is a substring match: "xml" returns the first entry holding it, such as
                    // "text/xml". A null type throws ArgumentNullException.
                    if (t.Contains(type))
                    {
                        return t;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Get an enumerator to this instance
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this._types.GetEnumerator();
        }

        /// <summary>
        /// Contains a particular content type string?
        /// </summary>
        /// <param name="type">the content type value to search for</param>
        public bool Contains(string type)
        {
            foreach (var t in _types)
            {
                // This uses the same substring match as the indexer, so it is true for any entry
                // containing the given text.
                if (t.Contains(type))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
