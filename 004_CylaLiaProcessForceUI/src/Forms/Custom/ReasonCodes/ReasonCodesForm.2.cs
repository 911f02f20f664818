/*
 * Registers the reason codes form under the base-features licence with a user-defined-object
 * minimum. InitializeForm is empty, so the form gets no extra setup here.
 */
using CT = RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonCodes
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_ReasonCodes", "UI/Forms/Custom/ReasonCodes/ReasonCodesForm.xml", new string[] { "DORBEFEN_79" }, licenceType: CT.BaseFeatures, minimalBaseFormLicenceType: CT.UserDefinedObject)]
    class ReasonCodesForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ReasonCodesForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }
    }
}
