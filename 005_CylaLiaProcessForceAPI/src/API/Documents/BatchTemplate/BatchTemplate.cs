using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.API.Documents.BatchTemplate
{
    [UDOObject(ObjectTypes.BatchTemplate, ObjectTypes.BtcTemplate, ObjectTypes.DORBEFEN_BatchTemplate, ObjectTypes.DORBEFEN_OBTM)]
    public partial class BatchTemplate : UDOBean, IBatchTemplate
    {

        public BatchTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_BatchTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OBTM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.BatchTemplate
{
    /// <summary>
    /// Checks of the template's two number patterns (the item's and the supplier's), as the template
    /// screen's validate button asks for them: a pattern is valid when it is not empty, names no
    /// placeholder but those the screen's buttons append (BatchTemplateMembers), and, when it holds
    /// the date placeholder, its date format gives a date text.
    /// </summary>
    public partial class BatchTemplate
    {
        private static readonly string[] Placeholders =
        {
            BatchTemplateMembers.ManufacturingOrderReferenceDocNum, BatchTemplateMembers.ProductionInstructionCardReferenceDocNum,
            BatchTemplateMembers.Classification, BatchTemplateMembers.Counter, BatchTemplateMembers.Date, BatchTemplateMembers.ItemCode
        };

        public bool ValidateFormula()
        {
            return ValidateFormula("U_Template", "U_DateFormat");
        }

        public bool ValidateSuppFormula()
        {
            return ValidateFormula("U_SuppTemplate", "U_SuppDateFormat");
        }

        private bool ValidateFormula(string templateField, string dateFormatField)
        {
            return IsValidPattern(Convert.ToString(FieldDictionary[templateField].Value), Convert.ToString(FieldDictionary[dateFormatField].Value));
        }

        /// <summary>The pattern check the batch and serial number templates share.</summary>
        internal static bool IsValidPattern(string template, string format)
        {
            if (string.IsNullOrWhiteSpace(template))
            {
                return false;
            }
            foreach (Match placeholder in Regex.Matches(template, "%[^%]*%"))
            {
                if (Array.IndexOf(Placeholders, placeholder.Value) < 0)
                {
                    return false;
                }
            }
            if (template.Contains(BatchTemplateMembers.Date))
            {
                try
                {
                    return !string.IsNullOrWhiteSpace(format) && DateTime.Today.ToString(format.Trim(), CultureInfo.InvariantCulture).Length > 0;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
