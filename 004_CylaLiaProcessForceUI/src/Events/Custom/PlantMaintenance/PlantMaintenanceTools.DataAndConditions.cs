/*
 * Runs SQL through QueryManager and returns one column of each row as strings, with overloads that
 * put quote-doubled values into a format string before running it. GetConditions turns such a list
 * of codes into an OR-joined condition set. MeterReading finds the entry for a form and menu in a
 * dictionary, then either creates a new meter reading or opens the one already linked.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance
{
    partial class PlantMaintenanceTools
    {
        [Log()]
        internal static List<string> GetData(string sql, bool codeField = true)
        {
            var list = new List<string>(1);
            var rs = new QueryManager { CommandText = sql }.Execute("");
            try
            {
                // When there are no rows, an empty list is returned rather than null, and the
                // finally block still disposes the recordset.
                var recordCount = rs.RecordCount;
                if (recordCount == 0)
                    return list;

                for (int i = 0; i < recordCount; i++)
                {
                    // codeField picks the "Code" column, or "DocEntry" when false; the value is
                    // read from the current row, so MoveNext must follow or the same row would
                    // repeat.
                    var codeOrDocEntry = rs.Fields.Item(codeField ? "Code" : "DocEntry").Value;
                    var code = codeOrDocEntry.ToString();
                    list.Add(code);
                    rs.MoveNext();
                }
            }
            finally
            {
                if (rs != null)
                {
                    rs.Dispose();
                }
            }
            return list;
        }

        [Log()]
        internal static List<string> GetData(string sql, string value, bool codeField = true)
        {
            // sql is a format string whose {0} takes the value; for a value a'b and sql "... =
            // '{0}'", the text becomes ... = 'a''b'.
            return GetData(String.Format(sql, EscapeSqlValue(value)), codeField);
        }

        [Log()]
        internal static List<string> GetData(string sql, string value1, string value2, bool codeField = true)
        {
            // Same as the single-value overload, with value1 in {0} and value2 in {1}.
            return GetData(String.Format(sql, EscapeSqlValue(value1), EscapeSqlValue(value2)), codeField);
        }

        private static string EscapeSqlValue(string value)
        {
            // A null value is passed on unchanged rather than escaped.
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        [Log()]
        internal static Conditions GetConditions(List<string> codes, string alias = "Code")
        {
            // Every code gets its own Alias = value condition, joined to the next by OR. The first
            // opens an extra bracket and the last closes one, so three codes give ((Code = a) OR
            // (Code = b) OR (Code = c)). An empty list returns no conditions at all.
            // Made by the client (its conditions class by CLSID, which Mono cannot create).
            var conditions = (Conditions)CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
            int count = codes.Count;
            for (int i = 0; i < count; i++)
            {
                var c = conditions.Add();
                c.BracketOpenNum = 1;
                if (i == 0)
                {
                    c.BracketOpenNum += 1;
                }
                c.Alias = alias;
                c.Operation = BoConditionOperation.co_EQUAL;
                c.CondVal = codes[i];
                c.BracketCloseNum = 1;
                if (i == count - 1)
                {
                    c.BracketCloseNum += 1;
                }
                else
                {
                    // Only non-last conditions get an OR, so nothing follows the final one.
                    c.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return conditions;
        }

        [Log()]
        internal static void MeterReading(Form form, string menuUID, Dictionary<string, MeterReadingData> meterReadingsData)
        {
            // The key joins the form's UniqueID and the menu UID with an underscore, so form X and
            // menu Y give X_Y.
            string uid = string.Format("{0}_{1}", form.UniqueID, menuUID);
            // A null dictionary or a missing key leaves the call doing nothing.
            if (meterReadingsData != null && meterReadingsData.ContainsKey(uid))
            {
                var md = meterReadingsData[uid];
                // A reading is created when none is linked yet or the linked one is canceled;
                // otherwise the existing reading is opened.
                if (string.IsNullOrWhiteSpace(md.ReadingDocEntry) || md.MeterReadingStatus == MeterReadingStatus.Canceled)
                {
                    CreateMeterReading(md);
                }
                else
                {
                    OpenMeterReading(md);
                }
            }

        }
    }
}
