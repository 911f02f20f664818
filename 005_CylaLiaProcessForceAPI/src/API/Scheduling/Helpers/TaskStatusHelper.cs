using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Scheduling.Helpers
{
    /// <summary>
    /// What the operation time recordings (DORBEFEN_OTR1) say about one resource line of a
    /// manufacturing order: the quantity receipted on it, whether time was booked and whether a
    /// recording closed the task.
    /// </summary>
    public class TaskStatusHelper
    {
        public int DocEntry { get; set; }

        /// <summary>The order's resource line the recordings refer to (U_BaseLineNum).</summary>
        public int LineNum { get; set; }

        public string RscCode { get; set; }

        public double ReceiptedQuantity { get; set; }

        /// <summary>Whether any time was recorded on the line.</summary>
        public bool Started { get; set; }

        /// <summary>Whether a recording closed the task (U_CloseTask = Y).</summary>
        public bool Closed { get; set; }

        /// <summary>The recordings' state of every resource line of the given orders that has recordings.</summary>
        public static List<TaskStatusHelper> GetTaskStatusForMors(string token, IEnumerable<int> docEntries)
        {
            var result = new List<TaskStatusHelper>();
            List<int> entries = docEntries.Distinct().ToList();
            if (entries.Count == 0)
            {
                return result;
            }
            string parameters = string.Join(", ", entries.Select((d, i) => "@p" + (i + 1)));
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery(
                    "SELECT T0.\"U_BaseEntry\", T0.\"U_BaseLineNum\", T0.\"U_RscCode\", " +
                    "CAST(SUM(COALESCE(T0.\"U_ReceiptedQty\", 0)) AS FLOAT) AS \"ReceiptedQty\", " +
                    "MAX(CASE WHEN T0.\"U_CloseTask\" = @p0 THEN 1 ELSE 0 END) AS \"Closed\" " +
                    "FROM \"@DORBEFEN_OTR1\" T0 WHERE T0.\"U_BaseEntry\" IN (" + parameters + ") " +
                    "GROUP BY T0.\"U_BaseEntry\", T0.\"U_BaseLineNum\", T0.\"U_RscCode\"",
                    new object[] { "Y" }.Concat(entries.Cast<object>()).ToArray());
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new TaskStatusHelper
                    {
                        DocEntry = System.Convert.ToInt32(rs.Fields.Item("U_BaseEntry").Value),
                        LineNum = System.Convert.ToInt32(rs.Fields.Item("U_BaseLineNum").Value),
                        RscCode = rs.Fields.Item("U_RscCode").Value,
                        ReceiptedQuantity = System.Convert.ToDouble(rs.Fields.Item("ReceiptedQty").Value),
                        Started = true,
                        Closed = System.Convert.ToInt32(rs.Fields.Item("Closed").Value) == 1
                    });
                    rs.MoveNext();
                }
            }
            return result;
        }

        /// <summary>The recordings' state of one order (its first recorded resource line; an empty state when it has none).</summary>
        public static TaskStatusHelper MakeTaskStatusObjectFromSingleMOR(string token, Documents.ManufacturingOrder.IManufacturingOrder mor)
        {
            return GetTaskStatusForMors(token, new[] { mor.DocEntry }).FirstOrDefault() ?? new TaskStatusHelper { DocEntry = mor.DocEntry };
        }
    }
}
