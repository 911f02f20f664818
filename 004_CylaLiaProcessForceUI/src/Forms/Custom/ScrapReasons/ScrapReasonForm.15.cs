/*
 * Opens the scrap reason code form, tied by LoadForm to its XML, a permission key and two licence
 * types, and only makes the loaded form visible.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using SAPbouiCOM;
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[]
    { Resources.Util.Constants.PERMISSION_PREFIX + "SCReason"}, RequiredLicenceType.ProcessPF, RequiredLicenceType.CorePF)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Visible = true;
        }
    }
}
