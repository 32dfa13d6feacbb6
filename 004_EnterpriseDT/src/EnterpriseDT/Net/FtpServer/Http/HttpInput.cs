using System;
using System.Collections;
using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// The arguments of a query string or a form, by name, in the order they came. A name
    /// with brackets is kept as a sub item of the name before them: "user[name]=x" adds the sub
    /// item "name" to "user", and "targets[]=a&amp;targets[]=b" adds both values to the unnamed
    /// sub item of "targets".
    /// </summary>
    public class HttpInput : IEnumerable<HttpInputItem>
    {
        private readonly string name;
        private readonly List<HttpInputItem> items = new List<HttpInputItem>();

        public HttpInput(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// A copy of another input's items.
        /// </summary>
        public HttpInput(HttpInput input) : this(input.Name)
        {
            items.AddRange(input.items);
        }

        public string Name
        {
            get { return name; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The item of that name, or null.
        /// </summary>
        public HttpInputItem this[string itemName]
        {
            get { return items.Find(item => item.Name == itemName); }
        }

        public bool Contains(string itemName)
        {
            return this[itemName] != null;
        }

        public void Add(string itemName, string value)
        {
            if (itemName == null)
                throw new ArgumentNullException("itemName");
            string subName = null;
            int open = itemName.IndexOf('[');
            if (open > 0 && itemName.EndsWith("]"))
            {
                subName = itemName.Substring(open + 1, itemName.Length - open - 2);
                itemName = itemName.Substring(0, open);
            }
            HttpInputItem item = this[itemName];
            if (item == null)
            {
                item = new HttpInputItem(itemName);
                items.Add(item);
            }
            if (subName == null)
                item.Values.Add(value);
            else
                item.Add(subName, value);
        }

        public IEnumerator<HttpInputItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// One named argument: its values and its sub items.
    /// </summary>
    public class HttpInputItem : IEnumerable<HttpInputItem>
    {
        private readonly string name;
        private readonly List<string> values = new List<string>();
        private readonly List<HttpInputItem> subItems = new List<HttpInputItem>();

        public HttpInputItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// The first value, or null when the item has only sub items.
        /// </summary>
        public string Value
        {
            get { return values.Count > 0 ? values[0] : null; }
        }

        public List<string> Values
        {
            get { return values; }
        }

        public HttpInputItem this[string subName]
        {
            get { return subItems.Find(item => item.Name == subName); }
        }

        internal void Add(string subName, string value)
        {
            HttpInputItem item = this[subName];
            if (item == null)
            {
                item = new HttpInputItem(subName);
                subItems.Add(item);
            }
            item.Values.Add(value);
        }

        public IEnumerator<HttpInputItem> GetEnumerator()
        {
            return subItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return subItems.GetEnumerator();
        }
    }
}
