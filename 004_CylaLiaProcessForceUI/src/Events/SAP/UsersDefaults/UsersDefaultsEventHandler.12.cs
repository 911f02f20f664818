/*
 * Extends the form of type 153 as it loads, by merging in layout from an XML file and then placing
 * the label and combo box that the layout adds. Both items are first placed under items "39" and
 * "36", and then set to the same top, derived from item "91".
 */
using System.Windows.Forms;
using CylaLia.Core.SBO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Form.Mediators;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.DAL.DataLayers;
using CylaLia.ProcessForce.UI.Forms.SAP;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.Tools.FormUpdater.Managers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm,itemEvent.FormTypeEx,
                    @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults"
                );
                ItemPositioning.PositionFirstItemUnderTheSecond((Item)itemEvent.CurrentForm.Items.Item("stdProLbl"), (Item)itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond((Item)itemEvent.CurrentForm.Items.Item("stdProCbx"), (Item)itemEvent.CurrentForm.Items.Item("36"), true, true);

                Item labelItem = (Item)itemEvent.CurrentForm.Items.Item("stdProLbl");

                // Example: if item "91" has Top 100 and Height 15, the label's Top becomes 100 -
                // 15 - 1 = 84, and the combo box then takes that same Top so both sit on one row.
                labelItem.Top = (int) itemEvent.CurrentForm.Items.Item("91").Top - (int) itemEvent.CurrentForm.Items.Item("91").Height - 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = labelItem.Top;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This override's body does nothing, so a combo selection on this form runs no code here.
        /// </summary>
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
            // The numeric FormType is compared here, while EnableEvent uses the string "153".
            bool returnValue = itemEvent.FormType == 153;

            return returnValue;
        }

    }
}
