/*
 * Sets up the rework reason form: the LoadForm attribute links the class to a form key, an XML
 * layout path and licence types, and InitializeForm only makes the loaded form visible.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new string[] { "DORBEFEN_RWReason" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Basic)]
    public class ReworkReasonForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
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
