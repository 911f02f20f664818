/*
 * Sets up the scrap reason form. Once the base initializer passes the form in, InitializeForm only
 * makes it visible, with no controls or data to prepare.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.Scrap, RequiredLicenceType.CoProducts)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Visible = true;
        }
    }
}
