using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The bills of materials of the item (@DORBEFEN_OBOM by U_ItemCode) whose description is not
            /// the item's name, with that name: Code, ItemName.
            /// </summary>
            public static CTRecordset UpdateItemDescOnBOM(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\", T1.\"ItemName\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND COALESCE(T0.\"U_Description\", '') <> COALESCE(T1.\"ItemName\", '') ORDER BY T0.\"Code\"", itemCode);
                return rs;
            }
        }
    }
}
