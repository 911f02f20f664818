/*
 * Passes when every user-defined field on the pick receipt's picked-items table (@DORBEFEN_PRE2)
 * has a field with the same name, type and length in either @DORBEFEN_OABT or OBTN. Field names
 * come from the document objects' UDF collections and become a quoted SQL IN list. GetUDFs reads
 * each field's alias, type and edit size from CUFD for one table. On failure, all three field
 * lists are added to the result details, and any exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.DI.Database;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.FunctionalityBlocks.BatchSplitReversalAdditionalBatches;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    [Log]
    public class CheckBatchUDFTest : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            try
            {
                TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_UDFBatchTest"), TestType.Information, "https://wiki.example/display/PF100EN/Working+with+User-Defined+Fields");

                // These documents are created only to read their UDF name lists.
                IPickReceipt pickReiceipt = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt);
                IAdditionalBatchDetails abd = UdoFactoryClass.CreateDocument("", ObjectTypes.AdditionalBatchDetails);

                var pickReceiptUDFs = new List<UDFItem>();
                var abdUDFs = new List<UDFItem>();
                var batchSplitReversalUDFs = new List<UDFItem>();

                string pickReceiptUDFList = string.Empty;
                string abdUDFList = string.Empty;

                // Each name loses its first two characters and has single quotes doubled, so
                // "U_Size" becomes 'Size'. A name shorter than two characters makes Remove throw.
                pickReceiptUDFList = string.Join(", ", pickReiceipt.PickedItems.UDFItems.getUDFNames().Select(item => "'" + item.Remove(0, 2).Replace("'", "''") + "'"));
                abdUDFList = string.Join(", ", abd.UDFItems.getUDFNames().Select(item => "'" + item.Remove(0, 2).Replace("'", "''") + "'"));

                // An empty list skips the query and leaves the list empty. With no pick receipt
                // fields the loop never runs, so the test passes.
                if (!string.IsNullOrEmpty(pickReceiptUDFList))
                {
                    pickReceiptUDFs = GetUDFs("@DORBEFEN_PRE2", pickReceiptUDFList);
                }
                if (!string.IsNullOrEmpty(abdUDFList))
                {
                    abdUDFs = GetUDFs("@DORBEFEN_OABT", abdUDFList);
                }
                // A null field list makes GetUDFs read every field defined for OBTN.
                batchSplitReversalUDFs = GetUDFs("OBTN", null);

                TestData.Passed = true;
                // A field is accepted if either table has an exact name, type and length match.
                // The first unmatched field fails the test and stops the loop.
                foreach (var udfItem in pickReceiptUDFs)
                {
                    if (!abdUDFs.Any(u => u.Name == udfItem.Name && u.Type == udfItem.Type && u.Length == udfItem.Length)
                       && !batchSplitReversalUDFs.Any(u => u.Name == udfItem.Name && u.Type == udfItem.Type && u.Length == udfItem.Length))
                    {
                        TestData.Passed = false;
                        break;
                    }
                }
                // The details list the full field sets of all three tables, not only the unmatched
                // field.
                if (!TestData.Passed)
                {
                    TestData.AdditionalInformation.Add("@DORBEFEN_PRE2 - " + string.Join(", ", pickReceiptUDFs.Select(item => string.Format("({0}, {1}, {2})", item.Name, item.Type, item.Length))) + "\n");
                    TestData.AdditionalInformation.Add("@DORBEFEN_OABT - " + string.Join(", ", abdUDFs.Select(item => string.Format("({0}, {1}, {2})", item.Name, item.Type, item.Length))) + "\n");
                    TestData.AdditionalInformation.Add("OBTN - " + string.Join(", ", batchSplitReversalUDFs.Select(item => string.Format("({0}, {1}, {2})", item.Name, item.Type, item.Length))));
                }
                return TestData;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns an empty list for an empty table name. The table name is quote-escaped here, but
        /// fieldList goes into the SQL verbatim, so callers must pass it already quoted and
        /// escaped.
        /// </summary>
        private List<UDFItem> GetUDFs(string tableName, string fieldList)
        {
            var udfList = new List<UDFItem>();
            if (string.IsNullOrEmpty(tableName))
                return udfList;

            var qry = new QueryManager();

            if (string.IsNullOrEmpty(fieldList))
                qry.CommandText = "SELECT t0.\"AliasID\", t0.\"TypeID\", t0.\"EditSize\" FROM \"CUFD\" t0 WHERE t0.\"TableID\" = '" + tableName.Replace("'", "''") + "'";
            else
                qry.CommandText = "SELECT t0.\"AliasID\", t0.\"TypeID\", t0.\"EditSize\" FROM \"CUFD\" t0 WHERE t0.\"TableID\" = '" + tableName.Replace("'", "''") + "' AND t0.\"AliasID\" in (" + fieldList + ")";

            using (var rs = qry.Execute(""))
            {
                // Reads exactly RecordCount rows, calling MoveNext after each one.
                for (var i = 0; i < rs.RecordCount; i++)
                {
                    UDFItem udfItem = new UDFItem();
                    udfItem.Name = rs.Fields.Item("AliasID").Value.ToString();
                    udfItem.Type = rs.Fields.Item("TypeID").Value.ToString();
                    udfItem.Length = Convert.ToInt32(rs.Fields.Item("EditSize").Value);

                    udfList.Add(udfItem);
                    rs.MoveNext();
                }
            }
            return udfList;
        }
    }

    /// <summary>
    /// This value type is compared field by field in Run rather than by equality.
    /// </summary>
    public struct UDFItem
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public int Length { get; set; }
    }
}
