using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EnterpriseDT.Util
{
    /// <summary>
    /// Splits a text into its items at a separator (a comma, unless another is given) and joins
    /// items into such a text. Items are neither trimmed nor dropped when empty.
    /// </summary>
    public static class CommaSeparatedList
    {
        /// <summary>
        /// The order ToString puts the items in.
        /// </summary>
        public enum SortOrder
        {
            None,
            Ascending,
            Descending
        }

        public static string[] FromString(string text)
        {
            return FromString(text, ",");
        }

        public static string[] FromString(string text, string separator)
        {
            if (text == null || text.Length == 0)
            {
                return new string[0];
            }
            return text.Split(new string[] { separator }, StringSplitOptions.None);
        }

        public static string ToString(IEnumerable items)
        {
            return ToString(items, ",");
        }

        public static string ToString(IEnumerable items, string separator)
        {
            StringBuilder text = new StringBuilder();
            foreach (object item in items)
            {
                if (text.Length > 0)
                {
                    text.Append(separator);
                }
                text.Append(item);
            }
            return text.ToString();
        }

        /// <summary>
        /// Joins the items, sorted as asked, each written by the converter.
        /// </summary>
        public static string ToString<T>(IEnumerable<T> items, string separator, SortOrder order, Converter<T, string> converter)
        {
            List<T> list = new List<T>(items);
            if (order != SortOrder.None)
            {
                list.Sort();
                if (order == SortOrder.Descending)
                {
                    list.Reverse();
                }
            }
            return ToString(list.ConvertAll(converter), separator);
        }
    }
}
