using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Providers.Helpers;
namespace Providers
{
    /// <summary>
    /// Represents a collection of the available Search Providers.  
    /// This class is a singleton object, meaning it exists only once in the 
    /// application, and is loaded dynamically by looking for assemblies
    /// in the Searches directory where the executing assembly resides.
    /// 
    /// The most important reason for this class is to support the ability to find the
    /// LocalSearchProvider.
    /// </summary>
    public sealed class SearchProviders : SearchDataSource
    {
        //Explicit static constructor to tell C# compiler
        //not to mark type as beforefieldinit

        public static Guid kFileSystemProviderGuid = new Guid("6253a437-710e-4bda-9e51-052b9f3f41c1");

        static SearchProviders()
        {
        }
        /// <summary>
        /// Built on first access to the type, so all plug-in loading runs on that thread. Its
        /// SearchLists capture that thread's SynchronizationContext.
        /// </summary>
        private static readonly SearchProviders _Instance = new SearchProviders();

        public SearchList<IProvider> Providers
        {
            get; private set;
        }

        public SearchList<IProvider> Libraries
        {
            get; private set;
        }


        public IProvider LocalSearchProvider
        {
            get; private set;
        }

        public IProvider ContentDVDProvider
        {
            get; private set;
        }

        public Dictionary<string, Assembly> Assemblies
        {
            get; private set;
        }

        SearchProviders()
        {
            this.Providers = new SearchList<IProvider>();
            this.Libraries = new SearchList<IProvider>();
            List<IProvider> NonLibraryList = new List<IProvider>();
            this.Assemblies = new Dictionary<string, Assembly>();
            // The host assembly is registered first, so a plug-in assembly with the same simple
            // name replaces it.
            Assemblies[GetType().Assembly.GetName().Name] = GetType().Assembly;

            try
            {
                // Load all the referenced search provider assemblies from the directories
                // The Searches Directory comes from the Blue Ray Version and contains all of the finished plug-in
                // assemblies for searching.  The attribute mechanism allows us to find them all.
                //
                string strSearchesPath = Path.GetDirectoryName(this.GetType().Assembly.Location) + "\\Searches";
                if (Directory.Exists(strSearchesPath))
                {
                    // Each DLL is tried on its own. A failure in one skips the rest of that file
                    // but not the other files.
                    foreach (string strFile in Directory.GetFiles(strSearchesPath, "*.dll"))
                    {
                        try
                        {
                            Assembly assm = Assembly.LoadFrom(strFile);
                            foreach (Type type in assm.GetExportedTypes())
                            {
                                if (type.GetCustomAttributes(typeof(SearchProviderAttribute), true).Length > 0)
                                {
                                    // Needs a public parameterless constructor. A marked type that
                                    // is not an IProvider throws here and drops the remaining
                                    // types of that assembly.
                                    IProvider provider = (IProvider)assm.CreateInstance(type.FullName);


                                    // The local-search and content-DVD providers are kept apart
                                    // and never enter Providers or Libraries.
                                    if (provider.Guid == kLocalSearchGuid)
                                    {
                                        LocalSearchProvider = provider;
                                    }
                                    else if (provider.Guid == kContentDVD)
                                    {
                                        ContentDVDProvider = provider;
                                    }
                                    else if (provider.IsLibrary)
                                    {
                                        // Registerable libraries go to Providers and other
                                        // libraries to Libraries. Non-library providers go to
                                        // Providers.
                                        if (provider.IsRegisterable)
                                        {
                                            NonLibraryList.Add(provider);
                                        }
                                        else
                                        {
                                            Libraries.Add(provider);
                                        }
                                    }
                                    else
                                    {
                                        NonLibraryList.Add(provider);
                                    }
                                    // An assembly is recorded only after a provider type has been
                                    // found in it.
                                    Assemblies[assm.GetName().Name] = assm;
                                    if (provider is INotifyPropertyChanged)
                                    {
                                        INotifyPropertyChanged iprovider = (INotifyPropertyChanged)provider;
                                        iprovider.PropertyChanged += new PropertyChangedEventHandler(ProviderPropertyChanged);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }  // End of foreach loop on directory
                }
            }
            catch (Exception)
            {
            }

            // Providers receives its items as one batched Add after all files are scanned.
            this.Providers.AddRange(NonLibraryList);
            NotifyPropertyChanged("Providers");
        }

        //
        // Provide access to the notification interface for when the contents of the list of providiers changes
        //

        private void ProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IProvider instances are subscribed, so the cast holds for every sender.
            IProvider p = (IProvider)sender;
            if (e.PropertyName == "IsAvailable")
            {
                // An IsAvailable change from any provider is reported under the one name
                // "ContentProvider".
                NotifyPropertyChanged("ContentProvider");
            }
            else if (p.Guid == kLocalSearchGuid)
            {
                NotifyPropertyChanged("LocalSearchProvider");
            }
        }

        /// <summary>
        /// Instance field initializers run before the constructor body, so these are set while
        /// plug-ins load.
        /// </summary>
        private Guid kLocalSearchGuid = new Guid("e1a3fc58-c7f3-46f4-a8b2-2ea781f48aac");
        private Guid kContentDVD = new Guid("565d41e0-6d70-4630-a90b-a70ba5b022cd");

        /// <summary>
        /// File-system results are rebuilt from URI alone. Other guids are matched only against
        /// Providers, so Libraries and the two special providers never match, and an unknown guid
        /// returns null.
        /// </summary>
        public ISearchResult ConstructSearchResult(Guid providerGuid, string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI)
        {
            // Special case support for construct a file system result here.

            if (providerGuid == kFileSystemProviderGuid)
            {
                return new FileSystemResult(URI);
            }

            foreach (IProvider p in Providers)
            {
                if (p.Guid == providerGuid)
                {
                    return p.ConstructSearchResult(Title, URI, CompositeURI, ThumbnailURI, PurchaseURI);
                }
            }
            return null;
        }

        public static SearchProviders Instance
        {
            get
            {
                return _Instance;
            }
        }
    }

    //
    // This comparer sorts a list of search folders by their title.
    //
    public class SortFoldersByTitle : IComparer<ISearchFolder>
    {
        /// <summary>
        /// Culture-sensitive ordering. A null Title on folder1 throws.
        /// </summary>
        public int Compare(ISearchFolder folder1, ISearchFolder folder2)
        {
            return folder1.Title.CompareTo(folder2.Title);
        }
    }

    //
    // This is a custom attribute that the infrastructure uses to find the assemblies that contain
    // the search plug-ins.
    //
    public class SearchProviderAttribute : System.Attribute
    {
    }
}
