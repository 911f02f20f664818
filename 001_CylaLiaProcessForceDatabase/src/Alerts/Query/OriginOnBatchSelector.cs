/*
 * Registers one installable query that lists the country codes recorded against an item together
 * with their names, joining the two DORBEFEN tables on Code and OCRY on the country code.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query
{
    [Install]
    public class OriginOnBatchSelector : Core.DI.Setup.UDO.Model.Query
    {
        public const string CostAcct = "Origin On Batch Selector";
        public OriginOnBatchSelector()
        {
            QueryCategory = "Process Force";
            QueryDescription = CostAcct;
            // $[$ItmEt.0] is a formatted-search placeholder that the host fills from form item
            // ItmEt, so the rows depend on the item code shown there.
            QueryString = @"SELECT ""U_CountryCode"" , T2.""Name""
								FROM ""@DORBEFEN_IDT12"" AS T0
								JOIN ""@DORBEFEN_OIDT"" AS T1 ON T1.""Code"" = T0.""Code""
								JOIN ""OCRY"" AS T2 ON T2.""Code"" = T0.""U_CountryCode""
								WHERE T1.""U_ItemCode"" = $[$ItmEt.0]";
        }
    }
}
