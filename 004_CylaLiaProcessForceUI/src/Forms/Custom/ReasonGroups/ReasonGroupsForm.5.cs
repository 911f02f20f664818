/*
 * Registers the reason groups form with its own XML layout and identifier, with no licence types
 * and an InitializeForm that does nothing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    [LoadForm("UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new[] { "DORBEFEN_80" })]
    internal class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
