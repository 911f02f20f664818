/*
 * Customizes the layout of form type 20700 when it loads: it merges a form definition from an XML
 * file, then places the added label and combo box beneath existing items, logging rather than
 * propagating any layout failure.
 */
using System;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Queries;
using CylaLia.ProcessForce.UI.FormsController;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.SAP;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public UsersEventHandler()
        {

        }

        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Users\DORBEFEN_Users.xml", "Users - Setup");
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);
                // Runs after the positioning calls, so the vertical position comes from item
                // 1320000001 whatever Top those calls set: with Top 100 and Height 14, both items
                // land at 115.
                itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            }
            catch (Exception ex)
            {
                // The error is only traced and not rethrown, so the form still loads, possibly
                // with a partly updated layout.
                System.Diagnostics.Trace.TraceError("Users form layout update failed: " + ex);
            }
        }

        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {

            }
        }


        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only form type 20700, the same type named in the class attribute.
            return itemEvent.FormType == 20700;
        }
    }
}
