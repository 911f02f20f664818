/*
 * Registers the scrap reason form, which is loaded from XML through its menu entry under the
 * ProductionDivison licence. Initialization only makes it visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    using SAPbouiCOM;

    [LoadForm(FormUID: "DORBEFEN_SCReasonCodes", FormFileName: "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", ProcessOnlyOnce: false, MenuUIDs: "DORBEFEN_SCReason", UsedLicences: new[] { RequiredLicenceType.ProductionDivison })]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm( Form form)
        {
            // Nothing else is prepared, so the form is shown as loaded.
            form.Visible = true;
        }
    }
}
