/*
 * Fills U_Ratio and U_Quantity on operation input/output lines of both manufacturing orders
 * (MOR14) and bills of materials (BOM14) where the ratio is still NULL. The ratio is set to 1, and
 * the quantity is copied from the U_Result of the line that the row's item type and U_BaseLine
 * point to. Both updates use one recordset, which is released afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4124, true)]
    internal class SetRatioForOperationInputOutputAction : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Each LEFT JOIN includes its own item type condition, so at most one source table
            // matches per row: IT reads MOR3, CP reads MOR1, SC reads MOR4 and PH reads MOR2.
            // Example: a CP row with DocEntry 7 and U_BaseLine 2 takes U_Result from MOR1 where
            // DocEntry is 7 and U_LineNum is 2. If no line matches, or the type is not one of
            // these four, the CASE yields NULL. The filter on NULL U_Ratio means a rerun touches
            // only unfilled rows.
            string query = @"update mor14
set mor14.""U_Ratio"" = 1,
mor14.""U_Quantity"" = case ""U_ItemType"" when 'IT' then mor3.""U_Result"" when 'CP' then mor1.""U_Result"" when 'SC' then mor4.""U_Result"" when 'PH' then mor2.""U_Result"" end
from ""@DORBEFEN_MOR14"" mor14
left join ""@DORBEFEN_MOR3"" mor3 on mor14.""U_ItemType"" = 'IT' and mor14.""DocEntry"" = mor3.""DocEntry"" and mor14.""U_BaseLine"" = mor3.""U_LineNum""
left join ""@DORBEFEN_MOR1"" mor1 on mor14.""U_ItemType"" = 'CP' and mor14.""DocEntry"" = mor1.""DocEntry"" and mor14.""U_BaseLine"" = mor1.""U_LineNum""
left join ""@DORBEFEN_MOR4"" mor4 on mor14.""U_ItemType"" = 'SC' and mor14.""DocEntry"" = mor4.""DocEntry"" and mor14.""U_BaseLine"" = mor4.""U_LineNum""
left join ""@DORBEFEN_MOR2"" mor2 on mor14.""U_ItemType"" = 'PH' and mor14.""DocEntry"" = mor2.""DocEntry"" and mor14.""U_BaseLine"" = mor2.""U_LineNum""
where mor14.""U_Ratio"" is null";
            // The BOM side joins on Code instead of DocEntry and uses a different mapping: IT
            // reads BOM1, CP reads BOM3, SC reads BOM4 and PH reads BOM5.
            string bomq = @"update bom14
set bom14.""U_Ratio"" = 1,
bom14.""U_Quantity"" = case ""U_ItemType"" when 'IT' then bom1.""U_Result"" when 'CP' then bom3.""U_Result"" when 'SC' then bom4.""U_Result"" when 'PH' then bom5.""U_Result"" end
from ""@DORBEFEN_BOM14"" bom14
left join ""@DORBEFEN_BOM1"" bom1 on bom14.""U_ItemType"" = 'IT' and bom14.""Code"" = bom1.""Code"" and bom14.""U_BaseLine"" = bom1.""U_LineNum""
left join ""@DORBEFEN_BOM3"" bom3 on bom14.""U_ItemType"" = 'CP' and bom14.""Code"" = bom3.""Code"" and bom14.""U_BaseLine"" = bom3.""U_LineNum""
left join ""@DORBEFEN_BOM4"" bom4 on bom14.""U_ItemType"" = 'SC' and bom14.""Code"" = bom4.""Code"" and bom14.""U_BaseLine"" = bom4.""U_LineNum""
left join ""@DORBEFEN_BOM5"" bom5 on bom14.""U_ItemType"" = 'PH' and bom14.""Code"" = bom5.""Code"" and bom14.""U_BaseLine"" = bom5.""U_LineNum""
where bom14.""U_Ratio"" is null";
            var rs = ConnectionHolder.GetCompany(this.Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                rs.DoQuery(query);
                // This runs only after the MOR update succeeds. Any exception is rethrown
                // unchanged once finally has released the recordset.
                rs.DoQuery(bomq);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
