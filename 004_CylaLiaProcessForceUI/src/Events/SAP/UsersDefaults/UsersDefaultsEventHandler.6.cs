/*
 * Adjusts form type 153 before it loads, and HandleEvent limits the handler to that form type.
 * FormUpdater is given the form and an XML layout path. The items "stdProLbl" and "stdProCbx" are
 * then placed next to existing items of the form. The combo-select override does nothing.
 */
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.UsersDefaults;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Tools.FormUtils;
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                // Each new item is placed relative to an existing item ("39" and "36") before its
                // Top is set again below.
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var alignmetToLabel = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // The label's Top is item "91"'s Top minus "91"'s own height minus 1. For example,
                // with "91" at Top 100 and Height 15, the label's Top becomes 84.
                alignmetToLabel.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo box takes the label's Top so that both sit on one row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = alignmetToLabel.Top;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This uses the numeric FormType, while the other handler compares the string
                // FormTypeEx.
                return itemEvent.FormType == 153;
            }
            catch (Exception exc)
            {
                throw;
            }
        }



 
    }
}
