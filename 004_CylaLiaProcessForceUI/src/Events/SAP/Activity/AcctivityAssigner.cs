/*
 * Opens a form through menu "2563" and, only if the form that becomes active has type 651, fills
 * it from the arguments: the card code, an activity type chosen by value, the document number and
 * a hidden key field.
 */
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Activity
{
    internal class AcctivityAssigner
    {
        internal static void AssignActivity(string docType, string DocNum, string Key, string itemCode, string CardCode = "")
        {
            ConnectionHolder.Application.Menus.Item("2563").Activate();
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            if (form.Type != 651) return;

            // Freezing holds back redraws while many items change, and the finally block unfreezes
            // the form even if an item lookup or value assignment throws.
            form.Freeze(true);
            try
            {
                Items items = form.Items;
                Item item9 = items.Item("9");
                Item item5 = items.Item("65");
                Item item37 = items.Item("37");
                EditText item9Val = item9.Specific as EditText;
                item5.Click();
                item9Val.Value = CardCode;
                item37.Click();

                ComboBox actType = items.Item("tbServCall").Specific as ComboBox;
                actType.Select(docType, BoSearchKey.psk_ByValue);
                EditText tbxDspBoat = items.Item("tbxDspBoat").Specific as EditText;
                tbxDspBoat.Value = DocNum;
                Item tbxDHidDe = items.Item("tbxDHidDe");
                // The hidden field is made visible and enabled so its value can be set, and focus
                // moves to item "9" before it is disabled and hidden again.
                tbxDHidDe.Visible = true;
                tbxDHidDe.Enabled = true;
                (tbxDHidDe.Specific as EditText).Value = Key;
                form.ActiveItem = "9";
                tbxDHidDe.Enabled = false;
                tbxDHidDe.Visible = false;
                item5.Click();
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
