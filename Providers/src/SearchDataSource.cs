using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading;
using System.Collections.Generic;
namespace Providers
{
    /// <summary>
    /// The following classes define the three major interfaces that the rest of the code is built around.  
    /// INoitifyPropertyChange and INotifyCollectionChange are the major support features for the MVVM design
    /// of the Media Finder and Blue Ray applications.  They provide custom bases for data structures and 
    /// lists that can be bound to XAML controls and automatically refreshed whenever something changes on
    /// the data source.  
    /// </summary>
    /// 
    public class SearchDataSource : System.ComponentModel.INotifyPropertyChanged
    {
        // Register callers who want to hear about property changes.
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String info)
        {
            // Copying the delegate first means a handler removed on another thread cannot leave a
            // null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs args =
                    new PropertyChangedEventArgs(info);
                handler(this, args);
            }
        }
    }
    //
    // The IconicObject is intended to be a base class for ISearchFolder and ISearchResult.
    //
    public class IconicObject : SearchDataSource
    {
    }
    ///
    /// The SearchList class implements an automatically updatable sortable list of results that will be bound to XAML lists.
    /// An important trick was figuring out how to sychnronize the notifications back to the UI thread so that the UI would
    /// update at all.  This implementation matches the BlueRay version.

    public class SearchList<T> :
    INotifyCollectionChanged, IEnumerable<T>
    {
        // Reference to the UI thread's SynchronizationContext object
        private SynchronizationContext _synchronizationContext;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Captures the constructing thread's context. A list built on the UI thread sends
        /// notifications there; built where Current is null, it notifies on the caller's thread.
        /// </summary>
        public SearchList()
            : this(SynchronizationContext.Current)
        {
        }

        // The real storage for the list.  In a more generic collection class, 
        // we might use templates to inherit from a generic list class, but
        // this is all we need.
        internal List<T> _list = new List<T>();

        public SearchList(SynchronizationContext synchronizationContext)
        {
            _synchronizationContext = synchronizationContext;
        }

        // Supporting translation to an array
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        // Basic list Add item, plus notification to the UI of what happened.
        public void Add(T item)
        {
            // The index is read before the add so the event reports the position of the new item.
            int newIndex = _list.Count;
            _list.Add(item);

            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item,
            newIndex));
        }

        // Helper to notify UI of what happened.
        internal void Notify(NotifyCollectionChangedEventArgs change)
        {
            if (CollectionChanged != null)
            {
                // if we have a UI synchronization context then 
                // invoke CollectionChanged in that context
                // and wait for the return
                if (_synchronizationContext != null)
                {
                    // Send blocks the worker until the UI has handled the change, so each
                    // notification is seen before _list changes again.
                    _synchronizationContext.Send(delegate
                    {
                        CollectionChanged(this, change);
                    }, null);
                }
                else
                {
                    // otherwise just send the notification and move on
                    CollectionChanged(this, change);
                }
            }
        }

        public void AddRange(SearchList<T> collection)
        {
            AddRange(collection._list);
        }

        /// <summary>
        /// A single Add notification covers the whole range, starting at the old count. For
        /// example, 3 items added to a list of 5 report index 5.
        /// </summary>
        public void AddRange(List<T> collection)
        {
            int newIndex = _list.Count;
            _list.AddRange(collection);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, collection,
            newIndex));

        }

        //
        // Sorting Support
        //

        public void  Sort(IComparer<T> comparer)
        {
            // Sorting raises no CollectionChanged, so bound views keep the old order until another
            // notification or a rebind.
            _list.Sort(comparer);
        }

        //
        // Support for conversion to simple object list in SearchProviders
        //

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

    }
}
