/*
 * Tests the legacy content index, provider discovery, SearchList change events and the rules for
 * starting a search. xUnit makes a new LegacyIndexTests instance for each test. Its constructor
 * writes empty files under a fresh temporary root and rewrites the rows of the shared
 * LegacyContent.DB3, and Dispose deletes that root. Each index test then reads through
 * ContentDatabase and compares sorted relative paths. ProviderTests checks how SearchProviders
 * places providers into Libraries and Providers, and uses BlockingSearch to hold a search in its
 * running state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using Providers;
using Providers.Helpers;
using SearchLegacy;
using Xunit;

namespace SearchTests
{
    /// <summary>
    /// ContentDatabase over the LegacyContent.DB3 beside SearchLegacy.dll, filled with these rows,
    /// and the folders and files they name under a content root of the test's own.
    /// </summary>
    public class LegacyIndexTests : IDisposable
    {
        /// <summary>
        /// The volume label that the CDs rows inserted below give id 1.
        /// </summary>
        static readonly List<string> Clipart11 = new List<string> { "CG11_CLPART" };
        /// <summary>
        /// A GUID-named folder for each instance, so no two tests share or reuse a content root.
        /// </summary>
        readonly string m_ContentRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public LegacyIndexTests()
        {
            // Empty files are enough, since only the names and folders on disk matter here; no
            // Missing folder is made.
            foreach (string file in new[] { "Animals/lion.png", "Animals/Cats/tabby.jpg", "Plants/fern.jpg", "Plants/moss.jpg" })
            {
                string path = Path.Combine(m_ContentRoot, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "");
            }

            // This is the database file beside SearchLegacy.dll, so the tests change it in place.
            string dbPath = Path.Combine(Path.GetDirectoryName(typeof(ContentDatabase).Assembly.Location), "LegacyContent.DB3");
            using (DbConnection db = DbProviderFactories.GetFactory("System.Data.SQLite").CreateConnection())
            {
                db.ConnectionString = "Data Source=" + dbPath;
                db.Open();
                DbCommand delete = db.CreateCommand();
                // Clearing the tables before inserting makes each test start from the same rows,
                // whatever earlier runs left; the Folders row with id 1 is kept.
                delete.CommandText = "DELETE FROM Folders WHERE id > 1; DELETE FROM Files; DELETE FROM CDs; DELETE FROM RootFoldersToCDs; " +
                    "DELETE FROM FilesToCDs; DELETE FROM Keywords; DELETE FROM KeywordsToFiles";
                delete.ExecuteNonQuery();
                Insert(db, "CDs", 2, 1, "CG11_CLPART", 2, "CG12_PHOTOS");
                // Missing is in the index but not on disk.
                Insert(db, "Folders", 3, 2, "Animals", 1, 3, "Cats", 2, 4, "Plants", 1, 5, "Missing", 1);
                Insert(db, "RootFoldersToCDs", 2, 2, 1, 4, 1, 5, 1, 4, 2);
                // With the keywords below, "cat" reaches tabby.jpg (cat) and lion.png (big cat)
                // but not fern.jpg (bobcat), as the first test expects.
                Insert(db, "Files", 3, 1, "tabby.jpg", 3, 2, "lion.png", 2, 3, "fern.jpg", 4, 4, "moss.jpg", 4);
                Insert(db, "FilesToCDs", 2, 1, 1, 2, 1, 3, 1, 4, 2);
                Insert(db, "Keywords", 2, 1, "cat", 2, "big cat", 3, "bobcat", 4, "green plant");
                Insert(db, "KeywordsToFiles", 2, 1, 1, 2, 2, 3, 3, 4, 3, 4, 4);
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_ContentRoot, true);
        }

        // Inserts the values as parameters @p0, @p1 and so on, in rows of the given number of columns.
        static void Insert(DbConnection db, string table, int columns, params object[] values)
        {
            // Each value becomes its own parameter, so names need no quoting. Rows are then built
            // from consecutive parameters: 3 columns and 12 values give (@p0, @p1, @p2) through
            // (@p9, @p10, @p11).
            DbCommand command = db.CreateCommand();
            for (int i = 0; i < values.Length; ++i)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = values[i];
                command.Parameters.Add(parameter);
            }
            IEnumerable<string> rows = Enumerable.Range(0, values.Length / columns).Select(row =>
                "(" + string.Join(", ", Enumerable.Range(row * columns, columns).Select(i => "@p" + i)) + ")");
            command.CommandText = "INSERT INTO " + table + " VALUES " + string.Join(", ", rows);
            command.ExecuteNonQuery();
        }

        // The paths found, relative to the content root, in order; quotes and exact matching as
        // LegacySearch takes them.
        List<string> Search(List<string> volumeLabels, string keywords, string path, bool bRecursive)
        {
            ContentDatabase database = new ContentDatabase();
            Assert.True(database.IsAvailable);
            // Quoted or patterned keywords match exactly. Trim then strips the quotes, so
            // "\"cat\"" is passed as cat with bMatchExact true.
            bool bMatchExact = keywords.StartsWith("\"") || keywords.Contains("*");
            DbDataReader reader = database.BeginSearch(m_ContentRoot, volumeLabels, keywords.Trim('\"'), path, bRecursive, bMatchExact);
            List<string> paths = new List<string>();
            string strPath = null;
            while (database.ReadNext(reader, m_ContentRoot, ref strPath))
                paths.Add(strPath.Substring(m_ContentRoot.Length + 1));
            // An ordinal sort fixes the order the asserts compare, whatever order the rows come
            // in; "Animals/Cats/tabby.jpg" precedes "Animals/lion.png" because 'C' sorts before
            // 'l'.
            paths.Sort(StringComparer.Ordinal);
            return paths;
        }

        [Fact]
        public void KeywordsMatchAtTheStartOfAKeywordOrOfAWordInItButNotMidWordAndQuotedOnesExactly()
        {
            // The cat in bobcat is mid-word, so fern.jpg is absent; the quoted form keeps only the
            // keyword equal to cat.
            Assert.Equal(new[] { "Animals/Cats/tabby.jpg", "Animals/lion.png" }, Search(Clipart11, "cat", null, true));
            Assert.Equal(new[] { "Animals/Cats/tabby.jpg" }, Search(Clipart11, "\"cat\"", null, true));
        }

        [Fact]
        public void AFilePatternFindsFilesByNameUnderTheScope()
        {
            // moss.jpg also ends in .jpg but belongs to the other volume, and lion.png does not
            // fit the pattern.
            Assert.Equal(new[] { "Animals/Cats/tabby.jpg", "Plants/fern.jpg" }, Search(Clipart11, "*.jpg", m_ContentRoot, true));
        }

        [Fact]
        public void ANonRecursiveSearchInASubfolderFindsOnlyItsOwnFilesAndInAnUnknownOneNone()
        {
            // tabby.jpg also has a cat keyword, but it sits in Animals/Cats, below the
            // non-recursive scope. The unknown folder yields nothing.
            Assert.Equal(new[] { "Animals/lion.png" }, Search(Clipart11, "cat", Path.Combine(m_ContentRoot, "Animals"), false));
            Assert.Empty(Search(Clipart11, "cat", Path.Combine(m_ContentRoot, "Nowhere"), false));
        }

        [Fact]
        public void OnlyFilesOnTheGivenVolumesAreFound()
        {
            // Of the two plant files, only moss.jpg is on CG12_PHOTOS.
            Assert.Equal(new[] { "Plants/moss.jpg" }, Search(new List<string> { "CG12_PHOTOS" }, "plant", null, true));
        }

        [Fact]
        public void TopLevelFoldersAreListedOnlyWhenTheyExistOnDisk()
        {
            ContentDatabase database = new ContentDatabase();
            Assert.True(database.IsAvailable);
            List<string> folders = new List<string>();
            // Missing has an index row but no folder on disk, so only Animals and Plants come
            // back.
            database.FindTopLevelFolders(m_ContentRoot, Clipart11, folders);
            folders.Sort(StringComparer.Ordinal);
            Assert.Equal(new[] { Path.Combine(m_ContentRoot, "Animals"), Path.Combine(m_ContentRoot, "Plants") }, folders);
        }
    }

    /// <summary>
    /// A plug-in's provider that is not a library: the build copies this assembly into Searches.
    /// </summary>
    [SearchProvider]
    public class NonLibraryProvider : IProvider
    {
        /// <summary>
        /// This title is the one ProviderTests expects as the only entry in
        /// SearchProviders.Providers.
        /// </summary>
        public string Title => "Non-library";
        public Guid Guid => new Guid("0b6f3c1e-5d2a-4c8e-9f3b-7a1d2e4c6b8f");
        public bool IsAvailable => false;
        public bool IsRegisterable => false;
        public bool IsLibrary => false;
        public ISearch NewSearch(ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotFilterList, bool bIncludeFolders) => null;
        public ISearchFolder RootFolder => null;
        public ISearchFolder GetFolder(string path) => null;
        public ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI) => null;
    }

    /// <summary>
    /// A search that runs until Release is set.
    /// </summary>
    class BlockingSearch : ThreadedSearch
    {
        public readonly ManualResetEvent Release = new ManualResetEvent(false);

        public override void OnSearch(object sender, DoWorkEventArgs e)
        {
            // Blocks the worker until Release is set, so Running stays true until then.
            Release.WaitOne();
        }
    }

    public class ProviderTests
    {
        [Fact]
        public void TheLegacyPluginsProvidersGoToLibrariesAndANonLibraryProviderToProviders()
        {
            List<string> titles = SearchProviders.Instance.Libraries.Select(provider => provider.Title).ToList();
            Assert.Equal(8, titles.Count);
            Assert.Contains(@"Clipart\CD-G\CD-G\BACKGRND", titles);
            Assert.Equal(new[] { "Non-library" }, SearchProviders.Instance.Providers.Select(provider => provider.Title));
        }

        [Fact]
        public void AddAndAddRangeReportTheIndexWhereTheNewItemsStart()
        {
            SearchList<string> list = new SearchList<string>();
            List<int> indexes = new List<int>();
            list.CollectionChanged += (sender, e) => indexes.Add(e.NewStartingIndex);
            list.Add("a");
            list.AddRange(new List<string> { "b", "c" });
            list.Add("d");
            // The AddRange of two items raises a single event at index 1, so the next Add starts
            // at 3.
            Assert.Equal(new[] { 0, 1, 3 }, indexes);
        }

        [Fact]
        public void ASearchDoesNotStartWithEmptyKeywordsNorWhileOneIsRunning()
        {
            ISearch search = new CDGS11ClipartCD().NewSearch(null, true, new List<string>(), new List<string>(), false);
            search.Keywords = "";
            // Empty keywords are refused before any worker starts, which leaves Running false.
            Assert.False(search.StartSearch());
            Assert.False(search.Running);

            BlockingSearch running = new BlockingSearch();
            running.Keywords = "cat";
            Assert.True(running.StartSearch());
            // A second start is refused while the first search is still running.
            Assert.False(running.StartSearch());
            // Setting Release lets the blocked worker finish, so no thread is left waiting after
            // the test.
            running.Release.Set();
        }
    }
}
