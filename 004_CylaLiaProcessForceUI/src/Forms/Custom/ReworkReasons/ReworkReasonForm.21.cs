/*
 * Registers a reason-code form through LoadForm, naming its layout file, data source and licence
 * levels; initialization only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm("DORBEFEN_RWReasonCodes", "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", new[] { "DORBEFEN_RWReason" }, RequiredLicenceType.BasicPlus, RequiredLicenceType.Basic)]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
