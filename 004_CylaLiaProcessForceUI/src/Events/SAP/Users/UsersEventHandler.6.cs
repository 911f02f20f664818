/*
 * Extends the form of type 20700 before it loads by merging in a layout from an XML file, then
 * placing a label and combo box next to existing items. Its events are filtered to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PPC = CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Activity;
using SAPbobsCOM;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the item lookups below, which fetch stdProLbl and stdProCbx by ID on the
            // updated form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml", "Users - Setup");
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);
            // Both items get the same Top, one unit below the bottom edge of item 1320000001. For
            // example, Top 100 and Height 14 give 115. This comes after the positioning calls, so
            // it replaces any Top they set.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form type 20700 passes; events from any other form are declined.
            return itemEvent.FormType == 20700;
        }
    }
}
