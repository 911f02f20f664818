/*
 * Before form type 153 loads, merges the XML layout into the form. The two added items,
 * "stdProLbl" and "stdProCbx", are then placed under the existing items "39" and "36". Both are
 * finally given the same Top so they line up in one row above item "91".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        #region Overriding

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);

                // The Top assignments below replace whatever vertical position the calls above
                // set. For example, if item "91" has Top 200 and Height 14, both new items get Top
                // 200 − 14 − 1 = 185.
                var StdLabel = itemEvent.CurrentForm.Items.Item("stdProLbl");
                StdLabel.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height -1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = StdLabel.Top;
            }
            catch (System.Exception)
            {
                // The bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// This compares the numeric FormType, while the attribute uses the string "153".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormType == 153);
        }
        #endregion
    }
}
