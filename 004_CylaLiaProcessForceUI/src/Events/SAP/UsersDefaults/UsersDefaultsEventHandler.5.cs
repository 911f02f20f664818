/*
 * Before form type 153 loads, the handler merges an XML layout into the form through FormUpdater.
 * It then places the added items stdProLbl and stdProCbx relative to the form's existing items.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ProcessForce;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");

            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
            // The label and the combo are first placed under items 39 and 36. Both then get the
            // same Top, taken from item 91: with a Top of 100 and a Height of 15, Top becomes 100
            // - 15 - 1 = 84, which puts them on one row above item 91.
            var label = itemEvent.CurrentForm.Items.Item("stdProLbl");
            label.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = label.Top;

        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler matches on the numeric FormType, while the field-management handler
            // compares the string FormTypeEx.
            return itemEvent.FormType == 153;
        }
    }
}
