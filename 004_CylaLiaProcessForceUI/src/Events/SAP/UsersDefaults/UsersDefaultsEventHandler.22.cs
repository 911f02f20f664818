/*
 * Before a form of type 153 loads, adds items to it from an XML form definition, then moves the
 * new label and combo box onto one row above item 91.
 */
using CylaLia.Core.UI.Attributes;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler:Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The positioning lines below look up stdProLbl and stdProCbx by ID, so this call
                // must add them to the form first.
                var f = Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var stdProLbl = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // Replaces the vertical position set just above and keeps the horizontal one. For
                // example, if item 91 has Top 200 and Height 14, the label gets Top 200 - 14 - 1 =
                // 185. The combo box then takes the same Top.
                stdProLbl.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = stdProLbl.Top;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // This handler compares the integer FormType, not the string FormTypeEx.
            var result = itemEvent.FormType == 153;
            return result;
        }
    }
}
