/*
 * Adds a label and a combo box to form type 20700 before it loads, by applying an XML form layout
 * and then placing the new items. HandleEvent restricts this handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;




namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        override public void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm,
                itemEvent.FormTypeEx,
                "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml",
                "Users - Setup");
            // These calls place the label and combo against items 8 and 18, but the Top
            // assignments below override their vertical placement.
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);
            // Puts both items one unit below item 1320000001; for example, Top 100 and Height 14
            // give Top 115. This runs after UpdateFormEx, which adds the items.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 20700;
        }
    }
}
