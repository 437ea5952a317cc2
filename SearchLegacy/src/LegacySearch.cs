/*
 * Searches a provider's database for files matching keywords on a background worker, and can also
 * add folders. It streams the matches into the inherited Results list in growing batches. OnSearch
 * strips quotes from the keywords and decides on exact matching. RecursiveDBSearch then optionally
 * calls FindFolders, reads database rows, and keeps each path that lies under the search path,
 * exists on disk and passes the extension filters. Progress is advanced by halving the remaining
 * share at each step and adding whatever remains at the end.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Providers.Helpers;
using Providers;

#endregion

namespace SearchLegacy
{
    public class LegacySearch : ThreadedSearch
    {
        private BaseLegacyProvider m_provider = null;
        private ISearchFolder m_SearchScope = null;
        private bool m_bRecursive = true;
        /// <summary>
        /// Uppercase extensions, including the leading dot as Path.GetExtension returns it, such as
        /// ".TXT", that always admit a file.
        /// </summary>
        private List<string> m_IncludeFilterList = null;
        /// <summary>
        /// When non-empty, any extension not in this list is also admitted.
        /// </summary>
        private List<string> m_IncludeIfNotTheseFilterList = null;
        private bool m_bIncludeFolders = false;
        /// <summary>
        /// Batch size before a flush into Results. It grows 5, 15, …, 95, then 105, then by 250
        /// each time: 355, 605.
        /// </summary>
        private int m_nNumToBuffer = 5;

        public LegacySearch(BaseLegacyProvider provider,
            ISearchFolder searchScope,
            bool bRecursive,
            List<string> includeFilterList,
            List<string> includeIfNotTheseFilterList,
            bool bIncludeFolders)
        {
            m_provider = provider;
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

            bool bMatchExact = false;
            string strKeywords = Keywords;
            // A quoted phrase loses its quotes and is matched exactly.
            if (strKeywords.StartsWith("\"") && strKeywords.EndsWith("\""))
            {
                strKeywords = strKeywords.Trim('\"');
                bMatchExact = true;
            }
            // A wildcard also counts as exact, so FindFolders passes the pattern as given instead
            // of wrapping it in asterisks.
            if (strKeywords.Contains("*"))
            {
                bMatchExact = true;
            }

            if (m_provider.IsAvailable)
            {
                // 100 is the whole progress share for this search, split up inside
                // RecursiveDBSearch.
                RecursiveDBSearch(strKeywords, m_SearchScope.Path, m_bRecursive, bMatchExact, 100);
            }
        }

        private void RecursiveDBSearch(string strKeywords, string searchPath, bool bRecursive, 
            bool bMatchExact, double dTaskAmount)
        {
            try
            {
                List<ISearchResult> rgResults = new List<ISearchResult>();
                if (m_bIncludeFolders && searchPath != null)
                {
                    FindFolders(strKeywords, searchPath, bRecursive, bMatchExact);

                    // Folders take half the share, so 100 becomes 50 added now and 50 left for the
                    // file pass.
                    dTaskAmount = dTaskAmount / 2f;
                    Progress += dTaskAmount;
                }

                System.Data.Common.DbDataReader reader = m_provider.Database.BeginSearch(m_provider.ContentRoot, m_provider.VolumeLabels, strKeywords, searchPath, bRecursive, bMatchExact);
                // With an empty exclusion list, only m_IncludeFilterList can admit a file.
                bool bUseIncludeIfNotTheseIfNecessary = m_IncludeIfNotTheseFilterList.Count > 0;
                string strFilePath = null;
                while (m_provider.Database.ReadNext(reader, m_provider.ContentRoot, ref strFilePath))
                {
                    if (CancellationPending)
                        return;

                    // We might have been given a full SearchScope, in which case we need to double check that the path belong in SearchScope
                    if (searchPath != null && ((strFilePath.StartsWith(searchPath, StringComparison.OrdinalIgnoreCase) == false) || !File.Exists(strFilePath)))
                        continue;

                    string extension = System.IO.Path.GetExtension(strFilePath).ToUpper();

                    // && binds tighter than ||. A file passes if its extension is in the include
                    // list, or if the exclusion list is non-empty and does not contain the
                    // extension.
                    if (m_IncludeFilterList.Contains(extension) || bUseIncludeIfNotTheseIfNecessary && !m_IncludeIfNotTheseFilterList.Contains(extension))
                    {
                        FileSystemResult item = new FileSystemResult(strFilePath);
                        // Duplicates are checked only against the current unflushed batch. A URI
                        // seen before the last flush is not detected here.
                        if (rgResults.Exists(existingItem => existingItem.URI == item.URI ))
                            continue;
                        rgResults.Add(item);

                        if (rgResults.Count >= m_nNumToBuffer)
                        {
                            Results.AddRange(rgResults);
                            rgResults.Clear();

                            // Steadily increase the number of files to buffer at a time,
                            // in steps of 250 once it has reached 100.
                            if (m_nNumToBuffer < 100)
                            {
                                m_nNumToBuffer += 10;
                            }
                            else
                            {
                                m_nNumToBuffer += 250;
                            }

                            // Each flush adds half of the remaining share. For example, 50 left
                            // adds 25, then 12.5, so progress nears but does not reach the total
                            // during the loop.
                            dTaskAmount = dTaskAmount / 2f;
                            Progress += dTaskAmount;
                        }
                    } // if (IncludeFilterList.Contains(extension))
                }

                // Flushes the final partial batch, which is smaller than m_nNumToBuffer.
                if (rgResults.Count > 0)
                    Results.AddRange(rgResults);

                // The final step adds all that remains of the share.
                Progress += dTaskAmount;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only IOException and UnauthorizedAccessException are caught here. Other exceptions reach
        /// the caller's catch and also skip the file search.
        /// </summary>
        void FindFolders(string strKeywords, string searchPath, bool bRecursive, bool bMatchExact)
        {
            // Get results from database
            if (searchPath == m_provider.ContentRoot && strKeywords == "*.*" && bRecursive == false)
            {
                // At the content root with "*.*" and no recursion, top-level folders come from the
                // database instead of the disk.
                List<string> folders = new List<string>();
                m_provider.Database.FindTopLevelFolders(m_provider.ContentRoot, m_provider.VolumeLabels, folders);
                foreach (string folder in folders)
                {
                    Results.Add(new FileSystemResult(folder));
                }
            }
            else
            {
                SearchOption option = bRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                try
                {
                    // for directories, we want to search for ignoring the filter... the filter only works for searching files
                    if (!bMatchExact)
                    {
                        // Non-exact keywords become a substring pattern, for example "doc" becomes
                        // "*doc*".
                        strKeywords = "*" + strKeywords + "*";
                    }
                    // With AllDirectories, an inaccessible subfolder makes the whole call throw.
                    // The catches below then add no folders at all from this call.
                    string[] folders = Directory.GetDirectories(searchPath, strKeywords, option);
                    foreach (string folder in folders)
                    {
                        Results.Add(new FileSystemResult(folder));
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
