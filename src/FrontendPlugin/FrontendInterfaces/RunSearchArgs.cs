/*
 * What to search: the query, the artifact type of the new search, whether it is selected when made
 * and whether it is a single (non-batch) search that refreshes and saves at once.
 */
namespace Evderen.PExplorer.FrontendPlugin.FrontendInterfaces
{
    public class RunSearchArgs
    {
        public RunSearchArgs(string query)
        {
            this.Query = query;
            this.SelectNew = true;
            this.NonBatch = true;
        }

        public string Query { get; private set; }

        public string SearchType { get; set; }

        public bool SelectNew { get; set; }

        public bool NonBatch { get; set; }
    }
}
