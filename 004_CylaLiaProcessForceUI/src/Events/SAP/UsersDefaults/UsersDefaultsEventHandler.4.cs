/*
 * Before the User Defaults form (type 153) loads, merges extra items from an XML layout into it.
 * It then places the new "stdProLbl" label and "stdProCbx" combo box beside existing items. Both
 * end up on one row just above item "91".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.SAP;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        #region FORM LOAD
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
            // Each new item is first placed under an existing one ("39" and "36"), but only its
            // horizontal placement matters because the top is reset below.
            ItemPositioning.PositionFirstItemUnderTheSecond((itemEvent.CurrentForm).Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond((itemEvent.CurrentForm).Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);

            var stdProLbl = (itemEvent.CurrentForm).Items.Item("stdProLbl");
            // The label sits one pixel above the band that item "91" occupies when stacked on its
            // height: with top 100 and height 14, the label's top is 85.
            stdProLbl.Top = (itemEvent.CurrentForm).Items.Item("91").Top - (itemEvent.CurrentForm).Items.Item("91").Height - 1;
            (itemEvent.CurrentForm).Items.Item("stdProCbx").Top = stdProLbl.Top;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        /// <summary>
        /// Filters on the numeric FormType, while the other handler compares the string FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormType == 153;
    }
}
