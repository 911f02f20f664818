/*
 * Makes the loaded form visible and does nothing else. The LoadForm attribute pairs the class with
 * a form type, an XML layout path, one further name and two required licence types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new[] { "DORBEFEN_SCReason" }, RequiredLicenceType.License, RequiredLicenceType.BusinessOne)]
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
