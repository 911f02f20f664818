/*
 * Retypes nine meter value user fields on @DORBEFEN_OPMS and @DORBEFEN_PMS1 to float measurement
 * fields. Each table and alias pair is first checked in CUFD and skipped when its TypeID reads
 * "B". Otherwise the column change is tried, then retried once after a DI reconnect. Pairs are
 * handled in list order, and the first failure ends the run.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class PMScheduleChangeTypeOfMeterValueFields : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<Tuple<string, string>> tablesFields = new List<Tuple<string, string>>();

            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_OPMS", "StartingValue"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_OPMS", "MeterInterval"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_OPMS", "MeterWarning"));

            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "StartingValue"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "RequiredMeterValue"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "CurrentTriggerValue"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "LastTriggerValue"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "MeterInterval"));
            tablesFields.Add(new Tuple<string, string>("@DORBEFEN_PMS1", "MeterWarning"));

            foreach (var tf in tablesFields)
            {
                string determinationTableIdQueryWhereFieldIds = "";
                string tableSimpleName = "CUFD";
                string fieldIdColumn = "TypeID";
                string[] fieldIdSearchWhereFieldsNames = new string[] { "TableID", "AliasID" };
                object[] fieldIdSearchWhereFieldsValues = new string[] { tf.Item1, tf.Item2 };

                string sqlDetermination = QueryManager.ExecuteSimpleQuery<string>(determinationTableIdQueryWhereFieldIds, tableSimpleName, fieldIdColumn, fieldIdSearchWhereFieldsNames, fieldIdSearchWhereFieldsValues);
                // Any TypeID other than "B" goes on to the change call.
                if (sqlDetermination == "B")
                {
                    continue;
                }

                try
                {

                    bool changeParameters = ColumnOperationsTools.ChangeParameterOfSomeColumn("", tf.Item1, tf.Item2, (int)BoFieldTypes.db_Float, (int)BoFldSubTypes.st_Measurement);
                    // A false return triggers one reconnect and one retry with the same arguments.
                    // Only a second false becomes an exception.
                    if (!changeParameters)
                    {
                        ConnectionHolder.UIDIConnection.ReconnectDI();
                        changeParameters = ColumnOperationsTools.ChangeParameterOfSomeColumn("", tf.Item1, tf.Item2, (int)BoFieldTypes.db_Float, (int)BoFldSubTypes.st_Measurement);
                    }
                    if (!changeParameters)
                        throw new Exception(string.Format("Parameters table {0} of column have been not changed.", tf.Item1));

                }
                catch (Exception er)
                {
                    // The first error returns at once, so later pairs are not attempted and pairs
                    // changed earlier stay changed. The message names only the table, not the
                    // column.
                    Result result = new Result();
                    result.Add(new Error(er.Message));
                    return result;
                }
            }
            return new Result();
        }
    }
}
