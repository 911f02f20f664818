using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    /// <summary>
    /// Registered for form type "DORBEFEN_80"; everything the form shows comes from its XML layout.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" }, Licencing.RequiredLicenceType.Mixed, Licencing.RequiredLicenceType.Administration)]
    class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(SAPbouiCOM.Application application) : base(application)
        {

        }
        // No setup beyond what the base initializer and the XML provide.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
           }
    }
}
