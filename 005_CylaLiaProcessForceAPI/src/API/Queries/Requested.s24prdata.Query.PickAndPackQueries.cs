using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// A row when the general settings create batches on manufacturing orders (@DORBEFEN_CONFIG U_BatchCreate Y):
            /// the pick receipt's copy from all orders or their products then lists the orders in the data selector.
            /// </summary>
            public static CTRecordset CheckIfToUseDataSelectorForMORS(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT 1 FROM \"@DORBEFEN_CONFIG\" WHERE \"U_BatchCreate\" = @p0", "Y");
                return rs;
            }
        }
    }
}
