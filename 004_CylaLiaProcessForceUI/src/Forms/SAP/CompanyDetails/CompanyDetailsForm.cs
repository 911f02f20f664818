/*
 * Declares only the form type string "136" and nothing else.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.XML;
using CylaLia.Core.DI.Database.Queries;
using CylaLia.ProcessForce.Tools.Enums;

namespace CylaLia.ProcessForce.UI.Forms.SAP.CompanyDetails
{
    class CompanyDetailsForm
    {
        public const string FormType = "136";
    }
}
