/*
 * Sort orders numbered 1 and 2, so the default value 0 names neither.
 */
namespace Sorting
{
    internal enum SortOrder2
    {
        Ascending = 1,
        Descending = 2,
    }
}
