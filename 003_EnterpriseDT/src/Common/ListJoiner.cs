/*
 * Joins each item's ToString() text with the separator between neighbours, e.g. [1, 2, 3] with ",
 * " gives "1, 2, 3"; a null item throws at ToString().
 */
namespace Common {
    internal class ListJoiner {
        public ListJoiner() {
        }
        static ListJoiner() {
        }
        internal static string Join<T>(System.Collections.Generic.List<T> list, string separator) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (T item in list) {
                // The builder's length marks whether an item came before, so items with empty text
                // get no separator: ["", "a"] joined with "," gives "a".
                if (builder.Length > 0) {
                    builder.Append(separator);
                }
                builder.Append(item.ToString());
            }
            return builder.ToString();
        }
    }
}
