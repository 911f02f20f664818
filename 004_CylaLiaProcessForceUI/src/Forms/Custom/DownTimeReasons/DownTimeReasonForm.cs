/*
 * Registers a form for loading with its XML definition and two licence requirements.
 * Initialization only makes the form visible, with no data loading or item setup.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.DownTimeReasons
{
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_DTReasonCodes", "UI/Forms/Custom/DownTimeReasons/DORBEFEN_DownTimeReasonForm.xml", new[] { "DORBEFEN_DTReason", },
       RequiredLicenceType.Resource,
       RequiredLicenceType.ProductionOrder)]
    public class DownTimeReasonForm : AbstractFormInitializer
    {
        public DownTimeReasonForm(Application application)
           : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Visible = true;
        }
    }
}
