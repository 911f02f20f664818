using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>Steps on the add-on's forms that many screens share.</summary>
    public static partial class FormTools
    {
        /// <summary>
        /// Puts the cursor into the named edit text (the screens' code field after Find/Add mode);
        /// an item that is missing, hidden or disabled is left alone.
        /// </summary>
        public static void SetFocusOnEditTextItem(this Form form, string itemUid)
        {
            if (form == null)
            {
                return;
            }
            Item item;
            try
            {
                item = form.Items.Item(itemUid);
            }
            catch (System.Exception)
            {
                return;
            }
            if (item.Visible && item.Enabled)
            {
                ((EditText)item.Specific).Active = true;
            }
        }
    }
}
