/*
 * Customizes the form of type 20700 when it loads: HandleEvent accepts only that form type, and
 * OnFormLoadBefore applies an XML layout to the form, then places the label stdProLbl and combo
 * box stdProCbx beneath existing items.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.OPTM;
using CylaLia.Core.UI.Attributes;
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
        
                // Both items are first placed relative to items 8 and 18, and the Top assignments
                // below then set their final vertical position.
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);
                // For example, if item 1320000001 has Top 100 and Height 14, both items get Top
                // 115, one row just below it.
                itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            }
            catch (Exception) { throw; }

      
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// True only for form type 20700, the same value given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormType == 20700;
            }
            catch (Exception) { throw; }
        }
    }
}
