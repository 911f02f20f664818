/*
 * Registers an initializer for the DORBEFEN_Details form loaded from its XML layout;
 * InitializeForm does nothing, so the form shows what the layout defines.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.Core.UI.Attributes.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Details
{
    [LoadForm(@"UI/Forms/Custom/Details/DORBEFEN_DetailsForm.xml", new[] { "DORBEFEN_Details" }, RequiredLicenceType.None, RequiredLicenceType.IssueCost)]
    internal class DetailsForm : AbstractFormInitializer
    {
        public DetailsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
