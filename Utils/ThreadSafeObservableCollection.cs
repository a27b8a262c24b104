using System.Collections.ObjectModel;

namespace Utils
{
    /// <summary>
    /// An ObservableCollection whose changes, when made off the UI thread, are carried out on it,
    /// so that bound views are only told of changes on their own thread.
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            UIAction.Run(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            UIAction.Run(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            UIAction.Run(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            UIAction.Run(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            UIAction.Run(() => base.ClearItems());
        }
    }
}
