/*
 * Adds extra controls to the User Defaults form (type 153) before it loads and lines them up with
 * the form's existing items. HandleEvent limits the handler to form type 153. OnFormLoadBefore
 * first merges the controls described in the DORBEFEN_UsersDefaults XML into the form through
 * FormUpdater, then places the new label and combo box.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        [LoggingParameters(LogParametersMode.Manual, "FormUID", nameof(itemEvent))]
        public override void OnFormLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                // This runs after UpdateFormEx because the items "stdProLbl" and "stdProCbx" are
                // looked up by ID, so they must already be on the form.
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var lbltop = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // This moves the label to sit one unit above item "91". For example, if "91" has
                // Top 200 and Height 14, the label's Top becomes 185.
                lbltop.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo box takes the label's Top, so both sit on the same row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = lbltop.Top;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LoggingParameters(LogParametersMode.Manual, "FormUID", nameof(itemEvent))]
        public override void OnComboSelectAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // No action is taken when a combo selection happens on this form.
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LoggingParameters(nameof(itemEvent))]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormType == 153;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
