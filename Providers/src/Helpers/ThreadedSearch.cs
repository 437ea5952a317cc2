using System;
using System.ComponentModel;
using Providers;
using Providers.Helpers;

namespace Providers.Helpers
{
    /// <summary>
    /// Support for implementing thread-based searches.  There are rules about how to do this with the MVVM.
    /// </summary>

    public abstract class ThreadedSearch : SearchDataSource, ISearch
    {
        /// <summary>
        /// Derived classes implement OnSearch, which BackgroundWorker runs on a thread-pool thread.
        /// </summary>
        public ThreadedSearch()
        {
            this._worker = new BackgroundWorker();
            this._worker.WorkerSupportsCancellation = true;
            this._worker.DoWork += new DoWorkEventHandler(OnSearch);
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnSearchCompleted);
            this.Results = new SearchList<ISearchResult>();
        }

        // operation the derived object will define to create the search performed
        // in the background thread
        public abstract void OnSearch(object sender, System.ComponentModel.DoWorkEventArgs e);

        /// <summary>
        /// Runs whether the search finished, was cancelled or threw, and sets progress to 100 in
        /// each case.
        /// </summary>
        private void OnSearchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.NotifyPropertyChanged("Running");
            this.Progress = 100;
        }
        public bool Running
        {
            get
            {
                return this._worker.IsBusy;
            }
        }

        //
        // List of things that the search object has so far found.  The spec wants us to be able to start
        // seeing results even before a search completes, so we have to perform an asynchronous search
        // and populate a collection of results with which the Media Finder UI is data bound.
        // 
        public SearchList<ISearchResult> Results
        {
            get;
            protected set;
        }

        // start the search in the background
        public bool StartSearch()
        {
            // short-circut execution

            if (!this.CanSearch)
            {
                return false;
            }

            // start your thread here

            this._worker.RunWorkerAsync();
            // Running is raised after the start so readers already see IsBusy true.
            this.NotifyPropertyChanged("Running");
            return true;
        }

        // canceling a search that is already 
        public bool StopSearch()
        {
            // Cancellation is cooperative. The worker keeps running, and Running stays true, until
            // OnSearch checks CancellationPending and returns.
            this._worker.CancelAsync();
            // if you cancel a search, you're always successful
            return true;
        }

        //
        // Support for the search expression that the user creates
        //
        public string Keywords
        {
            get
            {
                return this._Keywords;
            }
            set
            {
                // Ordinal comparison, so "Cat" and "cat" count as a change.
                if (value != this._Keywords)  // case-sensitive property, remember
                {
                    this._Keywords = value;
                    // signal that the search conditions changed
                    this.NotifyPropertyChanged("CanSearch");
                }
            }
        }
        public bool CanSearch
        {
            get
            {
                // False for null or empty keywords, and while a search, even a cancelled one, is
                // still running. Whitespace-only keywords still allow a search.
                return !string.IsNullOrEmpty(this.Keywords) && !this.Running;
            }
        }

        //
        // Support code for the thread itself.
        // 
        // How the thread is implemented (may have changed)
        // The GUI thread cannot touch the data bound collections except in
        // the thread context, so we end up with collections in the GUI
        // thread, and similar collections that are updated in the
        // worker thread.
        //
        protected bool CancellationPending
        {
            get
            {
                return this._worker.CancellationPending;
            }
        }
        private string _Keywords;

        //
        // Progress in %
        // 
        public double Progress
        {
            get
            {
                return this._Progress;
            }
            set
            {
                // ProgressChanged is raised on whichever thread sets the value, including the
                // worker, and no PropertyChanged is raised for Progress.
                this._Progress = value;
                if (ProgressChanged != null)
                {
                    ProgressChanged(this, new EventArgs());
                }
            }
        }

        // Use the generic asynchronous .NET event
        public event EventHandler<EventArgs> ProgressChanged;

        private double _Progress = 0;
        private BackgroundWorker _worker;
    }


}
