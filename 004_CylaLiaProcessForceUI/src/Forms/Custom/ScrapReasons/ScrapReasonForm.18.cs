/*
 * Sets up the scrap reason form, gated by the manufacturing edition and manufacturing licence.
 * Initializing it only makes the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core17.Logging;
using CylaLia.ProcessForce.Core.Licence;
using CylaLia.ProcessForce.Core.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons {
    /// <summary>
    /// The third LoadForm argument lists DORBEFEN_SCReason; the last two arguments are the required
    /// base type and licence type.
    /// </summary>
    [LoadForm("DORBEFEN_SCReasonCodes", "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml",
        new[] { "DORBEFEN_SCReason" }, RequiredBaseType.ManufacturingEdition, RequiredLicenceType.Manufacturing)]
    [Log(AttributeExclude = true)]
    public class ScrapReasonForm : AbstractFormInitializer {
        public ScrapReasonForm(Application application) : base(application) {
        }

        [LogAttribute(AttributeExclude = false)]
        public override void InitializeForm(Form form) {
            try {
                // A failure while showing the form is rethrown unchanged.
                form.Visible = true;
            } catch (Exception) { throw; }
        }
    }
}
