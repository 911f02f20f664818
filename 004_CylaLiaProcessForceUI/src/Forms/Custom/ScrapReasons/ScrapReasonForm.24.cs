/*
 * Makes the scrap reason form visible when it is initialized and does nothing else, because the
 * try block is empty and the finally step is the whole body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[] { "DORBEFEN_SCReason" }, Core.BaseLayer.RequiredLicenceType.BASE, Core.BaseLayer.RequiredLicenceType.API)]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
            }
            finally
            {
                // Kept in finally so the form is shown even if setup steps in the try block throw.
                form.Visible = true;
            }
        }
    }
}
