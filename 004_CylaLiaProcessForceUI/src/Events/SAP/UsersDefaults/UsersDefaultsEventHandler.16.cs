/*
 * Merges an XML layout into form type 153 before it loads, then places stdProLbl and stdProCbx:
 * first under items 39 and 36, then together in one row just above item 91.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Tools;



namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{

    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
     
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The items positioned below are looked up by ID only after this call has updated
                // the form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");

                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);

                Item item = itemEvent.CurrentForm.Items.Item("stdProLbl");

                // The label's top is set to item 91's top minus its height minus 1. For example, a
                // top of 200 and a height of 14 give 185. This replaces any vertical position set
                // by the calls above.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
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
            try
            {
                // Here the numeric FormType is compared against 153.
                return (itemEvent.FormType == 153);
            }
            catch (Exception)
            {
                
                throw;
            }
        }
    }
}
