/*
 * Declares a search backend that runs a query string into a DataTable against a server URI, which
 * can be read or set through methods or the property.
 */
using System;
using System.Data;
using Microsoft.Practices.Composite.Events;


namespace Jallevel.SearchEngine.Infrastructure{
    public interface ISearchCore{
        void Query(string query,out DataTable resultsDataTable);

        String GetServerURI();
        void SetServerURI(String serverURI);

        String ServerURI{ get; set; }
      
        /// <summary>
        /// Delivers a result table in Prism's DataEventArgs.
        /// </summary>
        event EventHandler<DataEventArgs<DataTable>> DataReceived;
        DataTable LastReceivedData { get; }
    }
}
