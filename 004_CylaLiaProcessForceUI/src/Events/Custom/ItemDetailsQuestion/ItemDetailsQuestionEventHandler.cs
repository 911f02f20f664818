/*
 * Handles the confirm button on the item-details question form: it reads the chosen update option
 * from the combo box and the item code from the open item-details form. It then runs the
 * bill-of-materials and manufacturing-order updates with them and closes the question form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetailsQuestion
{
    [EnableEvent("DORBEFEN_IDQF")]
    class ItemDetailsQuestionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the form and control IDs that OnItemPressedBefore looks up.
        /// </summary>
        public ItemDetailsQuestionEventHandler()
        {
            ItemDetailsQuestionFormComboBoxId = "QF_CBX";
            ItemDetailsQuestionFormButtonId = "QF_BTN";
            ItemDetailsFormId = "DORBEFEN_ItemDetails";
            ItemDetailsFormCodeEditTextId = "7";
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == ItemDetailsQuestionFormButtonId)
            {
                try
                {
                    SAPbouiCOM.Form activeForm = this.application.Forms.Item(FormUID);
                    string updateOption = ((ComboBox)activeForm.Items.Item(ItemDetailsQuestionFormComboBoxId).Specific).Value;
                    // The item code comes from another form, the first instance of the
                    // item-details form type, which is expected to be open.
                    SAPbouiCOM.Form itemDetails = this.application.Forms.GetForm(ItemDetailsFormId, 1);
                    string itemReference = ((EditText)itemDetails.Items.Item(ItemDetailsFormCodeEditTextId).Specific).Value;

                    // The empty using blocks only dispose the returned recordsets.
                    using (CTRecordset rs = new ItemDetailsBaseQuerties().UpdateBillOfMaterials("", itemReference, updateOption))
                    {
                    }

                    using (CTRecordset rs = new ItemDetailsBaseQuerties().UpdateManufacturingOrders("", itemReference, updateOption))
                    {

                    }
                    // Reached only if both updates return; on an exception the form stays open and
                    // the error is displayed.
                    activeForm.Close();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DisplayException("An error occured during the update procedure of revisions:", ex, false);
                }

            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
            // Limits handling to forms of type DORBEFEN_IDQF.
            result = itemEvent.FormTypeEx.Equals("DORBEFEN_IDQF");

            return result;
        }
    }
}
