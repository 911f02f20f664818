/*
 * Declares, through the LoadForm attribute, a form id, its XML layout, one listed name and two
 * licence types; initialization only makes the form visible.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[] {
         "DORBEFEN_RWReason" }, RequiredLicenceType.ProcessForceStandard, RequiredLicenceType.ProcessForceBase)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Nothing else is set up, so the form appears exactly as its XML defines it.
            form.Visible = true;
        }
    }
}
