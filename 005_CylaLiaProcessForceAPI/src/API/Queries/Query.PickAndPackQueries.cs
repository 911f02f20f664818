using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries of the pick orders and pick receipts.</summary>
        public static partial class PickAndPackQueries
        {
            /// <summary>The DocEntry the next pick order added gets (one more than the highest so far).</summary>
            public static int GetPickOrderNextDocEntry(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT COALESCE(MAX(T0.\"DocEntry\"), 0) + 1 FROM \"@DORBEFEN_OPOR\" T0");
                    return System.Convert.ToInt32(rs.Fields.Item(0).Value);
                }
            }
        }
    }
}
