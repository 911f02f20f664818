/*
 * Gives cycle-capacity defaults to the lines of five tables. A null or zero U_CycleCap becomes 1,
 * and a null or empty U_HasCycles becomes 'N'. It runs only on SQL Server, and on SAP HANA it
 * returns an empty Result at once. All ten statements reuse one Recordset, which is released in
 * finally whether or not a query fails.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.660)]
    public class SetDefaultCycleCapacity : SetupCustomAction
    {
        /// <summary>
        /// These strings use T-SQL bracket quoting and isnull, and they are only run on the
        /// non-HANA path.
        /// </summary>
        private string _manufacturingOrderDefaultCyclesCapacityQuery = @"update [@DORBEFEN_MOR16] set U_CycleCap = 1 where isnull(U_CycleCap,0) = 0";
        private string _billOfMaterialsDefaultCyclesCapacityQuery = @"update [@DORBEFEN_BOM16] set U_CycleCap = 1 where isnull(U_CycleCap,0) = 0";
        private string _routingsDefaultCyclesCapacity = @"update [@DORBEFEN_RTG3] set U_CycleCap = 1 where isnull(U_CycleCap,0) = 0";
        private string _operationsDefaultCyclesCapacity = @"update [@DORBEFEN_OPR2] set U_CycleCap = 1 where isnull(U_CycleCap,0) = 0";
        private string _resourcesDefaultCyclesCapacity = @"update [@DORBEFEN_ORSC] set U_CycleCap = 1 where isnull(U_CycleCap,0) = 0";
        /// <summary>
        /// Example: a row with U_CycleCap null and U_HasCycles '' ends as U_CycleCap 1 and
        /// U_HasCycles 'N', while a row with U_CycleCap 3 keeps 3.
        /// </summary>
        private string _hasCyclemanufacturingOrderDefaultCyclesCapacityQuery = @"update [@DORBEFEN_MOR16] set U_HasCycles  = N'N' where isnull(U_HasCycles,'') = ''";
        private string _hasCyclebillOfMaterialsDefaultCyclesCapacityQuery = @"update [@DORBEFEN_BOM16] set U_HasCycles  = N'N' where isnull(U_HasCycles,'') = ''";
        private string _hasCycleroutingsDefaultCyclesCapacity = @"update [@DORBEFEN_RTG3] set U_HasCycles  = N'N' where   isnull(U_HasCycles,'') = ''";
        private string _hasCycleoperationsDefaultCyclesCapacity = @"update [@DORBEFEN_OPR2] set U_HasCycles  = N'N' where isnull(U_HasCycles,'') = ''";
        private string _hasCycleresourcesDefaultCyclesCapacity = @"update [@DORBEFEN_ORSC] set U_HasCycles  = N'N' where  isnull(U_HasCycles,'') = ''";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var result = new Result();
            if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                return new Result();
            else
            {
                Recordset _rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
                try
                {
                    // The CycleCap updates run first and the HasCycles ones after. Each statement
                    // touches only its own column, so their order does not change the outcome.
                    _rs.DoQuery(_manufacturingOrderDefaultCyclesCapacityQuery);
                    _rs.DoQuery(_billOfMaterialsDefaultCyclesCapacityQuery);
                    _rs.DoQuery(_routingsDefaultCyclesCapacity);
                    _rs.DoQuery(_operationsDefaultCyclesCapacity);
                    _rs.DoQuery(_resourcesDefaultCyclesCapacity);
                    _rs.DoQuery(_hasCyclemanufacturingOrderDefaultCyclesCapacityQuery);
                    _rs.DoQuery(_hasCyclebillOfMaterialsDefaultCyclesCapacityQuery);
                    _rs.DoQuery(_hasCycleroutingsDefaultCyclesCapacity);
                    _rs.DoQuery(_hasCycleoperationsDefaultCyclesCapacity);
                    _rs.DoQuery(_hasCycleresourcesDefaultCyclesCapacity);
                    return result;
                }
                catch
                {
                    result.Add(new Error(29000010, "Error while updateing CycleCapacity "));
                    result.Register(Properties.Resources.ErrorWhileupdatingCycleCapacity_Code);
                }
                finally
                {
                    Memory.ReleaseComObject(_rs);
                }
                return result;
            }
        }
    }
}
