using System.Diagnostics;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.DynamicCosting.Common
{
    /// <summary>The cost runs that hold the costing lock.</summary>
    public enum TransactionEngineType
    {
        Manual,
        RollUp,
        RollOver,
        ServiceLayer,
        ItemCosting,
        ItemCostingRestoration,
        ResourceCosting,
        ResourceCostingRestoration,
    }

    /// <summary>
    /// The costing lock: which cost run is under way, kept in the general settings (@DORBEFEN_CONFIG, Code "1"):
    /// its "is running" flags (U_IsRollUpRunning, U_IsRollOverRunning, U_IsItemRestRunning, U_IsResRestRunning)
    /// and the connection that holds it (U_ConnectionId, U_ConnectionHostName). The connection is this
    /// process on this host; it is alive while a process of that id runs on this host.
    /// </summary>
    public class TransactionChecker
    {
        private static readonly string[] Flags = { "U_IsRollUpRunning", "U_IsRollOverRunning", "U_IsItemRestRunning", "U_IsResRestRunning" };
        private readonly string token;
        private string engineFlag;

        public TransactionChecker(string token = "")
        {
            this.token = token;
        }

        public string ConnectionId { get; private set; }

        public string ConnectionHostName { get; private set; }

        /// <summary>Whether a cost run holds the lock; reads its connection.</summary>
        public bool GetStatus()
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"U_IsRollUpRunning\", \"U_IsRollOverRunning\", \"U_IsItemRestRunning\", \"U_IsResRestRunning\", \"U_ConnectionId\", \"U_ConnectionHostName\" FROM \"@DORBEFEN_CONFIG\" WHERE \"Code\" = @p0", "1");
            engineFlag = null;
            if (rs.RecordCount == 0)
            {
                return false;
            }
            foreach (string flag in Flags)
            {
                if ((rs.Fields.Item(flag).Value ?? "").ToString() == "Y")
                {
                    engineFlag = flag;
                }
            }
            ConnectionId = (rs.Fields.Item("U_ConnectionId").Value ?? "").ToString();
            ConnectionHostName = (rs.Fields.Item("U_ConnectionHostName").Value ?? "").ToString();
            return engineFlag != null;
        }

        public string GetEngineName()
        {
            return engineFlag == null ? string.Empty : engineFlag.Substring(4, engineFlag.Length - 11);
        }

        public bool IsConnectionAlive(string connectionId)
        {
            if (ConnectionHostName != System.Environment.MachineName || !int.TryParse(connectionId, out int id))
            {
                return false;
            }
            try
            {
                return !Process.GetProcessById(id).HasExited;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Takes the lock for the run (its flag; the manual and other runs, the roll-up's) for this connection.</summary>
        public void SetStatus(TransactionEngineType engine)
        {
            string flagColumn = engine == TransactionEngineType.RollOver ? "U_IsRollOverRunning"
                : engine == TransactionEngineType.ItemCostingRestoration ? "U_IsItemRestRunning"
                : engine == TransactionEngineType.ResourceCostingRestoration ? "U_IsResRestRunning" : "U_IsRollUpRunning";
            EraseStatus();
            QueryManager.CreateRecordset(token).DoQuery("UPDATE \"@DORBEFEN_CONFIG\" SET \"" + flagColumn + "\" = 'Y', \"U_ConnectionId\" = @p0, \"U_ConnectionHostName\" = @p1 WHERE \"Code\" = @p2",
                Process.GetCurrentProcess().Id.ToString(), System.Environment.MachineName, "1");
        }

        public void EraseStatus()
        {
            QueryManager.CreateRecordset(token).DoQuery("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_IsRollUpRunning\" = 'N', \"U_IsRollOverRunning\" = 'N', \"U_IsItemRestRunning\" = 'N', \"U_IsResRestRunning\" = 'N', \"U_ConnectionId\" = '', \"U_ConnectionHostName\" = '' WHERE \"Code\" = @p0", "1");
        }
    }
}
