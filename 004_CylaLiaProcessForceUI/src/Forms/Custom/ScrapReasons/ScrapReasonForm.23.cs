/*
 * Binds the scrap reason XML layout to form type DORBEFEN_SCReason under the scrap licence, and on
 * initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", "DORBEFEN_SCReason",formLicence:RequiredLicenceType.scrap)]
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
