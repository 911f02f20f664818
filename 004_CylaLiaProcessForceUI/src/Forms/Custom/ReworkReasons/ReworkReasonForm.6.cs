/*
 * Makes the loaded form visible and does nothing else. The LoadForm attribute pairs the class with
 * a form type, an XML layout path, one further name and two required licence types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.License, RequiredLicenceType.BusinessOne)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Visible = true;
        }

    }

}
