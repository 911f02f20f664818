/*
 * Makes the rework reason form visible when it is initialized and does nothing else, because the
 * try block is empty and the finally step is the whole method body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[] { "DORBEFEN_RWReason" }, Core.BaseLayer.RequiredLicenceType.BASE, Core.BaseLayer.RequiredLicenceType.API)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
            }
            finally
            {
                // Kept in finally so the form is still shown if setup steps placed in the try
                // block throw.
                form.Visible = true;
            }
        }
    }
}
