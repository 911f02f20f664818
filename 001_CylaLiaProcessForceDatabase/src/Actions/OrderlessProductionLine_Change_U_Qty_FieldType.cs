/*
 * Converts the user field Qty on @DORBEFEN_PRD1 to a float quantity field, but only when its CUFD
 * TypeID reads "N". Any other value leaves the field alone and returns an empty Result. A failed
 * change is retried once after reconnecting DI. A second failure is reported as an error in the
 * Result instead of being thrown.
 */
using System;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class OrderlessProductionLine_Change_U_Qty_FieldType : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            Result result = new Result();

            #region Body
            string TableIdDeterminateSearchPhrase = "";
            string tableSimpleName = "CUFD";
            string fieldIdColumn = "TypeID";
            string[] fieldIdSearchWhereFieldsNames = new string[] { "TableID", "AliasID" };
            object[] fieldIdSearchWhereFieldsValues = new string[] { "@DORBEFEN_PRD1", "Qty" };
            // This lookup sits outside the try block, so an exception from it reaches the caller
            // instead of the Result.
            string currentTypeIDValue = QueryManager.ExecuteSimpleQuery<string>(TableIdDeterminateSearchPhrase, tableSimpleName, fieldIdColumn, fieldIdSearchWhereFieldsNames, fieldIdSearchWhereFieldsValues);
            if (currentTypeIDValue == "N")
            {
                try
                {
                    bool isAlterType = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_PRD1", "Qty", (int)BoFieldTypes.db_Float, (int)BoFldSubTypes.st_Quantity, 20, 20);
                    if (!isAlterType)
                    {
                        // ChangeParameterOfSomeColumn reports failure by returning false. A fresh
                        // DI connection then gets exactly one more attempt with the same
                        // arguments.
                        ConnectionHolder.UIDIConnection.ReconnectDI();
                        isAlterType = ColumnOperationsTools.ChangeParameterOfSomeColumn("", "@DORBEFEN_PRD1", "Qty", (int)BoFieldTypes.db_Float, (int)BoFldSubTypes.st_Quantity, 20, 20);
                    }
                    if (!isAlterType)
                        throw new Exception("Changing type of field named Qty at table @DORBEFEN_PRD1 into float (quantity) have failed.");
                }
                catch (Exception er)
                {
                    result.Add(new Error(er.Message));
                }
            }
            #endregion

            return result;
        }
    }

}
