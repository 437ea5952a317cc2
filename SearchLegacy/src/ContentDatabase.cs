/*
 * Answers folder and file lookups for the legacy discs from a read-only SQLite catalogue kept
 * beside the assembly. The connection opens lazily on the first IsAvailable check and then stays
 * open. Folder rows point to their parent by id, so stored names become disk paths by walking
 * parent links and prefixing the content root. Searches go the other way, turning a disk folder
 * back into a catalogue id, and return an open reader that ReadNext drains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data.Common;

namespace SearchLegacy
{
    public class ContentDatabase
    {
        /// <summary>
        /// This stays null until OpenDatabase succeeds, and after a failed open it is null again,
        /// so the next IsAvailable check retries.
        /// </summary>
        DbConnection m_DataBase = null;

        public ContentDatabase()
        {
        }

        public bool IsAvailable
        {
            get
            {
                if (m_DataBase != null)
                    return true;
                
                return OpenDatabase();
            }
        }

        /// <summary>
        /// Looks for LegacyContent.DB3 in the assembly's own directory and opens it read-only
        /// through the provider factory registered as System.Data.SQLite. Returns false if the file
        /// is absent or if the factory lookup or the open throws.
        /// </summary>
        bool OpenDatabase()
        {
            string strDBPath = Path.GetDirectoryName(GetType().Assembly.Location) + Path.DirectorySeparatorChar + "LegacyContent.DB3";
            if (!File.Exists(strDBPath))
                return false;

            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory("System.Data.SQLite");
                m_DataBase = factory.CreateConnection();
                m_DataBase.ConnectionString = "Data Source=" + strDBPath + "; Read Only=True";
                m_DataBase.Open();
            }
            catch (Exception)
            {
                m_DataBase = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Named parameters keep labels and keywords out of the SQL text.
        /// </summary>
        static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Fills folders with the disk paths of catalogue folders whose parentID is 1 and that
        /// belong to any of the given labels. Any failure, including a call before the connection
        /// opens, empties the list, which looks the same to a caller as finding nothing.
        /// </summary>
        public void FindTopLevelFolders(string contentRoot, List<string> volumeLabels, List<string> folders)
        {
            try
            {
                // Select query...
                DbCommand selectQuery = m_DataBase.CreateCommand();
                selectQuery.CommandText = "SELECT DISTINCT Folders.name, Folders.parentID FROM Folders "
                + "INNER JOIN RootFoldersToCDs ON RootFoldersToCDs.folderID = Folders.id " +
                "INNER JOIN CDs ON CDs.id = RootFoldersToCDs.volumeID " +
                "WHERE (Folders.parentID = '1')";

                // Adds one OR-ed test per label inside a single parenthesised AND. For labels A
                // and B this gives AND ((CDs.volumeLabel = @label0) OR (CDs.volumeLabel =
                // @label1)). An empty list adds no label filter at all.
                for (int i = 0; i < volumeLabels.Count; ++i)
                {
                    if (i == 0)
                    {
                        selectQuery.CommandText += " AND (";
                    }
                    else
                    {
                        selectQuery.CommandText += " OR ";
                    }

                    selectQuery.CommandText += "(CDs.volumeLabel = @label" + i + ")";
                    AddParameter(selectQuery, "@label" + i, volumeLabels[i]);

                    if (i == volumeLabels.Count - 1)
                    {
                        selectQuery.CommandText += ")";
                    }
                }


                selectQuery.CommandType = System.Data.CommandType.Text;
                using (selectQuery)
                using (DbDataReader reader = selectQuery.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string fileName = reader.GetString(0);
                        int parentID = reader.GetInt32(1);

                        string path = GetFullClipartPath(m_DataBase, contentRoot, fileName, parentID);
                        // Rows whose folder is absent on disk are skipped, so the result reflects
                        // the content actually present.
                        if (path != null && Directory.Exists(path))
                        {
                            folders.Add(path);
                        }
                    }
                }
            }
            catch (Exception)
            {
                folders.Clear();
            }
        }


        /// <summary>
        /// Runs a file search and returns the open reader. It returns null when the scoped folder
        /// is missing from the catalogue or when the query fails. A non-recursive search inside
        /// path is limited to that folder's direct files, while a recursive one gets no folder
        /// limit.
        /// </summary>
        public DbDataReader BeginSearch(string contentRoot, List<string> volumeLabels, string strKeywords, string path, bool bRecursive, bool bMatchExact)
        {
            int? parentID = null;
            if (path != null && !bRecursive)
            {
                // translate the folder path name to a database path name
                string strDBPath = path.Replace(contentRoot.TrimEnd(new char[] { Path.DirectorySeparatorChar }), "Content");
                // The disk root in path was replaced with Content, the catalogue's root folder
                // name. For example, root E:\Extras\Content\ and path E:\Extras\Content\Animals
                // make this look up Content\Animals.
                parentID = GetFolderID(strDBPath, m_DataBase);
                if (parentID == null)
                    return null;
            }


            try
            {
                // Select query...
                DbCommand selectQuery = m_DataBase.CreateCommand();

            // A pattern such as *.jpg is matched against file names instead of keywords, with *
            // turned into the LIKE wildcard %, so *.jpg becomes %.jpg.
            if (strKeywords.Contains("*.") || strKeywords.Contains(".*"))
            {
                strKeywords = strKeywords.ToLower().Replace('*', '%');

                selectQuery.CommandText = "SELECT Files.name, Files.parentID FROM Files "
                                          + "INNER JOIN FilesToCDs ON FilesToCDs.fileID = Files.id " +
                                          "INNER JOIN CDs ON CDs.id = FilesToCDs.volumeID\t" +
                                          "WHERE (Files.name LIKE @keywords)";
                // The pattern is lowercased first. When no folder is given, the search is then
                // held to files whose parentID is 1, the same parent value that
                // FindTopLevelFolders uses.
                AddParameter(selectQuery, "@keywords", strKeywords);

                // Check if we're searching everything, or restricted to a folder
                if (path == null)
                    parentID = 1;
                
            }
            else
            {
                selectQuery.CommandText = "SELECT Files.name, Files.parentID FROM Keywords " +
                                          "INNER JOIN KeywordsToFiles ON KeywordsToFiles.keywordID = Keywords.id " +
                                          "INNER JOIN Files ON Files.id = KeywordsToFiles.fileID " +
                                          "INNER JOIN FilesToCDs ON FilesToCDs.fileID = Files.id " +
                                          "INNER JOIN CDs ON CDs.id = FilesToCDs.volumeID";

                strKeywords = strKeywords.ToLower().Replace('*', '%');
                // Exact mode compares whole keywords. Otherwise a term such as cat matches
                // keywords that start with it (cat, catalog) or that have a later word starting
                // with it (black cat).
                if (bMatchExact)
                {
                    selectQuery.CommandText += " WHERE (Keywords.keyword LIKE @keywords)";
                    AddParameter(selectQuery, "@keywords", strKeywords);
                }
                else
                {
                    selectQuery.CommandText += " WHERE (Keywords.keyword LIKE @keywordStart  OR Keywords.keyword LIKE @keywordWord)";
                    AddParameter(selectQuery, "@keywordStart", strKeywords + "%");
                    AddParameter(selectQuery, "@keywordWord", "% " + strKeywords + "%");
                }
            }

            if (parentID != null)
            {
                selectQuery.CommandText += "AND (Files.parentID = '" + parentID + "')";
            }

                for (int i = 0; i < volumeLabels.Count; ++i)
                {
                    if (i == 0)
                    {
                        selectQuery.CommandText += " AND (";
                    }
                    else
                    {
                        selectQuery.CommandText += " OR ";
                    }

                    selectQuery.CommandText += "(CDs.volumeLabel = @label" + i + ")";
                    AddParameter(selectQuery, "@label" + i, volumeLabels[i]);

                    if (i == volumeLabels.Count - 1)
                    {
                        selectQuery.CommandText += ")";
                    }
                }


                selectQuery.CommandType = System.Data.CommandType.Text;
                // The reader stays open after it is returned and nothing here closes it, so
                // closing it falls to the caller.
                DbDataReader reader = selectQuery.ExecuteReader();
                
                return reader;
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Advances the reader by one row and turns that row into a disk path under contentRoot.
        /// Returns false at the end of the results, for a null reader, or when building the path
        /// fails. The path is not checked for existence.
        /// </summary>
        public bool ReadNext(DbDataReader reader, string contentRoot, ref string path)
        {
            try
            {
                // Read() returns false when the end of the result set is reached
                if (reader == null || !reader.Read())
                    return false;

                string fileName = reader.GetString(0);
                int parentID = reader.GetInt32(1);

                path = GetFullClipartPath(m_DataBase, contentRoot, fileName, parentID);
                return (path != null);
            }
            catch (Exception)
            {
            }
            return false;
        }






        // Return the full path to the clipart, given a parentID and the file name.
        // Builds the path by recursing up the directory tree through the parents.
        string GetFullClipartPath(DbConnection db, string contentRoot, string fileName, int parentID)
        {
            try
            {
                string folderStr = fileName;
                // Walks up the parent links, prepending each folder name. The folder whose
                // parentID is 0 is left out, so the result is relative to the content root. For
                // example, cat.jpg in folder 5 (Cats, parent 3), folder 3 (Animals, parent 1) and
                // folder 1 (parent 0) gives Animals\Cats\cat.jpg.
                while (parentID != 0)
                {
                    DbCommand selectQuery = db.CreateCommand();
                    selectQuery.CommandText = "SELECT Folders.name, Folders.parentID FROM Folders WHERE (Folders.id = '" + parentID + "')";
                    selectQuery.CommandType = System.Data.CommandType.Text;

                    using (selectQuery)
                    using (DbDataReader reader = selectQuery.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string folderName = reader.GetString(0);
                            parentID = Convert.ToInt32(reader.GetValue(1));
                            if (parentID != 0)
                            {
                                folderStr = folderName + Path.DirectorySeparatorChar + folderStr;
                            }
                        }
                    }
                }

                // Trimming the root's trailing separator avoids doubling it, so root D:\ plus
                // Animals\Cats\cat.jpg gives D:\Animals\Cats\cat.jpg.
                string fullPath = contentRoot.TrimEnd(new char[] { Path.DirectorySeparatorChar }) + Path.DirectorySeparatorChar + folderStr;
                return fullPath;
            }
            catch (Exception)
            {
            }
            return null;
        }

        // Return the parentID for a folder with the specified path
        static int? GetFolderID(string path, DbConnection db)
        {
            // Ancestors are resolved first by recursion, then this name is looked up under the
            // parent's id. An empty path or a lone separator ends the recursion with 0, the
            // parentID of the root folder "Content".
            if (path == "" || path == Path.DirectorySeparatorChar.ToString())
                return 0;

            // For Content\Animals, the recursion returns 0 for Content's parent, then finds
            // Content's id under parent 0, then finds Animals under Content's id.
            int? parentID = GetFolderID(Path.GetDirectoryName(path.TrimEnd(new char[] { Path.DirectorySeparatorChar })), db);

            string fileName = Path.GetFileName(path);
            try
            {
                // Select query...
                DbCommand selectQuery = db.CreateCommand();
                selectQuery.CommandText = "SELECT Folders.id FROM Folders WHERE (Folders.name LIKE @name) AND (Folders.parentID = '" + parentID + "')";
                AddParameter(selectQuery, "@name", fileName);
                selectQuery.CommandType = System.Data.CommandType.Text;

                using (selectQuery)
                using (DbDataReader reader = selectQuery.ExecuteReader())
                {
                    // Only the first matching row is used; with no match, or on any error, the
                    // result is null.
                    while (reader.Read())
                    {
                        int id = reader.GetInt32(0);
                        return id;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

    }
}
