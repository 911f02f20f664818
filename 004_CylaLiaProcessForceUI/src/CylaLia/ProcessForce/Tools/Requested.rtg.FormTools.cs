using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools
{
    // Written from its callers (the routing screen marks itself changed by ticking its hidden check box).
    partial class FormTools
    {
        /// <summary>Clicks the check box as a user does (it ticks or unticks, with the events of a click).</summary>
        public static void ClickOnCheckBox(Form form, string itemUid)
        {
            form.Items.Item(itemUid).Click(BoCellClickType.ct_Regular);
        }
    }
}
