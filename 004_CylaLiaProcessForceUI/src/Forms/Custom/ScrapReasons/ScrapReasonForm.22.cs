/*
 * Opens the scrap reason code form. The LoadForm attribute ties the form identifier to its XML
 * layout and required licence types, and initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes",
            "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml",
            new string[] { "DORBEFEN_SCReason" },
            RequiredLicenceType.PSbaseSine, RequiredLicenceType.PF)]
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
