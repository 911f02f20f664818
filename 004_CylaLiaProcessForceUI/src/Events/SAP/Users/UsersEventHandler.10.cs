/*
 * Handles item events for SAP Business One form type 20700. Before the form loads, it applies an
 * XML layout update, places the label and combo box under existing items, then sets both to the
 * row just below item "1320000001". HandleEvent decides which events reach these overrides by
 * checking the form type.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml", "Users - Setup");

            // Runs after UpdateFormEx, so the lookups by id see the updated form.
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"),true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);

            // Overrides the vertical placement from the calls above; if item 1320000001 has Top
            // 100 and Height 14, both items get Top 115.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }
        catch (Exception ex)
        {
            throw;
        }
        }

            public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
            {
                try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
            }



            public override bool HandleEvent(ref PItemEvent itemEvent)
            {
                try
            {
                // Compares the numeric form type with the same id given to the attribute as a
                // string.
                return (itemEvent.FormType == 20700);
            }
            catch (Exception ex)
            {
                throw;
            }
            }


    }
}
