// Stand-in for DevExpress (not served), built on Windows Forms: the list type behind the
// Columns, Rows, Items, Buttons and Groups collections that the manager's designer code fills.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Utils
{
  /// <summary>A list with AddRange that tells its owner of each item added.</summary>
  public class ItemCollection<T> : Collection<T>
  {
    internal Action<T> Added;

    public void AddRange(T[] items)
    {
      foreach (T item in items)
        Add(item);
    }

    protected override void InsertItem(int index, T item)
    {
      base.InsertItem(index, item);
      if (Added != null)
        Added(item);
    }
  }
}
