using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The general settings' default batch and QC statuses of new batches (@DORBEFEN_CONFIG):
            /// U_SapDfBS and U_SapDfQCS for the client's receipt documents, U_PFDfBS and U_PFDfQCS for the
            /// add-on's. The settings are the company's: the second argument, which its caller passes
            /// empty, narrows nothing.
            /// </summary>
            public static CTRecordset GetGlobalBatchSettings(string token, string itemCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT \"U_SapDfBS\", \"U_SapDfQCS\", \"U_PFDfBS\", \"U_PFDfQCS\" FROM \"@DORBEFEN_CONFIG\"");
                return rs;
            }
        }
    }
}
