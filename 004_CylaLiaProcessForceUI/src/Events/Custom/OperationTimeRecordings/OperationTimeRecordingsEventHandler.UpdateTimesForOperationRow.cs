/*
 * Reads the recorded time windows of one operation row from a user table and returns them keyed by
 * recording time type. This partial of the event handler runs one parameterized query filtered by
 * document entry and line number. It then passes each stage's start and end date and time fields
 * to GetDate to build start/end tuples.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    #region Events
    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Returns four entries, one each for Queue, Run, Stock and Setup. Each value holds the
        /// start as Item1 and the end as Item2.
        /// </summary>
        private Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>> UpdateTimesForOperationRow(int morDocEntry, int lineNum)
        {
            Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>> result = new Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>>();

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_MOR16";
            qm.SetSimpleResultFields(new[] {
                    "U_RunStartDate","U_RunStartTime","U_RunEndDate" ,"U_RunEndTime"
                    ,"U_QueueStartDate","U_QueueStartTime","U_QueueEndDate" ,"U_QueueEndTime"
                    ,"U_SetupStartDate","U_SetupStartTime","U_SetupEndDate" ,"U_SetupEndTime"
                    ,"U_StockStartDate","U_StockStartTime","U_StockEndDate","U_StockEndTime"
            });
            // The two where fields are followed by the morDocEntry and lineNum values passed to
            // ExecuteSimpleParameters below.
            qm.SetSimpleWhereFields("DocEntry", "U_LineNum");

            using (var recordSet = qm.ExecuteSimpleParameters("", morDocEntry, lineNum))
            {
                // Only the first matching row is read. Any further rows for the same document
                // entry and line number are ignored.
                recordSet.MoveFirst();
                // Dictionary.Add throws if a key already exists, so each recording type must be
                // added exactly once.
                result.Add(RecordingTimeType.Queue, new Tuple<DateTime, DateTime>(GetDate(recordSet.Fields.Item("U_QueueStartDate").Value,
                                                         recordSet.Fields.Item("U_QueueStartTime").Value),
                                            GetDate(recordSet.Fields.Item("U_QueueEndDate").Value,
                                                   recordSet.Fields.Item("U_QueueEndTime").Value)));



                result.Add(RecordingTimeType.Run, new Tuple<DateTime, DateTime>(GetDate(recordSet.Fields.Item("U_RunStartDate").Value,
                                                         recordSet.Fields.Item("U_RunStartTime").Value),
                                            GetDate(recordSet.Fields.Item("U_RunEndDate").Value,
                                                   recordSet.Fields.Item("U_RunEndTime").Value)));


                result.Add(RecordingTimeType.Stock, new Tuple<DateTime, DateTime>(GetDate(recordSet.Fields.Item("U_StockStartDate").Value,
                                                         recordSet.Fields.Item("U_StockStartTime").Value),
                                            GetDate(recordSet.Fields.Item("U_StockEndDate").Value,
                                                   recordSet.Fields.Item("U_StockEndTime").Value)));

                result.Add(RecordingTimeType.Setup, new Tuple<DateTime, DateTime>(GetDate(recordSet.Fields.Item("U_SetupStartDate").Value,
                                                         recordSet.Fields.Item("U_SetupStartTime").Value),
                                            GetDate(recordSet.Fields.Item("U_SetupEndDate").Value,
                                                   recordSet.Fields.Item("U_SetupEndTime").Value)));

                // Returning inside the using block disposes the record set after the dictionary is
                // filled. The tuples hold DateTime values, so they do not depend on the disposed
                // record set.
                return result;
            }
        }
    }
    #endregion
}
