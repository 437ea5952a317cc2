// Stand-in for Windows Search's COM interop (Microsoft.Search.Interop), which no package registry
// serves, for a search service that this machine lacks. It holds only the members that SearchLocal
// calls, and answers as a machine whose index covers no folder.
namespace Microsoft.Search.Interop
{
    /// <summary>
    /// Stands in for the search service's manager.
    /// </summary>
    public class CSearchManager
    {
        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager();
        }
    }

    /// <summary>
    /// Stands in for a catalog of the index, such as "SystemIndex".
    /// </summary>
    public class CSearchCatalogManager
    {
        public CSearchCrawlScopeManager GetCrawlScopeManager()
        {
            return new CSearchCrawlScopeManager();
        }

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper();
        }
    }

    /// <summary>
    /// Stands in for the index's crawl scope: it covers no folder.
    /// </summary>
    public class CSearchCrawlScopeManager
    {
        public int IncludedInCrawlScope(string pszURL)
        {
            return 0;
        }
    }

    /// <summary>
    /// Stands in for the query helper, which turns the user's keywords into the index's SQL.
    /// </summary>
    public class CSearchQueryHelper
    {
        public string ConnectionString
        {
            get { return "Provider=Search.CollatorDSO;Extended Properties='Application=Windows'"; }
        }

        public string QuerySelectColumns { get; set; }

        public string QueryWhereRestrictions { get; set; }

        /// <summary>
        /// For "cat", columns "System.ItemPathDisplay" and restrictions "AND SCOPE='file:C:\'":
        /// SELECT System.ItemPathDisplay FROM SystemIndex WHERE FREETEXT('cat') AND SCOPE='file:C:\'
        /// </summary>
        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            return "SELECT " + QuerySelectColumns + " FROM SystemIndex WHERE FREETEXT('" +
                pszQuery.Replace("'", "''") + "') " + QueryWhereRestrictions;
        }
    }
}
