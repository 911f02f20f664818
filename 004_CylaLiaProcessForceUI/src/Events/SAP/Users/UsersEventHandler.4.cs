/*
 * Customizes form type 20700 in the SAP Business One client: before the form loads, it merges an
 * XML layout into the form and places the label and combo box stdProLbl and stdProCbx beneath the
 * form's existing items.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The positioning below looks up stdProLbl and stdProCbx, so this update runs
                // before it.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Users\DORBEFEN_Users.xml", "Users - Setup");

                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), true, true);

                // The calls above align the two items with items 8 and 18; these lines then
                // replace only Top, setting both one unit below the bottom edge of item
                // 1320000001.
                itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing happens after a combo selection; any exception is rethrown unchanged.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Accepts only form type 20700, the same form named in the EnableEvent attribute.
                return (itemEvent.FormType == 20700);
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
