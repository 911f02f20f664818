using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>How many pick receipt lines (@DORBEFEN_PRE1) carry a classification.</summary>
            public static int GetClassificationCountForPre1(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_PRE1\" T0 WHERE IFNULL(T0.\"U_Classification\", '') <> ''");
                    return System.Convert.ToInt32(rs.Fields.Item(0).Value);
                }
            }
        }
    }
}
