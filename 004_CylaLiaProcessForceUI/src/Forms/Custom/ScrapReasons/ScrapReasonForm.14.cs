/*
 * Registers the scrap reason form with its XML layout and menu entry. Initialization only makes
 * the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ScrapReasons
{
    [LoadForm(FormType: "DORBEFEN_SCReasonCodes", XmlData: "UI/Forms/Custom/ScrapReasons/DORBEFEN_ScrapReasonForm.xml", AssociatedMenuUIDs: new string[] { "DORBEFEN_SCReason" })]
    [LogTrace()]
    public class ScrapReasonForm : AbstractFormInitializer
    {
        public ScrapReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // No items need adjusting, so showing the form completes initialization.
            form.Visible = true;
        }
    }
}
