using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        /// <summary>Opens the choose-from-list of the form's edit text of the UID given, as its picker button does.</summary>
        public static void ClickPicker(Form form, string itemUid)
        {
            ((EditText)form.Items.Item(itemUid).Specific).ClickPicker();
        }
    }
}
