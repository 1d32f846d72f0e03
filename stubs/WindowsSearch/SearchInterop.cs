/*
 * Plain stand-in for the Windows Search interop (Microsoft.Search.Interop: the search manager, its
 * catalog manager and query helper), with only the members the desktop search plugin calls. The
 * "index" is every file under the folder that the environment variable WINDOWS_SEARCH_FOLDER names;
 * without that folder, creating the search manager fails as it does on a Windows without the
 * service. The query helper turns a user query into the SQL that ADODB.ConnectionClass (Adodb.cs)
 * answers: each word becomes CONTAINS(*,'word') (file name or text), folder:"dir" becomes
 * SCOPE='file:dir' (the folder and its subfolders, as the service searches it), author:(x) and
 * date:d become equality conditions on the author and last-write date columns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Search.Interop
{
    public interface CSearchManager
    {
        CSearchCatalogManager GetCatalog(string pszCatalog);
        void GetIndexerVersionStr(out string ppszVersionString);
    }

    public class CSearchManagerClass : CSearchManager
    {
        /// <summary>The environment variable naming the folder whose files are searched.</summary>
        public const string FolderVariable = "WINDOWS_SEARCH_FOLDER";

        private readonly string folder;

        public CSearchManagerClass()
        {
            folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                // what creating the COM class gives where the service is not installed
                throw new COMException("Class not registered", unchecked((int)0x80040154));
            }
            folder = Path.GetFullPath(folder);
        }

        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager(folder);
        }

        public void GetIndexerVersionStr(out string ppszVersionString)
        {
            ppszVersionString = "4.0";
        }
    }

    public class CSearchCatalogManager
    {
        private readonly string folder;

        internal CSearchCatalogManager(string folder)
        {
            this.folder = folder;
        }

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper(folder);
        }
    }

    public class CSearchQueryHelper
    {
        private static readonly Regex Term = new Regex(@"(?:(?<property>\w+):)?(?:""(?<value>[^""]*)""|\((?<value>[^)]*)\)|(?<value>\S+))");

        private static readonly Dictionary<string, string> PropertyColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "folder", "SCOPE" },
            { "author", "System.Author" },
            { "date", "System.DateModified" },
        };

        internal CSearchQueryHelper(string folder)
        {
            var builder = new DbConnectionStringBuilder();
            builder["Provider"] = "Search.CollatorDSO";
            builder["Data Source"] = folder;
            ConnectionString = builder.ConnectionString;
        }

        public string ConnectionString { get; private set; }

        public string QuerySelectColumns { get; set; }

        public string QuerySorting { get; set; }

        public string QueryWhereRestrictions { get; set; }

        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            var conditions = new List<string>();
            foreach (Match m in Term.Matches(pszQuery ?? ""))
            {
                string column;
                if (m.Groups["property"].Success && PropertyColumns.TryGetValue(m.Groups["property"].Value, out column))
                {
                    conditions.Add(column + " = " + Literal((column == "SCOPE" ? "file:" : "") + m.Groups["value"].Value));
                }
                else
                {
                    conditions.Add("CONTAINS(*," + Literal(m.Groups["property"].Success ? m.Value : m.Groups["value"].Value) + ")");
                }
            }
            string sql = "SELECT " + QuerySelectColumns + " FROM SystemIndex WHERE " + string.Join(" AND ", conditions) + " " + QueryWhereRestrictions;
            if (!string.IsNullOrEmpty(QuerySorting))
            {
                sql += " ORDER BY " + QuerySorting;
            }
            return sql;
        }

        private static string Literal(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
