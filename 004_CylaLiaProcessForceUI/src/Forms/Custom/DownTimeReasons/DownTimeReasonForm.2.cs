/*
 * Registers the DORBEFEN_DTReason form, loaded from its XML layout under the Standard and
 * IssueCost licence types; initialization only makes the form visible, with no data loading or
 * control setup.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using RequiredLicenceType = Core.Model.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DownTimeReasons
{
    [LoadForm(@"UI/Forms/Custom/DownTimeReasons/DORBEFEN_DownTimeReasonForm.xml", new string[] { "DORBEFEN_DTReason" }, RequiredLicenceType.Standard, RequiredLicenceType.IssueCost)]
    public partial class DownTimeReasonForm : AbstractFormInitializer
    {
        public DownTimeReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
