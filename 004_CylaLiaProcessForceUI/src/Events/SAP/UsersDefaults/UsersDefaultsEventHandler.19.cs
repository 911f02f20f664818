/*
 * Before form type 153 loads, this handler applies an XML form definition through
 * FormUpdater.UpdateFormEx and then places the stdProLbl label and stdProCbx combo box. Both are
 * first positioned under the existing items "39" and "36". Both are then given the same Top, just
 * above item "91".
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [CylaLia.Core.UI.Attributes.EnableEvent("153")]
    class UsersDefaultsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");

                // These lookups come after UpdateFormEx, which applies the XML definition that
                // these items are expected to come from.
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"));
                Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"));

                SAPbouiCOM.Item item = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // The label's Top is item 91's Top minus its Height minus 1. For example, Top 200
                // and Height 14 give 185, so a label 14 high ends one pixel above item 91.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // The combo box copies the label's Top so that both items sit on one row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;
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
            try
            {
                // This compares the numeric FormType rather than the FormTypeEx string, and is
                // true only for 153.
                return itemEvent.FormType == 153;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
