using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>Steps on the add-on's forms that many screens share.</summary>
    public static partial class FormTools
    {
        /// <summary>Puts the cursor into the named edit text (the screens' code field after Find/Add mode).</summary>
        public static void SetFocusOnEditTextItem(this Form form, string itemUid)
        {
            ((EditText)form.Items.Item(itemUid).Specific).Active = true;
        }

        /// <summary>
        /// As SetFocusOnEditTextItem, but an item that is missing, hidden or disabled (which cannot
        /// take the cursor) is left alone.
        /// </summary>
        public static void SetFocusSafeOnEditTextItem(this Form form, string itemUid)
        {
            if (form == null || string.IsNullOrEmpty(itemUid))
            {
                return;
            }
            try
            {
                Item item = form.Items.Item(itemUid);
                if (item.Visible && item.Enabled)
                {
                    ((EditText)item.Specific).Active = true;
                }
            }
            catch (System.Exception)
            {
                // The item is not on the form: nothing to focus.
            }
        }
    }
}
