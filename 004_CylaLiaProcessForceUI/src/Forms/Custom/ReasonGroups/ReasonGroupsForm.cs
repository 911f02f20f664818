using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.DataSources;
using SAPbouiCOM;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    /// <summary>
    /// Loads this screen from its layout file and ties it to menu entry DORBEFEN_80; the two licence
    /// values decide whether it is offered.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGroups", "UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" }, RequiredLicenceType.Extended, RequiredLicenceType.Base)]
    internal class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }
        // Left empty because the layout file defines the whole screen.
        public override void InitializeForm(Form form)
        {
        }
    }
}
