using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// A dictionary that keeps its keys in the order they were first added, so that request
    /// arguments are handed on in the order the client sent them.
    /// </summary>
    public class OrderedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();
        private readonly List<TKey> keys = new List<TKey>();

        public int Count
        {
            get { return keys.Count; }
        }

        /// <summary>
        /// Setting a key that is present replaces its value and keeps its place.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return values[key]; }
            set
            {
                if (!values.ContainsKey(key))
                    keys.Add(key);
                values[key] = value;
            }
        }

        public IList<TKey> Keys
        {
            get { return keys.AsReadOnly(); }
        }

        public ICollection<TValue> Values
        {
            get { return keys.ConvertAll(key => values[key]); }
        }

        /// <summary>
        /// The entries in the order their keys were first added.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (TKey key in keys)
                yield return new KeyValuePair<TKey, TValue>(key, values[key]);
        }

        public bool ContainsKey(TKey key)
        {
            return values.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return values.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            keys.Remove(key);
            return values.Remove(key);
        }
    }
}
