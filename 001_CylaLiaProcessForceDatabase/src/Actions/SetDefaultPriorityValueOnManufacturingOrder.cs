/*
 * On SQL Server only, gives @DORBEFEN_OMOR rows a U_Priority of 1 where it is null. The HANA path
 * returns an empty Result without running anything.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.647)]
    public class SetDefaultPriorityValueOnManufacturingOrder : SetupCustomAction
    {
        /// <summary>
        /// Only null is replaced, so an existing 0 stays 0.
        /// </summary>
        private string setDefaultPriorityOnManufacturingOrderQuery = "UPDATE \"@DORBEFEN_OMOR\" SET \"U_Priority\" = 1 where \"U_Priority\" is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var result = new Result();
            if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                return new Result();
            else
            {
                // One recordset from the shared company connection runs the single update.
                Recordset _rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
                try
                {
                    _rs.DoQuery(setDefaultPriorityOnManufacturingOrderQuery);
                    return result;
                }
                catch
                {
                    result.Add(new Error(29000011, "Error while updateing Manufacturing Order Priority"));
                    result.Register(Properties.Resources.SetDefaultPriorityValueOnManufacturingOrder_ErrorWhileupdatingManufacturingOrderPriority_Code);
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
