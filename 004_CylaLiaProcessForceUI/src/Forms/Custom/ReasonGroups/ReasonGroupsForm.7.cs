using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    /// <summary>
    /// Loaded from this layout file under menu DORBEFEN_79's sibling DORBEFEN_80; needs the ProcessForce
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" },RequiredLicenceType.ProcessForce,RequiredLicenceType.None)]
    class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }

        // No extra setup; the layout file defines the whole screen.
        public override void InitializeForm(Form form)
        {
        }
    }
}
