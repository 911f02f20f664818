using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using Serials = CylaLia.ProcessForce.API.Generators.SerialNumberGenerator.SerialNumberGenerator;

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
