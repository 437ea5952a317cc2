using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Providers;
using Providers.Helpers;

namespace SearchLocal
{
  /// <summary>
  /// Walks the file system under the scope, for folders that the Windows index does not cover. A
  /// recursive search goes down through the scope's Subfolders, so My Computer walks its drives and
  /// Network its servers and shares.
  /// </summary>
  class SlowSearch : ThreadedSearch
  {
    ISearchFolder m_SearchScope = null;
    bool m_bRecursive = true;
    List<string> m_IncludeFilterList = null;
    List<string> m_IncludeIfNotTheseFilterList = null;
    bool m_bIncludeFolders = false;

    public SlowSearch(ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotTheseFilterList, bool bIncludeFolders)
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

      // Keywords as LegacySearch takes them: quoted text is an exact name, text with a '*' is a
      // pattern, and other text matches any name that contains it.
      bool bMatchExact = false;
      string strKeywords = Keywords;
      if (strKeywords.StartsWith("\"") && strKeywords.EndsWith("\""))
      {
        strKeywords = strKeywords.Trim('\"');
        bMatchExact = true;
      }
      if (strKeywords.Contains("*"))
      {
        bMatchExact = true;
      }
      if (!bMatchExact)
      {
        strKeywords = "*" + strKeywords + "*";
      }

      // A null scope walks My Computer. 100 is the whole progress share for this search.
      SearchFolder(m_SearchScope ?? new MyComputerFolder(), strKeywords, 100);
    }

    void SearchFolder(ISearchFolder folder, string strPattern, double dTaskAmount)
    {
      if (CancellationPending)
        return;

      // A folder that cannot be read is skipped; the virtual My Computer and Network folders have
      // no directory of their own, only Subfolders.
      try
      {
        if (Directory.Exists(folder.Path))
        {
          if (m_bIncludeFolders)
          {
            foreach (string strFolder in Directory.GetDirectories(folder.Path, strPattern))
            {
              Results.Add(new FileSystemResult(strFolder));
            }
          }

          bool bUseIncludeIfNotTheseIfNecessary = m_IncludeIfNotTheseFilterList.Count > 0;
          foreach (string strFile in Directory.GetFiles(folder.Path, strPattern))
          {
            // The same rule as LegacySearch: an upper-case extension with its dot.
            string extension = Path.GetExtension(strFile).ToUpper();
            if (m_IncludeFilterList.Contains(extension) || bUseIncludeIfNotTheseIfNecessary && !m_IncludeIfNotTheseFilterList.Contains(extension))
            {
              Results.Add(new FileSystemResult(strFile));
            }
          }
        }
      }
      catch (Exception)
      {
      }

      // A folder's share of the progress is split among its subfolders, and counted where there
      // are none.
      SearchList<ISearchFolder> subFolders = m_bRecursive ? folder.Subfolders : null;
      if (subFolders == null || subFolders.Count == 0)
      {
        Progress += dTaskAmount;
        return;
      }
      foreach (ISearchFolder subFolder in subFolders)
      {
        SearchFolder(subFolder, strPattern, dTaskAmount / subFolders.Count);
      }
    }
  }
}
