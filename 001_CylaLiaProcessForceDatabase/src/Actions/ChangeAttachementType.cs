/*
 * Walks a fixed list of user tables, each paired with a path column and a file-name column. For
 * each table whose path column does not have TypeID 'A' in CUFD, it changes that column's
 * parameters and then fills U_FullPath with the path, a backslash and the file name. The column
 * change is tried twice, with a DI reconnect between the tries, and a second failure is thrown as
 * an exception. Tables are handled in list order. The first exception stops the loop and returns a
 * Result holding that error, while tables earlier in the list keep their changes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class ChangeAttachementType : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<Tuple<string, string, string>> list = new List<Tuple<string, string, string>>();
            list.Add(new Tuple<string, string, string>("@DORBEFEN_QCT7", "Path", "FileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_NTR3", "Path", "FileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_TCL5", "Path", "FileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_CPL4", "Path", "FileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_SSC1", "Path", "FileName"));
            // The BOM7, ABT6, MOR19 and IDT2 tables use AttPath/AttFileName instead of
            // Path/FileName. Item2 and Item3 are also the column suffixes in the update below.
            list.Add(new Tuple<string, string, string>("@DORBEFEN_BOM7", "AttPath", "AttFileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_ABT6", "AttPath", "AttFileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_MOR19", "AttPath", "AttFileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_RSC9", "Path", "FileName"));
            list.Add(new Tuple<string, string, string>("@DORBEFEN_IDT2", "AttPath", "AttFileName"));
            foreach (var item in list)
            {
                // Reads CUFD.TypeID for the row whose TableID and AliasID match the table and its
                // path alias; only the path column is checked, not the file-name column.
                string str = QueryManager.ExecuteSimpleQuery<string>("", "CUFD", "TypeID", new string[2]
                {
                    "TableID",
                    "AliasID"
                }, new string[2]
               {
                    item.Item1,
                    item.Item2
               });
                // Tables whose path column already reports TypeID 'A' are skipped entirely, and
                // that includes the U_FullPath update.
                if (!(str == "A"))
                {
                    try
                    {
                        bool columnChanged = ColumnOperationsTools.ChangeParameterOfSomeColumn("", item.Item1, item.Item2, 0, 0, 250, 250);
                        if (!columnChanged)
                        {
                            // A failed change is retried once after ReconnectDI; a second false
                            // result is turned into an exception below.
                            CylaLia.Core.Connection.ConnectionHolder.UIDIConnection.ReconnectDI();
                            columnChanged = ColumnOperationsTools.ChangeParameterOfSomeColumn("", item.Item1, item.Item2, 0, 0, 250, 250);
                        }
                        if (!columnChanged)
                            throw new Exception(string.Format("Parameters table {0} of column have been not changed.", item.Item1));
                        // Item2 and Item3 lack the U_ prefix. For @DORBEFEN_QCT7 this yields
                        // update "@DORBEFEN_QCT7" set "U_FullPath" = concat(concat("U_Path", '\'),
                        // "U_FileName"), where the C# "\\" becomes a single backslash in SQL.
                        string queryFormat = "update \"{0}\" set \"U_FullPath\" = concat(concat(\"U_{1}\", '\\'), \"U_{2}\")";
                        // A DI Recordset runs the update, and the finally below releases it even
                        // when DoQuery throws.
                        dynamic obj = CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                        try
                        {
                            string query = string.Format(queryFormat, item.Item1, item.Item2, item.Item3);
                            obj.DoQuery(query);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(obj);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception, whether from the column change or the update, ends the
                        // whole action here, so later tables in the list are not processed.
                        Result result = new Result();
                        result.Add(new CylaLia.Core.Exceptions.Error(ex.Message));
                        return result;
                    }
                }
            }
            return new Result();
        }
    }
}
