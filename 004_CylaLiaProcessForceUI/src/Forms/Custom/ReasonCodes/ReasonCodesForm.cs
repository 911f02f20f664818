using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataSources;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    /// <summary>
    /// Loads this screen from its layout file and ties it to menu entry DORBEFEN_79, gated by the two
    /// licence values given.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonCodes", "UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new string[] { "DORBEFEN_79" }, RequiredLicenceType.Extended, RequiredLicenceType.Base)]
    internal class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }
        // Left empty because the layout file defines the whole screen.
        public override void InitializeForm(Form form)
        {
        }
    }
}
