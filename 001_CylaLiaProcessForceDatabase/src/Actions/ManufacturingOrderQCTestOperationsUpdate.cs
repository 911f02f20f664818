/*
 * Replaces nulls in QC and operation columns of @DORBEFEN_MOR12 and @DORBEFEN_BOM12 with fixed
 * defaults. U_QCActive and U_ForceExecOrder get 'N', U_TestProtocolNo gets an empty string, and
 * U_QCTestDocEntry gets 0 in MOR12 only. Columns that already hold a value are not touched, so
 * running it again changes nothing.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.AddOnInfo;

using SAPbobsCOM;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.65)]
    public class ManufacturingOrderQCTestOperationsUpdate : SetupCustomAction
    {
        private static string operationsUpdateQuery1 = @"UPDATE ""@DORBEFEN_MOR12"" SET ""U_QCTestDocEntry"" = 0 WHERE ""U_QCTestDocEntry"" IS NULL;";
        private static string operationsUpdateQuery2 = @"UPDATE ""@DORBEFEN_MOR12"" SET ""U_QCActive"" = N'N' WHERE ""U_QCActive"" IS NULL;";
        private static string operationsUpdateQuery3 = @"UPDATE ""@DORBEFEN_MOR12"" SET ""U_ForceExecOrder"" = N'N' WHERE ""U_ForceExecOrder"" IS NULL;";
        private static string operationsUpdateQuery4 = @"UPDATE ""@DORBEFEN_MOR12"" SET ""U_TestProtocolNo"" = N'' WHERE ""U_TestProtocolNo"" IS NULL;";
        private static string operationsUpdateQuery5 = @"UPDATE ""@DORBEFEN_BOM12"" SET ""U_QCActive"" = N'N' WHERE ""U_QCActive"" IS NULL;";
        private static string operationsUpdateQuery6 = @"UPDATE ""@DORBEFEN_BOM12"" SET ""U_ForceExecOrder"" = N'N' WHERE ""U_ForceExecOrder"" IS NULL;";
        private static string operationsUpdateQuery7 = @"UPDATE ""@DORBEFEN_BOM12"" SET ""U_TestProtocolNo"" = N'' WHERE ""U_TestProtocolNo"" IS NULL;";


        public override Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Result result = new Result();
            // The recordset comes from ConnectionHolder.Company and is released in the finally
            // block on every path.
            Recordset recordSet = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

            // Statements run in field order. If one throws, the later ones do not run, this method
            // does not undo the earlier updates, and Run returns a result with error 29000004
            // instead.
            try
            {
                recordSet.DoQuery(operationsUpdateQuery1);
                recordSet.DoQuery(operationsUpdateQuery2);
                recordSet.DoQuery(operationsUpdateQuery3);
                recordSet.DoQuery(operationsUpdateQuery4);
                recordSet.DoQuery(operationsUpdateQuery5);
                recordSet.DoQuery(operationsUpdateQuery6);
                recordSet.DoQuery(operationsUpdateQuery7);
                return result;
            }
            catch
            {
                result.Add(new Error(29000004, "Error while updateing Manufacturing Order Phantom "));
                result.Register("");
            }
            finally
            {
                Memory.ReleaseComObject(recordSet);
            }
            return result;
        }
    }
}
