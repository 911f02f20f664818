/*
 * Registers the scrap reason-code form through LoadForm, naming its layout file, data source and
 * licence levels; initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.BasicPlus, RequiredLicenceType.Basic)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
