/*
 * Keeps this form's type as both an int and a string with the same value, 45, plus a form XML
 * path; InitForm has an empty body.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Tools.Enums;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.SAP.BatchNumbersTransactionRaprot
{
    [PostSharp.Patterns.Diagnostics.Log]
    class BatchNumbersTransactionRaprotForm
    {
        public const int FormType = 45;
        public const string FormTypeEx = "45";
        public const string XML_File = @"UI\Forms\SAP\BatchNumbersTransactionRaprot\DORBEFEN_BatchNumbersTransactionReport.xml";

        public static void InitForm(Form frm)
        {

        }
    }
}
