using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    /// <summary>
    /// Binds this class to form type "DORBEFEN_79" and its layout file; both strings must match the
    /// XML.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new[] { "DORBEFEN_79" }, RequiredLicenceType.Extended, RequiredLicenceType.Basic)]
    internal class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }

        // Left empty because the layout file alone defines this screen.
        public override void InitializeForm(Form form)
        {
        }
    }
}
