/*
 * Extension methods that append to or replace an ObservableCollection's contents from a sequence,
 * adding items one at a time so each raises its own change notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

namespace CustomerApp.Utilitys.Extensions
{
    public static class ObservableCollectionExtension
    {
        public static void AddRange<T>(this ObservableCollection<T> oc, IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");

            foreach (T item in collection)
                oc.Add(item);
        }

        public static void AddRangeClear<T>(this ObservableCollection<T> oc, IEnumerable<T> collection)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            // The null check runs before this, so a null argument leaves the existing items
            // untouched.
            oc.Clear();
            foreach (T item in collection)
                oc.Add(item);
        }
    }
}
