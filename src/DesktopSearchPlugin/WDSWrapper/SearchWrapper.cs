/*
 * Wraps the desktop search COM objects and runs queries against the system index over ADO. The
 * constructor gets the catalog and a query helper set up with fixed columns, rank order and a
 * file-store restriction; if that fails, IsDisabled is set and the fields stay null.
 * PerformSearchPaged turns a user query into SQL, and PerformSearchPagedSql runs it and sends each
 * row through SearchItemFactory. A FetchedCountInfo object carries, from one page call to the
 * next, how many index rows were already used, so pages must be asked for in order starting at 0.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Text;
using ADODB;
using Connection = ADODB.Connection;
using Evderen.PExplorer.Core.BackendInterfaces;
using Evderen.PExplorer.Core.Util;
using Microsoft.Search.Interop;
using Recordset = ADODB.Recordset;

namespace Evderen.PExplorer.DesktopSearchPlugin.WDSWrapper
{
    class SearchWrapper
    {

        /// <summary>
        /// Paging of page results and the correction of the result count both use this size.
        /// </summary>
        internal const int PageSize = 100;

        private readonly CSearchManager searchManager;
        private readonly CSearchCatalogManager catalogManager;
        private readonly CSearchQueryHelper queryHelper;

        public SearchWrapper()
        {
            try
            {
                searchManager = new CSearchManagerClass();
                catalogManager = searchManager.GetCatalog("SystemIndex");
                queryHelper = InitQueryHelper();
            }
            catch(Exception e)
            {
                Logging.Error(e, "[DesktopSearch] - Cannot create WDS objects");
                IsDisabled = true;
            }
        }

        /// <summary>
        /// The column order here is the field order that SearchItemFactory.CreateSearchResultRow
        /// reads by index, so the two must change together.
        /// </summary>
        private CSearchQueryHelper InitQueryHelper()
        {
            CSearchQueryHelper result = catalogManager.GetQueryHelper();

            // see http://msdn.microsoft.com/en-ca/library/windows/desktop/dd939792(v=vs.85).aspx for the props below
            result.QuerySelectColumns = "System.ItemFolderPathDisplay,System.FileName,System.Author,System.Search.AutoSummary,System.Search.Rank";
            result.QuerySorting = "System.Search.Rank DESC";
            // This text is added to the generated SQL's WHERE clause, so it begins with AND; the
            // trailing space lets more conditions follow.
            result.QueryWhereRestrictions = "AND System.Search.Store='FILE' ";

            return result;
        }

        // Experimental version: not used, only kept for history and future reference
        internal List<SearchItem> PerformSearch(string query)
        {
            // Reads rows through OleDb, where the row factory fills only the path and author, and
            // adds every non-null item with no documents-only filter.
            string sqlQuery = queryHelper.GenerateSQLFromUserQuery(query);
            var conn = new OleDbConnection(queryHelper.ConnectionString);
            var result = new List<SearchItem>();
            try
            {
                conn.Open();
                var command = new OleDbCommand(sqlQuery, conn);
                OleDbDataReader WDSResults = command.ExecuteReader();
                while (WDSResults.Read())
                {
                    SearchResultRow sr = SearchItemFactory.CreateSearchResultRow(WDSResults);
                    if(sr != null)
                    {
                        SearchItem si = SearchItemFactory.CreateSearchItem(sr);
                        if(si != null)
                        {
                            result.Add(si);
                        }
                    }
                }
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        private string GetSqlQuery(string query)
        {
            return queryHelper.GenerateSQLFromUserQuery(query);
        }

        /// <summary>
        /// Uses a new helper so that the added folder condition does not stay on the shared
        /// queryHelper. Single quotes in the folder are doubled so the value stays inside the SQL
        /// literal, and a null folder becomes an empty one.
        /// </summary>
        internal string GetSqlQuerySameFolder(string query, string folder)
        {
            CSearchQueryHelper qh = InitQueryHelper();
            qh.QueryWhereRestrictions += String.Format("AND System.ItemFolderPathDisplay = '{0}'", (folder ?? "").Replace("'", "''"));
            return qh.GenerateSQLFromUserQuery(query);
        }

        internal List<SearchItem> PerformSearchPaged(String query, int page, bool countNeeded, FetchedCountInfo fetchedCountInfo, out int resultCount)
        {
            string sqlQuery = GetSqlQuery(query);
            return PerformSearchPagedSql(sqlQuery, page, countNeeded, fetchedCountInfo, out resultCount);
        }

        /// <summary>
        /// Index rows whose 1-based position is below ServerSideCount were used by earlier pages
        /// and are stepped over. Later rows are converted, and ServerSideCount follows the position
        /// of the last one, until more than PageSize items have been accepted. Errors are logged and
        /// thrown again as BackendException, and the connection is always closed.
        /// </summary>
        internal List<SearchItem> PerformSearchPagedSql(String sqlQuery, int page, bool countNeeded, FetchedCountInfo fetchedCountInfo, out int resultCount)
        {
            // strategy: use standard ADO to execute the query
            var conn = new ConnectionClass();

            var result = new List<SearchItem>();
            resultCount = 0;

            // verify consistency of accumulated state
            fetchedCountInfo.VerifyConsistency(page);

            try
            {
                conn.Open(queryHelper.ConnectionString, null, null, 0);

                object affectedRecords = null;
                Recordset rs = conn.Execute(sqlQuery, out affectedRecords, (int)CommandTypeEnum.adCmdText);

                // result count needed?
                if(countNeeded)
                {
                    // The total count comes from the recordset's "Results Found" property and is
                    // read only when the caller asks for it.
                    resultCount =  (int) rs.Properties["Results Found"].Value;
                    if(resultCount == 0)
                    {
                        Logging.Warning("[DesktopSearch] - zero results for query " + sqlQuery);
                    }
                }
            
                // move to the start of the page -- naive O(n^2) implementation for now (n<=100)
                // could be improved using a bookmark.

                int actualCount = 0;
                // Counts the items accepted on this page; rows that fail, are skipped or are
                // filtered out do not add to it.
                int accumulatedResults = 0;
                while (!rs.EOF)
                {
                    actualCount++;
                    if (actualCount < fetchedCountInfo.ServerSideCount)
                    {
                        rs.MoveNext();
                    }
                    else if (accumulatedResults > PageSize)
                    {
                        // Once the page is full, reading continues only while a count is needed
                        // and more rows remain than the reported total, so that the total can be
                        // corrected.
                        if (!countNeeded || resultCount >= actualCount)
                        {
                            break;
                        }
                        rs.MoveNext();
                    }
                    else
                    {
                        // Set to this row's position before conversion, so rows that are rejected
                        // still count as used. The next page starts again at the last row used here,
                        // the one past the PageSize items the graph keeps of this page.
                        fetchedCountInfo.ServerSideCount = actualCount;

                        SearchResultRow sr = SearchItemFactory.CreateSearchResultRow(rs);
                        if (sr != null)
                        {
                            SearchItem si = SearchItemFactory.CreateSearchItem(sr);
                            if (SearchItemFactory.IncludeInResults(si))
                            {
                                result.Add(si);
                                accumulatedResults++;
                            }
                        }
                        rs.MoveNext();
                    }
                }
                if (countNeeded)
                {
                    // If more rows were walked than the property reported, the number walked
                    // becomes the total.
                    if (resultCount < actualCount)
                    {
                        // original count was incorrect, fix now
                        Logging.Info("[DesktopSearch] - resultCount<actualCount for query: " + sqlQuery);
                        resultCount = actualCount;
                    }

                    // Takes the rows the filter rejected out of the total. Example: page 0 used
                    // 120 rows and accepted 101, so 120 - (0 + 101) = 19, and a reported total of
                    // 500 becomes 481.
                    int resultsNotAccepted = fetchedCountInfo.ServerSideCount - (page*PageSize + accumulatedResults);

                    resultCount = resultCount - resultsNotAccepted;
                }
            }
            catch(Exception e)
            {
                Logging.Error(e);
                throw new BackendException("[DesktopSearch] - failed to retrieve results", e);
            }
            finally
            {
                conn.Close();
            }

            return result;

        }

        /// <summary>
        /// Calls to this are removed unless DEBUG is defined; it logs each recordset property's
        /// index, name, type and value.
        /// </summary>
        [Conditional("DEBUG")]
        private void LogProperties(Recordset rs)
        {
            var sb = new StringBuilder();
            for(int i=0;i<rs.Properties.Count;i++)
            {
                sb.AppendLine();
                sb.AppendFormat("{0}. Property name={1} type={2} value={3}",
                                i,
                                rs.Properties[i].Name,
                                rs.Properties[i].Type,
                                rs.Properties[i].Value);
            }
            Logging.Info(sb.ToString());
        }

        /// <summary>
        /// Runs the full query only to read "Results Found"; unlike the paged search, its
        /// exceptions are not wrapped. A folder given restricts the query to that folder, as
        /// GetSqlQuerySameFolder does.
        /// </summary>
        internal int GetResultsCount(string query, string folder)
        {
            Logging.Info(String.Format("[DesktopSearch] - result count requested for query {0}", query));
            string sqlQuery = folder == null ? queryHelper.GenerateSQLFromUserQuery(query) : GetSqlQuerySameFolder(query, folder);
            var conn = new ConnectionClass();
            int result = 0;
            try
            {
                conn.Open(queryHelper.ConnectionString, null, null, 0);
                object affectedRecords;
                Recordset rs = conn.Execute(sqlQuery, out affectedRecords, (int)CommandTypeEnum.adCmdText);
                result = (int)rs.Properties["Results Found"].Value;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }

        /// <summary>
        /// Falls back to "Not found" when the indexer cannot be asked, which includes the case
        /// where the constructor failed and searchManager is null.
        /// </summary>
        internal string Version
        {
            get
            {
                string version;
                try
                {
                    searchManager.GetIndexerVersionStr(out version);
                }
                catch (Exception)
                {
                    version = "Not found";
                }
                return version;
            }
        }


        /// <summary>
        /// Set when the COM objects could not be created; the other members do not check it.
        /// </summary>
        internal bool IsDisabled { get; set; }

    }

    /// <summary>
    /// Paging state that lasts across calls: ServerSideCount is the number of index rows already
    /// used, and ClientSidePage is the last page asked for.
    /// </summary>
    internal class FetchedCountInfo
    {
        internal int ServerSideCount { get; set; }
        internal int ClientSidePage { get; set; }

        /// <summary>
        /// The expected next page is ClientSidePage + 1. Asking for page 0 starts over and clears
        /// ServerSideCount; any other page out of sequence is only logged. In both cases the
        /// requested page becomes the current one.
        /// </summary>
        internal void VerifyConsistency(int requestedPage)
        {
            if (requestedPage != ClientSidePage + 1)
            {
                // if we asked from scratch, it's okay too
                if (requestedPage == 0)
                {
                    ServerSideCount = 0;
                }
                else
                {
                    string s = String.Format(
                        "[DesktopSearch] - wrong page requested! Requested: {0}, actual {1}",
                        requestedPage, ClientSidePage);
                    Logging.Error(s);
                }
            }
            ClientSidePage = requestedPage;
        }
    }
}
