/*
 * Customises form type 153 before it loads. It applies a form definition from an XML file, and
 * then places the stdProLbl label and the stdProCbx combo box next to the standard items "39",
 * "36" and "91".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Messages;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools.FormDefinitions;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Tools.FormValidation;
using SAPbouiCOM;
using System;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form update runs before any positioning, because the lookups that follow
                // find stdProLbl and stdProCbx by UID on the same form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");

                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);

                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                Item moveItem = itemEvent.CurrentForm.Items.Item("stdProLbl");
                moveItem.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo box takes the label's new Top so that both sit on the same row. Their
                // horizontal positions are still the ones set by the positioning calls.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = moveItem.Top;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool BubbleEvent = true;
                // This compares the numeric FormType with 153, which matches the string "153" in
                // the class attribute.
                return BubbleEvent && itemEvent.FormType == 153;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
