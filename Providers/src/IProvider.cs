/*
 * Describes a search source: identity and capability flags, a root folder and path lookup for
 * choosing a scope, a factory for searches over that scope with include filters, and a way to
 * build results from URIs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Windows;

namespace Providers
{
    public interface IProvider
    {
        string Title { get; }
        Guid Guid { get; }
        bool IsAvailable { get; }
        bool IsRegisterable { get; }
        bool IsLibrary { get; }

        ISearch NewSearch(ISearchFolder searchScope, bool bRecursive,
            List<string> includeFilterList, List<string> includeIfNotFilterList,
            bool bIncludeFolders);

		ISearchFolder RootFolder { get; }
		ISearchFolder GetFolder(string path);

        ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI);
    }
}
