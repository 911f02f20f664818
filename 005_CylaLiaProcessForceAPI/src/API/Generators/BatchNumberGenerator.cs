using System;
using System.Globalization;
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
