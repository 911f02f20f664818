/*
 * Registers the rework reason form, which is loaded from its XML definition, opened from its menu
 * entry and tied to the ProductionDivison licence.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    using SAPbouiCOM;

    [LoadForm(FormUID: "DORBEFEN_RWReasonCodes", FormFileName: "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", ProcessOnlyOnce: false, MenuUIDs: "DORBEFEN_RWReason", UsedLicences: new[] { RequiredLicenceType.ProductionDivison })]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        // Only showing the form is needed, because everything it displays comes from its XML
        // definition.
        public override void InitializeForm( Form form)
        {
            form.Visible = true;
        }
    }
}
