/*
 * Registers the rework reason form with its XML layout and menu entry. Initialization only makes
 * the loaded form visible.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReworkReasons
{
    [LoadForm(FormType: "DORBEFEN_RWReasonCodes", XmlData: "UI/Forms/Custom/ReworkReasons/DORBEFEN_ReworkReasonForm.xml", AssociatedMenuUIDs: new string[] { "DORBEFEN_RWReason" })]
    [LogTrace()]
    public class ReworkReasonForm : AbstractFormInitializer
    {
        public ReworkReasonForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // No items are adjusted here, so showing the form is all the initialization there is.
            form.Visible = true;
        }
    }
}
