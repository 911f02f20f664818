using System;
using System.Globalization;
using CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using BatchTemplateBean = CylaLia.ProcessForce.API.Documents.BatchTemplate.BatchTemplate;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using Serials = CylaLia.ProcessForce.API.Generators.SerialNumberGenerator.SerialNumberGenerator;

namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// Batch numbers of an item from the batch template its item details name (U_BtchTmpl): the batch
    /// number (U_Template, U_DateFormat, U_Counter) and the supplier's number (U_SuppTemplate,
    /// U_SuppDateFormat, U_SuppCounter), with the placeholders of BatchTemplateMembers, as the serial
    /// generator fills its serial template. A new batch takes the general settings' default batch and QC
    /// status (U_SapDfBS/U_SapDfQCS for the client's documents, U_PFDfBS/U_PFDfQCS for the add-on's, as
    /// the batch number setup screen reads them) and the item's default origin (U_DftOrigin).
    /// Judgement: the batch's dates (expiry and its time, consume by, inspection, warnings, best before)
    /// are left unset (DateTime.MinValue, which the callers write as an empty
    /// cell): no file gives how they follow from the item's shelf life, warning and inspection settings.
    /// </summary>
    public static partial class BatchNumberGenerator
    {
        /// <summary>
        /// One batch of a document line (the client's batch generation of a document's lines; with
        /// sapDocument false, a pick receipt's line, whose base order's and own numbers fill the order
        /// reference placeholders).
        /// </summary>
        public static BatchNumberGeneratedResults GenerateBatch(string token, string itemCode, string classification, string revision, string revisionDescription,
            bool sapDocument = true, string baseDocNum = "", string selDocNum = "")
        {
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                throw new BatchTemplateNotFoundException(itemCode);
            }
            int counter = SerialNumberGenerator.SerialNumberGenerator.Counter(template, "U_Counter");
            int supplierCounter = SerialNumberGenerator.SerialNumberGenerator.Counter(template, "U_SuppCounter");
            int counterUsed = 0, supplierCounterUsed = 0;
            var result = GetBatchSettings(token, itemCode, classification, sapDocument, 0, 0);
            result.Revision = revision;
            result.DistNumber = SerialNumberGenerator.SerialNumberGenerator.Fill(template, "U_Template", "U_DateFormat", ref counter, ref counterUsed, itemCode, classification, baseDocNum, selDocNum);
            result.SuppNumber = SerialNumberGenerator.SerialNumberGenerator.Fill(template, "U_SuppTemplate", "U_SuppDateFormat", ref supplierCounter, ref supplierCounterUsed, itemCode, classification, baseDocNum, selDocNum);
            result.RevisionDscription = revisionDescription;
            if (counterUsed > 0 || supplierCounterUsed > 0)
            {
                template.FieldDictionary["U_Counter"].Value = counter;
                template.FieldDictionary["U_SuppCounter"].Value = supplierCounter;
                if (template.Update() != 0)
                {
                    throw new InvalidOperationException(template.ErrorDescription);
                }
            }
            return result;
        }

        /// <summary>
        /// The values a new batch of the item takes without its numbers: statuses (of the client's
        /// documents or of the add-on's) and origin.
        /// </summary>
        // A judgement: no file tells what the classification and the two document entries (the base
        // manufacturing order's and the pick receipt's) change; they change none of the values.
        public static BatchNumberGeneratedResults GetBatchSettings(string token, string itemCode, string classification, bool sapDocument, int baseEntry, int docEntry)
        {
            var result = new BatchNumberGeneratedResults();
            using (var records = Queries.Query.SystemQueries.GetGlobalBatchSettings(token, string.Empty))
            {
                string status = Convert.ToString(records.Fields.Item(sapDocument ? "U_SapDfBS" : "U_PFDfBS").Value);
                result.StatusStr = string.IsNullOrWhiteSpace(status) ? string.Empty
                    : BatchStatusConverter.Convert(BatchStatusConverter.Convert(status)).ToString(CultureInfo.InvariantCulture);
                result.QCStatusStr = Convert.ToString(records.Fields.Item(sapDocument ? "U_SapDfQCS" : "U_PFDfQCS").Value);
                result.Status = status;
                result.QCStatus = result.QCStatusStr;
            }
            var itemDetails = new ItemDetails(token ?? string.Empty);
            if (itemDetails.GetByItemCode(itemCode))
            {
                result.Origin = Convert.ToString(itemDetails.FieldDictionary["U_DftOrigin"].Value) ?? string.Empty;
            }
            return result;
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
    }

    /// <summary>One generated batch as its callers write it into a batch row (the client's batch matrix, a pick receipt's picked line).</summary>
    public class BatchNumberGeneratedResults
    {
        public string DistNumber { get; set; }
        public string SuppNumber { get; set; }
        /// <summary>The client's status value ("0") of the batch status combo.</summary>
        public string StatusStr { get; set; }
        public string QCStatusStr { get; set; }
        /// <summary>The add-on's one-letter batch status and QC status codes, as a pick receipt's picked line keeps them.</summary>
        public string Status { get; set; }
        public string QCStatus { get; set; }
        public string Revision { get; set; }
        public string RevisionDscription { get; set; }
        public string Origin { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime ManufacturingDate { get; set; }
        public DateTime AdmissionDate { get; set; }
        public DateTime ExpiryTime { get; set; }
        public DateTime ConsumeDate { get; set; }
        public DateTime InspectionDate { get; set; }
        public DateTime LastInspectionDate { get; set; }
        public DateTime NextInspectionDate { get; set; }
        public DateTime WarningConsumeDate { get; set; }
        public DateTime WarningExpiryDate { get; set; }
        public DateTime BestBeforeDate { get; set; }
    }

    /// <summary>The batch's classification is not found (the pick receipt's generation skips the line).</summary>
    public class BatchGenaratorClassificationNotFoundException : Exception
    {
    }

    /// <summary>The serial template lacks a setting its generation needs.</summary>
    public class SerialGeneratorTemplateDoesntFillSettingsOptionException : Exception
    {
    }

    /// <summary>The item has no batch template to number its batches from.</summary>
    public class BatchTemplateNotFoundException : Exception
    {
        public BatchTemplateNotFoundException(string itemCode) : base("No batch template for the item " + itemCode + ".")
        {
        }
    }
}

namespace CylaLia.ProcessForce.API.Generators
{
    public static partial class BatchNumberGenerator
    {
        /// <summary>
        /// The batch generator screen's batches: <paramref name="count"/> batches of the item, as GenerateBatch makes
        /// one; the outs are how far the batch number's and the supplier number's counters moved (what
        /// RollbackBatchCounters takes back).
        /// </summary>
        public static List<BatchNumberGeneratedResults> GenerateBatches(string token, string itemCode, string classification, string revision, string revisionDescription,
            int count, out int counterUsed, out int supplierCounterUsed, bool sapDocument = true, string baseDocNum = "", string selDocNum = "")
        {
            counterUsed = supplierCounterUsed = 0;
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                throw new BatchTemplateNotFoundException(itemCode);
            }
            int counter = Serials.Counter(template, "U_Counter");
            int supplierCounter = Serials.Counter(template, "U_SuppCounter");
            var results = new List<BatchNumberGeneratedResults>();
            for (int i = 0; i < count; i++)
            {
                var result = GetBatchSettings(token, itemCode, classification, sapDocument, 0, 0);
                result.Revision = revision;
                result.RevisionDscription = revisionDescription;
                result.DistNumber = Serials.Fill(template, "U_Template", "U_DateFormat", ref counter, ref counterUsed, itemCode, classification, baseDocNum, selDocNum);
                result.SuppNumber = Serials.Fill(template, "U_SuppTemplate", "U_SuppDateFormat", ref supplierCounter, ref supplierCounterUsed, itemCode, classification, baseDocNum, selDocNum);
                results.Add(result);
            }
            if (counterUsed > 0 || supplierCounterUsed > 0)
            {
                SaveCounters(template, counter, supplierCounter);
            }
            return results;
        }

        /// <summary>Takes the counters of the item's batch template back by the numbers given (batches not used).</summary>
        public static void RollbackBatchCounters(string token, string itemCode, int counterBack, int supplierCounterBack)
        {
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                return;
            }
            SaveCounters(template, Serials.Counter(template, "U_Counter") - Math.Max(counterBack, 0), Serials.Counter(template, "U_SuppCounter") - Math.Max(supplierCounterBack, 0));
        }

        /// <summary>
        /// Whether a pick receipt already picked a batch of the item and revision for the manufacturing
        /// order of the number given (a picked line of a receipt line based on that order); never for no order.
        /// </summary>
        public static bool CheckIfThereIsMORBatchNumber(string token, string morDocNum, string itemCode, string revision)
        {
            int docNum;
            if (!int.TryParse(morDocNum, out docNum))
            {
                return false;
            }
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT COUNT(*) AS \"Count\" FROM \"@DORBEFEN_PRE2\" T0 " +
                    "INNER JOIN \"@DORBEFEN_PRE1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"LineId\" = T0.\"U_ReqItmLn\" " +
                    "INNER JOIN \"@DORBEFEN_OMOR\" T2 ON T2.\"DocEntry\" = T1.\"U_BaseEntry\" " +
                    "WHERE T2.\"DocNum\" = @p0 AND T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_Revision\", '') = @p2 AND COALESCE(T0.\"U_BnDistNumber\", '') <> ''",
                    docNum, itemCode, revision ?? string.Empty);
                return Convert.ToInt32(rs.Fields.Item("Count").Value) > 0;
            }
        }

        private static void SaveCounters(Documents.BatchTemplate.BatchTemplate template, int counter, int supplierCounter)
        {
            template.FieldDictionary["U_Counter"].Value = counter;
            template.FieldDictionary["U_SuppCounter"].Value = supplierCounter;
            if (template.Update() != 0)
            {
                throw new InvalidOperationException(template.ErrorDescription);
            }
        }
    }
}
