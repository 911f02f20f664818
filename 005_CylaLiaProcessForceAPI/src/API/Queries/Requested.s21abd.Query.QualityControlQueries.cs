using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The codes (Code) of the test protocols of the item and revision for a batch's retest
            /// (U_TrsInvBtchReTest = 'Y'), valid on the date (as GetTestProtocolTemplatesCodesItemCodeForRetestForMOR).
            /// </summary>
            public static CTRecordset GetTestProtocolTemplatesCodesItemCodeForRetest(string token, DateTime date, string itemCode, string revCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(TestProtocolsOfTransaction("U_TrsInvBtchReTest"), date.Date, itemCode, revCode ?? string.Empty);
                return rs;
            }
        }
    }
}
