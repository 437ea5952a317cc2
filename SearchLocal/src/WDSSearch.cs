using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.IO;
using Microsoft.Search.Interop;
using Providers;
using Providers.Helpers;

namespace SearchLocal
{
  /// <summary>
  /// Asks the Windows index, through its query helper and OLE DB, for the items under the scope
  /// that match the keywords.
  /// </summary>
  class WDSSearch : ThreadedSearch
  {
    ISearchFolder m_SearchScope = null;
    bool m_bRecursive = true;
    List<string> m_IncludeFilterList = null;
    List<string> m_IncludeIfNotTheseFilterList = null;
    bool m_bIncludeFolders = false;

    public WDSSearch(ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotTheseFilterList, bool bIncludeFolders)
    {
      m_SearchScope = searchScope;
      m_bRecursive = bRecursive;
      m_IncludeFilterList = includeFilterList;
      m_IncludeIfNotTheseFilterList = includeIfNotTheseFilterList;
      m_bIncludeFolders = bIncludeFolders;
    }

    public override void OnSearch(object sender, DoWorkEventArgs e)
    {
      if (CancellationPending)
        return;

      // A query that fails ends the search with the results found so far.
      try
      {
        CSearchManager searchManager = new CSearchManager();
        CSearchQueryHelper queryHelper = searchManager.GetCatalog("SystemIndex").GetQueryHelper();
        queryHelper.QuerySelectColumns = "System.ItemPathDisplay";
        // A null scope or My Computer searches the whole index.
        if (m_SearchScope != null && !(m_SearchScope is MyComputerFolder))
        {
          // The index's SQL takes no parameters, so the path is written in with its quotes doubled.
          queryHelper.QueryWhereRestrictions = "AND " + (m_bRecursive ? "SCOPE" : "DIRECTORY") +
            "='file:" + m_SearchScope.Path.Replace("'", "''") + "'";
        }

        using (OleDbConnection connection = new OleDbConnection(queryHelper.ConnectionString))
        {
          connection.Open();
          OleDbCommand command = new OleDbCommand(queryHelper.GenerateSQLFromUserQuery(Keywords), connection);
          OleDbDataReader reader = command.ExecuteReader();
          bool bUseIncludeIfNotTheseIfNecessary = m_IncludeIfNotTheseFilterList.Count > 0;
          while (reader.Read())
          {
            if (CancellationPending)
              return;

            string strPath = reader.GetString(0);
            string extension = Path.GetExtension(strPath).ToUpper();
            if (Directory.Exists(strPath) ? m_bIncludeFolders :
              m_IncludeFilterList.Contains(extension) || bUseIncludeIfNotTheseIfNecessary && !m_IncludeIfNotTheseFilterList.Contains(extension))
            {
              Results.Add(new FileSystemResult(strPath));
            }

            // Each row adds half of what is left, so progress nears 100 until the search ends there.
            Progress += (100 - Progress) / 2;
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
