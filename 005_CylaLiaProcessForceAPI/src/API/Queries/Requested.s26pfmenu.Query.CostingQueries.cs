using System;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class CostingQueries
        {
            /// <summary>
            /// Recomputes the account costing of every manufacturing order (menu DORBEFEN_RacaMORs, and 001's upgrade
            /// actions of version 3.150). No file gives the costs or accounts it fills: it refuses.
            /// </summary>
            public static void UpdateAccountCostingOnAllMORs(string token = "")
            {
                throw new NotSupportedException("What the manufacturing orders' account costing holds is described in no file of the repository.");
            }
        }
    }
}
