/*
 * Sets U_DfltPrty in @DORBEFEN_CONFIG to 1 where it is null or 0, choosing between isnull and
 * ifnull by database type. The recordset is released in finally.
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
    [ExecuteInstallAction(2.200)]
    class SetDefaultPriority : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // A stored priority such as 5 is kept, and only null or 0 turns into 1.
            string _defaultPriorityOnManufacturingConfigurationQueryMsSql = "update \"@DORBEFEN_CONFIG\" set \"U_DfltPrty\" = 1 where isnull(\"U_DfltPrty\", 0) = 0";
            string _defaultPriorityOnManufacturingConfigurationQueryHanaSql = "update \"@DORBEFEN_CONFIG\" set \"U_DfltPrty\" = 1 where ifnull(\"U_DfltPrty\", 0) = 0";
            var result = new Result();
            Recordset _rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                    _rs.DoQuery(_defaultPriorityOnManufacturingConfigurationQueryHanaSql);
                else
                    _rs.DoQuery(_defaultPriorityOnManufacturingConfigurationQueryMsSql);
                return result;
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(_rs);
            }
            return result;
        }
    }
}
