/*
 * On SQL Server only, defaults resource counts to 1. U_ResourceCount on @DORBEFEN_ORSC is set when
 * null or 0, and U_NrOfResources on @DORBEFEN_BOM16 and @DORBEFEN_MOR16 when null. On SAP HANA it
 * returns an empty Result without querying.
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
    [ExecuteInstallAction(1.644)]
    public class SetNumberOfResourcesTo1_On_Resource_Bom_MOR : SetupCustomAction
    {

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var result = new Result();
            if (ConnectionHolder.DbType == DatabaseType.SAPHANA)
                return new Result();
            else
            {
                Recordset _rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
                try
                {
                    // coalesce(...,0)=0 also rewrites an explicit 0. The two line-table updates
                    // only replace null, so a stored 0 there stays 0.
                    string SetDefaultNrOfResources = @"update ""@DORBEFEN_ORSC""  set  ""U_ResourceCount"" =1 where coalesce(""U_ResourceCount"",0)=0";
                    string setDefaultNrOfResourcesOnManufacturingOrder = @"update ""@DORBEFEN_MOR16"" set ""U_NrOfResources""=1 where ""U_NrOfResources"" is null";
                    string setDefaultNrOfResourcesOnBOR = @"update ""@DORBEFEN_BOM16"" set ""U_NrOfResources""=1 where ""U_NrOfResources"" is null";
                    // The three updates touch different tables, so their order does not affect the
                    // values written.
                    _rs.DoQuery(SetDefaultNrOfResources);
                    _rs.DoQuery(setDefaultNrOfResourcesOnBOR);
                    _rs.DoQuery(setDefaultNrOfResourcesOnManufacturingOrder);
                    return result;
                }
                catch
                {
                    result.Add(new Error(29000012, "Error while updateing Number of Resource"));
                    result.Register(Properties.Resources.SetNumberOfResourcesTo1_On_Resource_Bom_MOR_ErrorWhileupdatingNumberOfResource_Code);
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
