using System;
using System.Xml.Serialization;

namespace Providers
{
    /// <summary>
    /// Asynchronous search; ProgressChanged fires as Progress moves forward.
    /// </summary>
    public interface ISearch
    {
        string Keywords { get; set; }
        bool CanSearch { get; }
        bool Running { get; }           // tells us whether the search is busy or not
        SearchList<ISearchResult> Results { get; }        //accesses the Results list
        bool StartSearch();             // tells provider to begin the search
        bool StopSearch();              // tells provider to stop the running search
        /// <summary>
        /// Progress fraction reported during a run.
        /// </summary>
        double Progress { get; }
        event EventHandler<EventArgs> ProgressChanged;
    }

    public interface ISearchFolder
    {
        string Title { get; }
        string Path { get; }
        System.Windows.Media.ImageSource Icon { get; }
        bool HasChildren { get; }
        SearchList<ISearchFolder> Subfolders { get; }
    }

    /// <summary>
    /// Results go through XML serialization, so they are restored with
    /// IProvider.ConstructSearchResult.
    /// </summary>
    public interface ISearchResult : IXmlSerializable
    {
        string Title { get; }
        string URI { get; }
        string CompositeURI { get; }
        string ThumbnailURI { get; }
        string PurchaseURI { get; }
        object Thumbnail { get; }
        object Composite { get; }
        bool IsCompositeAvailable { get; } // a composite is optional, but if it exists, it will return true
        Guid ProviderGuid { get; }
    }
}
