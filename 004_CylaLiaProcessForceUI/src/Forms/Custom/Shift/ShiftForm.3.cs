/*
 * Registers the shift form to load from its XML definition under the shift licence. Its
 * initialization does nothing, so the form opens exactly as the XML defines it.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.Shift
{
    using CylaLia.ProcessForce.Packages;
    using SAPbouiCOM;

    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/Shift/DORBEFEN_ShiftForm.xml",
    new string[] { "DORBEFEN_21" }, LicenceDefinitions.ShiftLicences)]
    internal partial class ShiftForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ShiftForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
