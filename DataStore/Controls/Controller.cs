/*
 * Looks up SQL Server instances on the network through SMO on a background thread and hands their
 * names to the callback given at construction. Refresh starts at most one search at a time,
 * guarded by isSearchingAllowServers. AbortSearching only raises isWndClosed, so a running search
 * still finishes but does not call back. The worker thread, not the caller of Refresh, invokes
 * SearchingComplete.
 */
using SELVARIA.Shared;
using SELVARIA.Shared.ErrorHandler;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;

namespace DataStore.Controls
{
    public class Controller
    {
        public delegate void FinishSearchingAllowedServersDlgt(List<string> servers);

        public bool isSearchingAllowServers = false;
        bool isWndClosed = false;
        public FinishSearchingAllowedServersDlgt SearchingComplete;

        public Controller(FinishSearchingAllowedServersDlgt searchComplete)
        {
            this.SearchingComplete = searchComplete;
        }

        public DataTable Table { get; set; }

        /// <summary>
        /// Runs on the worker thread. The searching flag is cleared before the isWndClosed check,
        /// and also on failure, so a later Refresh can start a new search even when this result is
        /// dropped.
        /// </summary>
        private void GetAvailableSqlServers(object obj)
        {
            try
            {
                // Passing false asks SMO not to limit the search to local instances. The raw table
                // stays in Table for callers.
                Table = SmoApplication.EnumAvailableSqlServers(false);
                var result = GetListOfAllowedServers(Table);

                isSearchingAllowServers = false;
                if (isWndClosed)
                {
                    //Прервать поиск, если закрылось окно
                    return;
                }
                
                SearchingComplete(result);
            }
            catch (Exception ex)
            {
                isSearchingAllowServers = false;
                ErrorHelper.Instance.ProcessException(ex);
            }

        }

        public void Refresh()
        {
            isWndClosed = false;
            if (!isSearchingAllowServers)
            {
                isSearchingAllowServers = true;
                Thread worker = new Thread(new ParameterizedThreadStart(GetAvailableSqlServers));
                worker.Start();
            }
        }

        public void AbortSearching()
        {
            if (!isSearchingAllowServers) {
                return;
            }
            this.isWndClosed = true;
        }

        /// <summary>
        /// Copies the Name column of every row, in row order. An empty table gives an empty list.
        /// </summary>
        public List<String> GetListOfAllowedServers(DataTable table)
        {
            var servers = new List<String>();
            foreach (DataRow row in table.Rows)
            {
                servers.Add((String)row["Name"]);
            }
            return servers;
        }
    }
}
