/*
 * Registers the scrap reason form through the LoadForm attribute, which supplies a form id, an XML
 * layout path, a string array and two licence types. Initialization only makes the form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Services;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [
        LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.Advanced, RequiredLicenceType.Standard)
    ]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }
        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
