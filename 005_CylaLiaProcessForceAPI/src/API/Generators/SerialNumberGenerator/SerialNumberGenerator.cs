using System;
using System.Collections.Generic;
using System.Globalization;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using SerialTemplateBean = CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate;

namespace CylaLia.ProcessForce.API.Generators.SerialNumberGenerator
{
    /// <summary>
    /// Serial numbers of an item from the serial template its item details name (U_SrlTmpl): the
    /// serial number (U_DistTempl), the manufacturer's serial number (U_MnfTempl) and the lot number
    /// (U_LotTempl), each with the placeholders the batch template uses (BatchTemplateMembers) and its
    /// own date format and counter. A template holding the counter placeholder takes the next value of
    /// its counter for each serial; the counters are saved on the template.
    /// </summary>
    public static class SerialNumberGenerator
    {
        /// <summary>
        /// Generates <paramref name="quantity"/> serials; the outs are how far the serial number's,
        /// the manufacturer's serial number's and the lot number's counters moved (what
        /// RollbackSerialCounters takes back). The document numbers fill the order reference placeholders.
        /// </summary>
        public static List<SerialInformation> GenerateSerials(string token, string itemCode, string classification, int quantity,
            out int serialCounterUsed, out int manufacturingCounterUsed, out int lotCounterUsed, string baseDocNum = "", string selDocNum = "")
        {
            serialCounterUsed = manufacturingCounterUsed = lotCounterUsed = 0;
            var serials = new List<SerialInformation>();
            var template = GetTemplate(token, itemCode);
            if (template == null || quantity <= 0)
            {
                return serials;
            }
            int distCounter = Counter(template, "U_DistCntr");
            int mnfCounter = Counter(template, "U_MnfCntr");
            int lotCounter = Counter(template, "U_LotCntr");
            for (int i = 0; i < quantity; i++)
            {
                serials.Add(new SerialInformation
                {
                    SerialNumber = Fill(template, "U_DistTempl", "U_DistDtFr", ref distCounter, ref serialCounterUsed, itemCode, classification, baseDocNum, selDocNum),
                    ManufacturingSerialNumber = Fill(template, "U_MnfTempl", "U_MnfDtFr", ref mnfCounter, ref manufacturingCounterUsed, itemCode, classification, baseDocNum, selDocNum),
                    LotNumber = Fill(template, "U_LotTempl", "U_LotDtFrmt", ref lotCounter, ref lotCounterUsed, itemCode, classification, baseDocNum, selDocNum)
                });
            }
            if (serialCounterUsed > 0 || manufacturingCounterUsed > 0 || lotCounterUsed > 0)
            {
                SaveCounters(template, distCounter, mnfCounter, lotCounter);
            }
            return serials;
        }

        /// <summary>Takes the counters of the item's serial template back by the numbers given (serials not used).</summary>
        public static void RollbackSerialCounters(string token, string itemCode, int serialCounterBack, int manufacturingCounterBack, int lotCounterBack)
        {
            var template = GetTemplate(token, itemCode);
            if (template == null)
            {
                return;
            }
            SaveCounters(template, Counter(template, "U_DistCntr") - Math.Max(serialCounterBack, 0),
                Counter(template, "U_MnfCntr") - Math.Max(manufacturingCounterBack, 0), Counter(template, "U_LotCntr") - Math.Max(lotCounterBack, 0));
        }

        private static SerialTemplateBean GetTemplate(string token, string itemCode)
        {
            var itemDetails = new ItemDetails(token ?? string.Empty);
            if (!itemDetails.GetByItemCode(itemCode))
            {
                return null;
            }
            string code = Convert.ToString(itemDetails.FieldDictionary["U_SrlTmpl"].Value);
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }
            var template = new SerialTemplateBean(token ?? string.Empty);
            return template.GetByKey(code.Trim()) == 0 ? template : null;
        }

        // Shared with the batch number generator (its batch template has the same placeholders).
        internal static int Counter(Core.UDOBean template, string field)
        {
            return Convert.ToInt32(template.FieldDictionary[field].Value ?? 0, CultureInfo.InvariantCulture);
        }

        internal static string Fill(Core.UDOBean template, string templateField, string dateFormatField, ref int counter, ref int used,
            string itemCode, string classification, string baseDocNum, string selDocNum)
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
                string format = Convert.ToString(template.FieldDictionary[dateFormatField].Value);
                text = text.Replace(BatchTemplateMembers.Date, DateTime.Today.ToString(format.Trim(), CultureInfo.InvariantCulture));
            }
            return text.Replace(BatchTemplateMembers.ItemCode, itemCode ?? string.Empty)
                .Replace(BatchTemplateMembers.Classification, classification ?? string.Empty)
                .Replace(BatchTemplateMembers.ManufacturingOrderReferenceDocNum, baseDocNum ?? string.Empty)
                .Replace(BatchTemplateMembers.ProductionInstructionCardReferenceDocNum, selDocNum ?? string.Empty);
        }

        private static void SaveCounters(SerialTemplateBean template, int distCounter, int mnfCounter, int lotCounter)
        {
            template.FieldDictionary["U_DistCntr"].Value = distCounter;
            template.FieldDictionary["U_MnfCntr"].Value = mnfCounter;
            template.FieldDictionary["U_LotCntr"].Value = lotCounter;
            if (template.Update() != 0)
            {
                throw new InvalidOperationException(template.ErrorDescription);
            }
        }
    }

    /// <summary>One generated serial: the serial number, the manufacturer's serial number and the lot number.</summary>
    public class SerialInformation
    {
        public string SerialNumber { get; set; }
        public string ManufacturingSerialNumber { get; set; }
        public string LotNumber { get; set; }
    }
}
