/*
 * Customizes a form of type 20700 before it loads: an XML layout is applied to the form, then the
 * stdProLbl and stdProCbx items are placed relative to existing items. HandleEvent limits this
 * handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;


namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Users\DORBEFEN_Users.xml", "Users - Setup");

            // Any Top set by these two calls is replaced by the assignments below, so the calls
            // only keep their other placement effects.
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"),
                                                                                   itemEvent.CurrentForm.Items.Item("8"), true, true);
            CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"),
                                                                                  itemEvent.CurrentForm.Items.Item("18"), true, true);

            // Both items share one row one pixel below item 1320000001; a Top of 100 and a Height
            // of 14 give a Top of 115.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type return false here.
            return itemEvent.FormType == 20700;
        }

    }
}
