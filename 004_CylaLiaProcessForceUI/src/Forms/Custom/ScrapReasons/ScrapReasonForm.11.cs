/*
 * Sets up the scrap reason form: the LoadForm attribute links the class to a form key, an XML
 * layout path and licence types, and InitializeForm does nothing but make the form visible.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", new string[] { "DORBEFEN_SCReason" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class ScrapReasonForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Visible = true;

            }
            finally { }
        }

    }
}
