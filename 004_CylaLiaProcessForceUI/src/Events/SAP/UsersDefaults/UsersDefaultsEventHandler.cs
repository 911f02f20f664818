/*
 * Before a form of type 153 loads, merges extra items from an XML layout into it, places a custom
 * label and combo box under existing items, then moves both onto one row just above item "91".
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
    using CylaLia.Core.UI.Tools;

    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public UsersDefaultsEventHandler() { }


        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);


            var lbl = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Sets the label's top one pixel above a slot of item "91"'s height over it: with Top
            // 200 and Height 14, the label gets Top 185.
            lbl.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            // Copies the label's top to the combo box, overriding its earlier vertical placement
            // so both share a row.
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = lbl.Top;

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only form type 153 is handled.
            return itemEvent.FormType == 153;
        }

    }
}
