/*
 * Fills missing start and end dates on manufacturing order rows in @DORBEFEN_MOR3, MOR1 and MOR4
 * from the planned start and end dates of their @DORBEFEN_OMOR header. Each statement changes only
 * rows where both dates are null and the header has both planned dates. A row with just one date
 * set, or a header missing either date, is left unchanged. The three updates write separate tables
 * and only read the header, so their order does not change the result.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.0)]
    public class ManufacturingOrderItemsStartEndDateUpdate : SetupCustomAction
    {
        public const string mo3 = @"update T0 set ""U_StartDate""=t1.""U_PlannedStartDate"",""U_EndDate""=t1.""U_PlannedEndDate""

from ""@DORBEFEN_MOR3"" t0 inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry"" 

where t0.""U_StartDate""  is null and t0.""U_EndDate"" is null  and t1.""U_PlannedEndDate"" is not null and t1.""U_PlannedStartDate"" is not null

";

        public const string mo2 = @"update T0 set ""U_StartDate""=t1.""U_PlannedStartDate"",""U_EndDate""=t1.""U_PlannedEndDate""

from ""@DORBEFEN_MOR1"" t0 inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry"" 

where t0.""U_StartDate""  is null and t0.""U_EndDate"" is null  and t1.""U_PlannedEndDate"" is not null and t1.""U_PlannedStartDate"" is not null

";

        public const string mo4 = @"update T0 set ""U_StartDate""=t1.""U_PlannedStartDate"",""U_EndDate""=t1.""U_PlannedEndDate""

from ""@DORBEFEN_MOR4"" t0 inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry"" 

where t0.""U_StartDate""  is null and t0.""U_EndDate"" is null  and t1.""U_PlannedEndDate"" is not null and t1.""U_PlannedStartDate"" is not null

";

        public override Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Recordset recordset1 = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            // No catch: an exception from any update propagates to the caller after the recordset
            // is released.
            try
            {
                recordset1.DoQuery(mo3);
                recordset1.DoQuery(mo2);
                recordset1.DoQuery(mo4);
                return new Result();
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(recordset1);
            }
        }
    }
}
