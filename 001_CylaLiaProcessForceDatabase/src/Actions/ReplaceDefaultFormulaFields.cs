/*
 * Converts four formula-expression user fields on @DORBEFEN_CONFIG to memo fields and keeps their
 * contents. Run first reads each field's type and FieldID from the CUFD metadata table, then reads
 * the current values of all four columns, and it stops with an empty result if the table has no
 * row. Inside one transaction, every field whose type is 'A' is dropped and re-created as db_Memo
 * through ReplaceValue, and its saved value is then written back with UpdateValue. Any exception
 * ends the transaction with a rollback and is returned as an error result.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.999999)]
    public class ReplaceDefaultFormulaFields : SetupCustomAction
    {
        public override Core.Exceptions.Result Run(ProgressBarManager progressBar = null)
        {
            // CUFD is queried by table and by the alias without the U_ prefix, while the data
            // columns read below carry that prefix.
            var MaterialType = QueryManager.ExecuteSimpleQuery<string>(Token, "CUFD", "TypeID",
            new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflMatExpr" });
            var MaterialFieldID = QueryManager.ExecuteSimpleQuery<int>(Token, "CUFD", "FieldID",
            new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflMatExpr" });

            var CoProType = QueryManager.ExecuteSimpleQuery<string>(Token, "CUFD", "TypeID",
           new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflCoPExpr" });
            var CoProFieldId = QueryManager.ExecuteSimpleQuery<int>(Token, "CUFD", "FieldID",
            new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflCoPExpr" });

            var ScrapType = QueryManager.ExecuteSimpleQuery<string>(Token, "CUFD", "TypeID",
          new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflScrExpr" });
            var ScrapFieldId = QueryManager.ExecuteSimpleQuery<int>(Token, "CUFD", "FieldID",
             new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflScrExpr" });

            var PhantomType = QueryManager.ExecuteSimpleQuery<string>(Token, "CUFD", "TypeID",
          new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflPhaExpr" });
            var PhantomId = QueryManager.ExecuteSimpleQuery<int>(Token, "CUFD", "FieldID",
            new[] { "TableID", "AliasID" }, new object[] { "@DORBEFEN_CONFIG", "DflPhaExpr" });

            // These values must be read before any field is removed, because removing a user field
            // drops its column and data. These copies are what UpdateValue writes back.
            string dflMat = string.Empty;
            string dflCoP = string.Empty;
            string dflScr = string.Empty;
            string dflPha = string.Empty;
            var qm = new QueryManager();
            qm.SetSimpleResultFields(new[] { "U_DflMatExpr", "U_DflCoPExpr", "U_DflScrExpr", "U_DflPhaExpr" });
            qm.SimpleTableName = "@DORBEFEN_CONFIG";
            using (var rs = qm.ExecuteSimpleParameters(Token))
            {
                // With no config row there is nothing to preserve, so no field is converted.
                if (rs.RecordCount == 0)
                    return new Core.Exceptions.Result();
                // Only the first row is read, and UpdateValue later writes that value to every
                // row.
                dflMat = rs.Fields.Item(0).Value;
                dflCoP = rs.Fields.Item(1).Value;
                dflScr = rs.Fields.Item(2).Value;
                dflPha = rs.Fields.Item(3).Value;
            }

            try
            {
                // An exception from any step below ends this transaction with wf_RollBack in the
                // catch.
                ConnectionHolder.StartTransaction(Token);

                // Only fields whose type code is 'A' are converted. A field of another type, such
                // as one already re-created as memo, is left alone, so the action can run again.
                if (MaterialType == "A") ReplaceValue("@DORBEFEN_CONFIG", "DflMatExpr", MaterialFieldID);

                if (CoProType == "A") ReplaceValue("@DORBEFEN_CONFIG", "DflCoPExpr", CoProFieldId);

                if (ScrapType == "A") ReplaceValue("@DORBEFEN_CONFIG", "DflScrExpr", ScrapFieldId);

                if (PhantomType == "A") ReplaceValue("@DORBEFEN_CONFIG", "DflPhaExpr", PhantomId);

                // These writes run only after all re-creations are done, and each restores the
                // value saved before its field was dropped. A field that was not re-created is not
                // written.
                if (MaterialType == "A") UpdateValue("@DORBEFEN_CONFIG", "DflMatExpr", dflMat);
                if (CoProType == "A") UpdateValue("@DORBEFEN_CONFIG", "DflCoPExpr", dflCoP);

                if (ScrapType == "A") UpdateValue("@DORBEFEN_CONFIG", "DflScrExpr", dflScr);

                if (PhantomType == "A") UpdateValue("@DORBEFEN_CONFIG", "DflPhaExpr", dflPha);

                ConnectionHolder.EndTransaction(Token, BoWfTransOpt.wf_Commit);
            }
            catch (Exception e)
            {
                ConnectionHolder.EndTransaction(Token, BoWfTransOpt.wf_RollBack);
                var r = new Core.Exceptions.Result();
                // The message carries the exception text, for example the "User field ... was not
                // found" raised by ReplaceValue.
                r.Add(new Core.Exceptions.Error("Replacing Field Type for DORBEFEN_CONFIG " + e.Message));
                return r;
            }
            return new Core.Exceptions.Result();
        }

        /// <summary>
        /// Overwrites the column in every config row, since the statement has no WHERE clause. A
        /// null value becomes empty, and each single quote is doubled for the SQL literal, so it's
        /// is written as 'it''s'.
        /// </summary>
        private void UpdateValue(string tableName, string Fieldname, string NewValue)
        {
            var qm = new QueryManager();
            qm.CommandText = string.Format("Update \"@DORBEFEN_CONFIG\" set \"U_{0}\"=\'{1}\'", Fieldname, (NewValue ?? string.Empty).Replace("'", "''"));
            qm.Execute(Token);
        }

        /// <summary>
        /// Drops the user field found by table and FieldID and adds a new one with the same name
        /// and description, typed db_Memo with an empty default. A failure in GetByKey, Remove or
        /// Add is raised as an exception, which Run's catch turns into a rollback.
        /// </summary>
        private void ReplaceValue(string Tablename, string FieldName, Int32 FieldID)
        {
            dynamic field = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.oUserFields);
            string originalDescription;
            try
            {
                if (!field.GetByKey(Tablename, FieldID))
                    throw new Exception("User field " + FieldName + " was not found");
                // The description is kept before Remove so that the new field gets the same one.
                originalDescription = field.Description;
                if (field.Remove() != 0)
                    throw new Exception("Removing user field " + FieldName + " failed");
            }
            finally
            {
                // The first object is released here on success or failure, and a fresh oUserFields
                // object is requested for Add.
                Memory.ReleaseComObject(field);
            }

            field = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.oUserFields);
            try
            {
                field.TableName = Tablename;
                field.Type = BoFieldTypes.db_Memo;
                field.DefaultValue = "";
                // Name is the alias without the U_ prefix, and the column created is U_ plus this
                // name, which is the form UpdateValue writes to.
                field.Name = FieldName;
                field.Description = originalDescription;
                if (field.Add() != 0)
                    throw new Exception("Adding user field " + FieldName + " failed");
            }
            finally
            {
                Memory.ReleaseComObject(field);
            }
        }
    }
}
