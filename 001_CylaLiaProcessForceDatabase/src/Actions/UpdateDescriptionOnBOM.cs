/*
 * Fills U_Description and U_InventoryUoM on the BOM header table and four of its line tables from
 * the item master's name and inventory unit, matched on item code. Only rows whose description is
 * null are updated. A row whose item code has no match in OITM is left as it is because of the
 * inner join.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.644, false)]
    public class UpdateDescriptionOnBOM : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // On HANA the action returns at once without running any of the updates.
            if (ConnectionHolder.DbType == DatabaseType.HANA)
                return new Result();
            Result result = new Result();
            var q1 = @"update t0 set t0.""U_Description""=t1.""ItemName"",t0.""U_InventoryUoM""=t1.""InvntryUom"" from ""@DORBEFEN_OBOM"" t0 inner join OITM t1 on t0.""U_ItemCode""=t1.""ItemCode"" where t0.""U_Description"" is null";
            var q2 = @"update t0 set t0.""U_Description""=t1.""ItemName"",t0.""U_InventoryUoM""=t1.""InvntryUom"" from ""@DORBEFEN_BOM1"" t0 inner join OITM t1 on t0.""U_ItemCode""=t1.""ItemCode"" where t0.""U_Description"" is null";
            var q3 = @"update t0 set t0.""U_Description""=t1.""ItemName"",t0.""U_InventoryUoM""=t1.""InvntryUom"" from ""@DORBEFEN_BOM5"" t0 inner join OITM t1 on t0.""U_ItemCode""=t1.""ItemCode"" where t0.""U_Description"" is null";
            var q4 = @"update t0 set t0.""U_Description""=t1.""ItemName"",t0.""U_InventoryUoM""=t1.""InvntryUom"" from ""@DORBEFEN_BOM4"" t0 inner join OITM t1 on t0.""U_ItemCode""=t1.""ItemCode"" where t0.""U_Description"" is null";
            var q5 = @"update t0 set t0.""U_Description""=t1.""ItemName"",t0.""U_InventoryUoM""=t1.""InvntryUom"" from ""@DORBEFEN_BOM3"" t0 inner join OITM t1 on t0.""U_ItemCode""=t1.""ItemCode"" where t0.""U_Description"" is null";
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // The five queries share one recordset and run in order; a failure in one skips
                // the rest.
                rs.DoQuery(q1);
                rs.DoQuery(q2);
                rs.DoQuery(q3);
                rs.DoQuery(q4);
                rs.DoQuery(q5);
            }
            catch
            {
                // The exception is swallowed: error 29000013 is added to the result and
                // registered, and the method still returns normally.
                result.Add(new Error(29000013, "Error while updateing BOM Description"));
                result.Register();
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return result;
        }
    }
}
