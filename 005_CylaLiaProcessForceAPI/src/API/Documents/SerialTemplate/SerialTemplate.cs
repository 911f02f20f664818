using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.SerialTemplate
{
    [UDOObject(ObjectTypes.SerialTemplate, ObjectTypes.DORBEFEN_UDO_SerialTmpl, ObjectTypes.tSerialTemplate, ObjectTypes.otSerialTemplate)]
    public partial class SerialTemplate : UDOBean, ISerialTemplate
    {

        public SerialTemplate(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_SerialTemplate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OSTM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_TemplateName { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.SerialTemplate
{
    /// <summary>
    /// Checks of the template's three number patterns (distribution, lot and manufacturer serial
    /// numbers), as the template screen's validate buttons ask for them: a pattern is valid when it
    /// is not empty, names no placeholder but those the screen offers, and, when it holds %Date%,
    /// its date format gives a date text.
    /// </summary>
    public partial class SerialTemplate
    {
        public bool ValidateDistFormula()
        {
            return ValidateFormula("U_DistTempl", "U_DistDtFr");
        }

        public bool ValidateLotFormula()
        {
            return ValidateFormula("U_LotTempl", "U_LotDtFrmt");
        }

        public bool ValidateMnfFormula()
        {
            return ValidateFormula("U_MnfTempl", "U_MnfDtFr");
        }

        private bool ValidateFormula(string templateField, string dateFormatField)
        {
            return BatchTemplate.BatchTemplate.IsValidPattern(Convert.ToString(FieldDictionary[templateField].Value), Convert.ToString(FieldDictionary[dateFormatField].Value));
        }
    }
}
