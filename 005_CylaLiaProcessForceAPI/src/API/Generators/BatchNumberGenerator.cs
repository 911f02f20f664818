using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using BatchTemplateBean = CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// Batch numbers of an item from the batch template its item details name (U_BtchTmpl): the batch
    /// number (U_Template, U_DateFormat, U_Counter) and the supplier's number (U_SuppTemplate,
    /// U_SuppDateFormat, U_SuppCounter), with the placeholders of BatchTemplateMembers, as the serial
    /// generator fills its serial template. A new batch takes the general settings' default batch and QC
    /// status (U_SapDfBS/U_SapDfQCS for the client's documents, U_PFDfBS/U_PFDfQCS for the add-on's, as
    /// the batch number setup screen reads them) and the item's default origin (U_DftOrigin).
    /// Judgement: the batch's dates (expiry and its time, consume by, inspection, warnings, best before,
    /// manufacturing, admission) are left unset (DateTime.MinValue, which the callers write as an empty
    /// cell): no file gives how they follow from the item's shelf life, warning and inspection settings.
    /// </summary>
    public static class BatchNumberGenerator
    {
        /// <summary>
        /// Generates <paramref name="count"/> batches; the outs are how far the batch number's and the
        /// supplier number's counters moved (what RollbackBatchCounters takes back). The manufacturing
        /// order's and the pick receipt's numbers fill the order reference placeholders.
        /// </summary>
        public static List<BatchNumberGeneratedResults> GenerateBatches(string token, string itemCode, string classification, string revision,
            string revisionDescription, int count, out int counterUsed, out int supplierCounterUsed, bool sapDocument, string morNumber, string pickNumber)
        {
            counterUsed = supplierCounterUsed = 0;
            var results = new List<BatchNumberGeneratedResults>();
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                throw new BatchTemplateNotFoundException(itemCode);
            }
            int counter = Counter(template, "U_Counter");
            int supplierCounter = Counter(template, "U_SuppCounter");
            for (int i = 0; i < count; i++)
            {
                var result = GetBatchSettings(token, itemCode, classification, sapDocument, 0, 0);
                result.Revision = revision;
                result.DistNumber = Fill(template, "U_Template", "U_DateFormat", ref counter, ref counterUsed, itemCode, classification, morNumber, pickNumber);
                result.SuppNumber = Fill(template, "U_SuppTemplate", "U_SuppDateFormat", ref supplierCounter, ref supplierCounterUsed, itemCode, classification, morNumber, pickNumber);
                result.RevisionDscription = revisionDescription;
                results.Add(result);
            }
            if (counterUsed > 0 || supplierCounterUsed > 0)
            {
                SaveCounters(template, counter, supplierCounter);
            }
            return results;
        }

        /// <summary>One batch of a document line (the client's batch generation of a document's lines).</summary>
        public static BatchNumberGeneratedResults GenerateBatch(string token, string itemCode, string classification, string revision, string revisionDescription)
        {
            int counterUsed, supplierCounterUsed;
            return GenerateBatches(token, itemCode, classification, revision, revisionDescription, 1, out counterUsed, out supplierCounterUsed, true, string.Empty, string.Empty)[0];
        }

        /// <summary>
        /// The values a new batch of the item takes without its numbers: statuses (of the client's
        /// documents or of the add-on's) and origin. The classification and the two document entries
        /// (the base manufacturing order's and the pick receipt's) change none of them.
        /// </summary>
        public static BatchNumberGeneratedResults GetBatchSettings(string token, string itemCode, string classification, bool sapDocument, int baseEntry, int docEntry)
        {
            var result = new BatchNumberGeneratedResults();
            using (var records = Queries.Query.SystemQueries.GetGlobalBatchSettings(token, string.Empty))
            {
                string status = Convert.ToString(records.Fields.Item(sapDocument ? "U_SapDfBS" : "U_PFDfBS").Value);
                result.Status = status;
                result.StatusStr = string.IsNullOrWhiteSpace(status) ? string.Empty
                    : BatchStatusConverter.Convert(BatchStatusConverter.Convert(status)).ToString(CultureInfo.InvariantCulture);
                result.QCStatus = result.QCStatusStr = Convert.ToString(records.Fields.Item(sapDocument ? "U_SapDfQCS" : "U_PFDfQCS").Value);
            }
            var itemDetails = new ItemDetails(token ?? string.Empty);
            if (itemDetails.GetByItemCode(itemCode))
            {
                result.Origin = Convert.ToString(itemDetails.FieldDictionary["U_DftOrigin"].Value) ?? string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Whether a batch of the manufacturing order's (its number, DocNum) item and revision is already
        /// recorded: the additional batch details made by that order (U_MnfDocEntry).
        /// </summary>
        public static bool CheckIfThereIsMORBatchNumber(string token, string morNumber, string itemCode, string revision)
        {
            if (string.IsNullOrEmpty(morNumber))
            {
                return false;
            }
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_OABT\" T0 INNER JOIN \"@DORBEFEN_OMOR\" T1 ON T1.\"DocEntry\" = T0.\"U_MnfDocEntry\" " +
                    "WHERE CAST(T1.\"DocNum\" AS VARCHAR(20)) = @p0 AND T0.\"U_ItemCode\" = @p1 AND IFNULL(T0.\"U_Revision\", '') = @p2",
                    morNumber, itemCode, revision ?? string.Empty);
                return Convert.ToInt32(rs.Fields.Item(0).Value) > 0;
            }
        }

        /// <summary>Takes the counters of the item's batch template back by the numbers given (batches not used).</summary>
        public static void RollbackBatchCounters(string token, string itemCode, int counterBack, int supplierCounterBack)
        {
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                return;
            }
            SaveCounters(template, Counter(template, "U_Counter") - Math.Max(counterBack, 0), Counter(template, "U_SuppCounter") - Math.Max(supplierCounterBack, 0));
        }

        private static BatchTemplateBean GetTemplate(string token, string itemCode)
        {
            var itemDetails = new ItemDetails(token ?? string.Empty);
            if (!itemDetails.GetByItemCode(itemCode))
            {
                return null;
            }
            string code = Convert.ToString(itemDetails.FieldDictionary["U_BtchTmpl"].Value);
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }
            var template = new BatchTemplateBean(token ?? string.Empty);
            return template.GetByKey(code.Trim()) == 0 ? template : null;
        }

        private static int Counter(BatchTemplateBean template, string field)
        {
            return Convert.ToInt32(template.FieldDictionary[field].Value ?? 0, CultureInfo.InvariantCulture);
        }

        private static string Fill(BatchTemplateBean template, string templateField, string dateFormatField, ref int counter, ref int used,
            string itemCode, string classification, string morNumber, string pickNumber)
        {
            string text = Convert.ToString(template.FieldDictionary[templateField].Value) ?? string.Empty;
            if (text.Contains(BatchTemplateMembers.Counter))
            {
                counter++;
                used++;
                text = text.Replace(BatchTemplateMembers.Counter, counter.ToString(CultureInfo.InvariantCulture));
            }
            if (text.Contains(BatchTemplateMembers.Date))
            {
                string format = Convert.ToString(template.FieldDictionary[dateFormatField].Value) ?? string.Empty;
                text = text.Replace(BatchTemplateMembers.Date, DateTime.Today.ToString(format.Trim(), CultureInfo.InvariantCulture));
            }
            return text.Replace(BatchTemplateMembers.ItemCode, itemCode ?? string.Empty)
                .Replace(BatchTemplateMembers.Classification, classification ?? string.Empty)
                .Replace(BatchTemplateMembers.ManufacturingOrderReferenceDocNum, morNumber ?? string.Empty)
                .Replace(BatchTemplateMembers.ProductionInstructionCardReferenceDocNum, pickNumber ?? string.Empty);
        }

        private static void SaveCounters(BatchTemplateBean template, int counter, int supplierCounter)
        {
            template.FieldDictionary["U_Counter"].Value = counter;
            template.FieldDictionary["U_SuppCounter"].Value = supplierCounter;
            if (template.Update() != 0)
            {
                throw new InvalidOperationException(template.ErrorDescription);
            }
        }
    }

    /// <summary>One generated batch as its callers write it into a batch row (the client's batch matrix, a pick receipt's picked line).</summary>
    public class BatchNumberGeneratedResults
    {
        public string DistNumber { get; set; }
        public string SuppNumber { get; set; }
        /// <summary>The add-on's status code ("R") and the client's status value ("0") of the batch status combo.</summary>
        public string Status { get; set; }
        public string StatusStr { get; set; }
        public string QCStatus { get; set; }
        public string QCStatusStr { get; set; }
        public string Revision { get; set; }
        public string RevisionDscription { get; set; }
        public string Origin { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime ConsumeDate { get; set; }
        public DateTime InspectionDate { get; set; }
        public DateTime LastInspectionDate { get; set; }
        public DateTime NextInspectionDate { get; set; }
        public DateTime WarningConsumeDate { get; set; }
        public DateTime WarningExpiryDate { get; set; }
        public DateTime BestBeforeDate { get; set; }
        public DateTime ManufacturingDate { get; set; }
        public DateTime AdmissionDate { get; set; }
    }

    /// <summary>The item has no batch template to number its batches from.</summary>
    public class BatchTemplateNotFoundException : Exception
    {
        public BatchTemplateNotFoundException(string itemCode) : base("No batch template for the item " + itemCode + ".")
        {
        }
    }
}
