/*
 * Before a form of type 153 loads, merges items from an XML form definition into it, then places
 * the stdProLbl label and stdProCbx combo under items "39" and "36". It finally lifts both onto
 * one row just above item "91". HandleEvent checks the numeric FormType rather than FormTypeEx.
 */
using CylaLia.Core;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The positioning below looks up stdProLbl and stdProCbx, so this update runs
                // first.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true,true);
                var item = itemEvent.CurrentForm.Items.Item("stdProLbl");

                // Puts the label's top one unit above the height of item 91 over it; with 91 at
                // Top 200 and Height 14, the label's Top becomes 185.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height-1;
                // The combo takes the label's new Top so the two share one row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;

            }
            catch
            {
                throw;
            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {


            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                // Compares the integer form type.
                return itemEvent.FormType == 153;
            }
            catch
            {
                throw;
            }
        }
    }
}
