using System;
using System.Collections.Generic;
using System.Threading;
using Providers;

namespace Example
{
    /// <summary>
    /// Plays the host's part: loads the plug-ins from the Searches folder beside Providers.dll,
    /// lists the providers and, given keywords and optionally a folder, searches each available
    /// one. Usage: Example.exe [keywords [folder]]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            SearchProviders searchProviders = SearchProviders.Instance;
            IProvider localProvider = searchProviders.LocalSearchProvider;
            List<IProvider> providers = new List<IProvider>(searchProviders.Providers);
            providers.AddRange(searchProviders.Libraries);

            // Initialize is the legacy providers' registry lookup, which only the host calls; the
            // host knows them as IProvider alone.
            foreach (IProvider provider in providers)
            {
                Run(provider, () => provider.GetType().GetMethod("Initialize", Type.EmptyTypes)?.Invoke(provider, null));
            }

            Console.WriteLine("LocalSearchProvider: " + (localProvider == null ? "not loaded" : ""));
            if (localProvider != null)
                Print(localProvider);
            Console.WriteLine("Providers:");
            foreach (IProvider provider in searchProviders.Providers)
                Print(provider);
            Console.WriteLine("Libraries:");
            foreach (IProvider provider in searchProviders.Libraries)
                Print(provider);

            if (args.Length == 0)
                return;

            string keywords = args[0];
            string folder = args.Length > 1 ? args[1] : null;
            if (localProvider != null && folder != null)
                Run(localProvider, () => Search(localProvider, localProvider.GetFolder(folder), keywords));
            else
                Console.WriteLine("No local search: " + (localProvider == null ? "LocalSearchProvider not loaded" : "no folder given"));
            foreach (IProvider provider in providers)
            {
                Run(provider, () =>
                {
                    if (provider.IsAvailable)
                        Search(provider, provider.RootFolder, keywords);
                });
            }
        }

        static void Print(IProvider provider)
        {
            Run(provider, () => Console.WriteLine("  " + provider.Title + " (" + provider.GetType().Name + "): " + (provider.IsAvailable ? "available" : "not available")));
        }

        static void Search(IProvider provider, ISearchFolder scope, string keywords)
        {
            // An empty include list and an include-if-not-these list that no extension equals let
            // every file type through; folders are results too.
            ISearch search = provider.NewSearch(scope, true, new List<string>(), new List<string> { "*" }, true);
            search.Keywords = keywords;
            if (search.StartSearch())
            {
                while (search.Running)
                    Thread.Sleep(100);
            }
            foreach (ISearchResult result in search.Results)
                Console.WriteLine("  " + result.URI);
            Console.WriteLine(provider.GetType().Name + ": " + search.Results.Count + " results");
        }

        // A provider whose call fails, as those that need WPF do under Mono, has its error printed.
        static void Run(IProvider provider, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception error = e.GetBaseException();
                Console.WriteLine(provider.GetType().Name + " failed: " + error.GetType().Name + ": " + error.Message);
            }
        }
    }
}
