/*
 * Binds an XML form layout to form type DORBEFEN_RWReason under the scrap licence, and on
 * initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", "DORBEFEN_RWReason", formLicence: RequiredLicenceType.scrap)]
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
