using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    /// <summary>
    /// Opened through menu DORBEFEN_79 and requires the ProcessForce licence; layout comes entirely
    /// from the XML file.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new string[] { "DORBEFEN_79" },RequiredLicenceType.ProcessForce,RequiredLicenceType.None)]
    class ReasonCodesForm : AbstractFormInitializer
    {
        public ReasonCodesForm(Application application) : base(application)
        {
        }

        // Intentionally empty: nothing beyond the layout needs initialising.
        public override void InitializeForm(Form form)
        {
        }
    }
}
