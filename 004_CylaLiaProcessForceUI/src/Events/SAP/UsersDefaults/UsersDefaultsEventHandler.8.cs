/*
 * Extends form type 153 before it loads by merging in the layout from DORBEFEN_UsersDefaults.xml
 * and then placing the added stdProLbl label and stdProCbx combo box among the existing items.
 * Each control is first placed under a reference item, and then both are moved to sit just above
 * item 91. Any exception is rethrown to the caller.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using SAP;
using CT = CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Controls.FormControls;
using CylaLia.Core.CrystalReports;
using CylaLia.ProcessForce.Native;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The XML has to add stdProLbl and stdProCbx first, because the lines below look
                // them up by ID.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"),true,true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"),true,true);
                Item item = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // The label's top becomes item 91's top minus its height minus one; for example,
                // Top 200 and Height 14 give 185.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo box takes the same top, so the label and combo box stay on one row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;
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
            // Compares the numeric FormType with 153, matching the EnableEvent attribute.
            return (itemEvent.FormType == 153);
        }
    }
}
