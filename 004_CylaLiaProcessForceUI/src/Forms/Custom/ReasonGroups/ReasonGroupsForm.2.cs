/*
 * Registers the reason groups form, pointing LoadForm at its XML layout under the base-features
 * licence with a user-defined-object minimum. The empty InitializeForm adds no setup beyond what
 * the layout and base class provide.
 */
using CT = RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ReasonGroups", "UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" }, licenceType: CT.BaseFeatures, minimalBaseFormLicenceType: CT.UserDefinedObject)]
    class ReasonGroupsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ReasonGroupsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
