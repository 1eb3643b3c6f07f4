using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolriTor.GUIProject.Manager
{
    public static class ExtendObservableCollection
    {
        /// <summary>
        /// The index of the first item equal to item, or -1.
        /// </summary>
        public static int FindIndex<T>(this ObservableCollection<T> collection, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < collection.Count; i++)
            {
                if (comparer.Equals(collection[i], item))
                    return i;
            }
            return -1;
        }
    }
}
