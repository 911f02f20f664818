/*
 * Makes sure OBTN has a memo Remarks user field and fills it from @DORBEFEN_OABT. The field type
 * is read from CUFD. A missing field yields a restart message as an error. An alphanumeric field
 * (type A) is deleted, followed by the same message. A memo field (type M) gets remarks copied
 * from matching batch detail rows, and any other type leads to no action. Every failure is
 * returned as an Error in the Result, not thrown.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using Core = CylaLia.Core;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4369)]
    class ChangeOBTNRemarksFieldIntoMemo : SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // Item1 is the table and Item2 the field alias; both are used for the CUFD lookup and
            // for the column deletion.
            var UdfOBTN = new System.Tuple<string, string>("OBTN", "Remarks");
            Core.Exceptions.Result result = new Core.Exceptions.Result();
            try
            {
                // A null result is treated as the field not existing.
                var udfType = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new string[] { UdfOBTN.Item1, UdfOBTN.Item2 });
                //if field don't exist
                if (udfType == null)
                {
                    throw new System.Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RestartSAP"));
                }
                //if field types is wrong
                else if (udfType == "A")
                {
                    // Throwing right after the deletion puts the restart message into the Result
                    // even though the deletion succeeded.
                    ColumnOperationsTools.DeleteColumn(Token, UdfOBTN.Item1, UdfOBTN.Item2);
                    throw new System.Exception(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RestartSAP"));
                }
                //if field is a memo, copy the remarks from the batch details
                else if (udfType == "M")
                {
                    // On HANA, the UPDATE target is written with alias T0 to match the FROM list;
                    // on SQL Server, the plain table name is used.
                    string okWhenHana = Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.hana ? @"T0" : @"";
                    // Batches are matched to the @DORBEFEN_OABT details by item code and system
                    // number. Batches with no match keep their remarks.
                    string command = @"UPDATE ""OBTN"" " + okWhenHana + @" " + @"SET ""U_Remarks"" = T1.""U_Remarks"" FROM ""OBTN"" T0, ""@DORBEFEN_OABT"" T1"
                                        + @" WHERE T0.""ItemCode"" = T1.""U_ItemCode"" and T0.""SysNumber"" = T1.""U_SysNumber""";

                    Core.DI.Database.QueryManager qm = new Core.DI.Database.QueryManager();
                    qm.CommandText = command;
                    // The statement runs through QueryManager with an empty string as its first
                    // argument, as the other lookups in this action do.
                    qm.Execute("");
                }
            }
            catch (System.Exception e)
            {
                // Only the exception message is kept, so the caller sees the translated restart
                // text or the database error text.
                result.Add(new Core.Exceptions.Error(e.Message));
            }
            return result;
        }
    }
}
