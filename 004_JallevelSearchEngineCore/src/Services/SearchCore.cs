/*
 * Runs keyword searches against a SharePoint site and hands back the relevant results as a
 * DataTable. A caller sets the server address first; the first Query then opens the site and
 * builds one KeywordQuery that later calls reuse. Each result table is also kept as the last
 * received data and pushed to DataReceived subscribers.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using Jallevel.SearchEngine.Infrastructure;
using Microsoft.Practices.Composite.Events;
using System.Globalization;
using Microsoft.Office.Server.Search.Query;
using Microsoft.SharePoint;

namespace Jallevel.SearchEngine.Core.Services
{
    [ComVisible(false)]
    public class SearchCore : ISearchCore
    {
        #region Fields
        private DataTable receivedData;
        private String serverURI;
        #endregion

        public SearchCore()
        {
            receivedData = null;
        }

        public void Query(string query, out DataTable resultsDataTable)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                // Site and query are built only once, so changing ServerURI after the first Query
                // does not move later searches to another site.
                if (this.KeywordQuery == null)
                {
                    this.Site = new SPSite(serverURI, null);
                    this.KeywordQuery = new KeywordQuery(Site);
                }
            });

            // These settings are reapplied on every call, and the culture comes from the calling
            // thread.
            this.KeywordQuery.Culture = CultureInfo.CurrentCulture;
            this.KeywordQuery.EnableStemming = true;
            this.KeywordQuery.IgnoreAllNoiseQuery = true;
            this.KeywordQuery.TrimDuplicates = false;
            // AllKeywords makes a result match only if it contains every keyword in the query
            // text.
            this.KeywordQuery.KeywordInclusion = KeywordInclusion.AllKeywords;
            this.KeywordQuery.QueryText = query;
            this.KeywordQuery.ResultTypes = ResultType.RelevantResults;
            ResultTableCollection resultsCollection = this.KeywordQuery.Execute();

            ResultTable relevantResults = resultsCollection[Microsoft.Office.Server.Search.Query.ResultType.RelevantResults];

            resultsDataTable = new DataTable();
            // Rows are copied out of the search result table into a new DataTable.
            resultsDataTable.Load(relevantResults, LoadOption.OverwriteChanges);
            receivedData = resultsDataTable;

            // Copying the event to a local keeps a subscriber that leaves between the null check
            // and the call from causing a null invocation.
            EventHandler<DataEventArgs<System.Data.DataTable>> handler = DataReceived;
            if (handler != null)
            {
                handler(this, new DataEventArgs<DataTable>(resultsDataTable));
            }
        }

        public SPSite Site { get; set; }
        public KeywordQuery KeywordQuery { get; set; }

        #region Implementation of ISearchCore
        public event EventHandler<DataEventArgs<System.Data.DataTable>> DataReceived;
        #endregion

        public DataTable LastReceivedData
        {
            get { return receivedData; }
        }

        public String ServerURI
        {
            get
            {
                return serverURI;
            }
            set
            {
                serverURI = value;
            }
        }

        public void SetServerURI(String serverURI)
        {
            this.ServerURI = serverURI;
        }

        public String GetServerURI()
        {
            return this.ServerURI;
        }
    }
}
