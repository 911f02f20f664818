using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The batch inheritance defaults, as the install action of the same name (BatchInherienceUpdate)
            /// sets them: item details and item groups whose two flags are both still empty inherit the
            /// status (and the group the queue); item details do not queue.
            /// </summary>
            public static void BatchInherienceUpdate(string token)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("UPDATE \"@DORBEFEN_OIDT\" SET \"U_InheritStatus\" = @p0, \"U_BatchQueue\" = @p1 WHERE \"U_InheritStatus\" IS NULL AND \"U_BatchQueue\" IS NULL", "Y", "N");
                    rs.DoQuery("UPDATE \"OITB\" SET \"U_InheritStatus\" = @p0, \"U_InheritQueue\" = @p0 WHERE \"U_InheritStatus\" IS NULL AND \"U_InheritQueue\" IS NULL", "Y");
                }
            }
        }
    }
}
