using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    /// <summary>
    /// The layout file and the form type "DORBEFEN_80" come from this attribute, so renaming the XML
    /// or the type string must be mirrored here.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" }, RequiredLicenceType.Extended, RequiredLicenceType.Basic)]
    internal class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }

        // Nothing to set up in code; everything this screen shows comes from its layout file.
        public override void InitializeForm(Form form)
        {
        }
    }
}
