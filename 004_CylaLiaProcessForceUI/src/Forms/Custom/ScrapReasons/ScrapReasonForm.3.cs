/*
 * Declares, through the LoadForm attribute, a form id, its XML layout, one listed name and two
 * licence types; initialization only shows the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[] {
         "DORBEFEN_SCReason" }, RequiredLicenceType.ProcessForceStandard, RequiredLicenceType.ProcessForceBase)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // No items or data are prepared, so the XML alone defines the form.
            form.Visible = true;
        }
    }
}
