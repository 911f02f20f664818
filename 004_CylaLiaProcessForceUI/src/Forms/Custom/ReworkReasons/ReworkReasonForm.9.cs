/*
 * Sets up the rework reason form. Once the base initializer passes the form in, InitializeForm
 * only makes it visible, with no controls or data to prepare.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.Scrap, RequiredLicenceType.CoProducts)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Visible = true;
        }
    }
}
