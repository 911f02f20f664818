/*
 * Handles the button press on the question form. It reads the option chosen in that form's combo
 * box and the item code shown on the item details form. It then runs the bill of materials update
 * and the manufacturing order update with those values, in that order, and closes the question
 * form. Any exception in these steps is reported through ExceptionHandler instead. HandleEvent
 * limits handling to forms of type DORBEFEN_IDQF.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Queries.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetailsQuestion
{
    [EnableEvent("DORBEFEN_IDQF")]
    partial class ItemDetailsQuestionEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The handler looks up its forms and items by these IDs, so each must match the IDs in the
        /// form definitions.
        /// </summary>
        public ItemDetailsQuestionEventHandler()
        {
            this.ItemDetailsQuestionFormId = "DORBEFEN_IDQF";
            this.ItemDetailsQuestionFormComboBoxId = "QF_CBX";
            this.ItemDetailsQuestionFormButtonId = "QF_BTN";
            this.ItemDetailsQuestionFormLabelInfoId = "QF_LBLINF";
            this.ItemDetailsQuestionFormLabelValueId = "QF_LBLVAL";
            this.ItemDetailsFormId = "DORBEFEN_ItemDetails";
            this.ItemDetailsFormCodeEditTextId = "idtItCTbx";
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == this.ItemDetailsQuestionFormButtonId)
            {
                try
                {
                    var form = this.application.Forms.Item(FormUID);
                    var option = ((SAPbouiCOM.ComboBox)form.Items.Item(this.ItemDetailsQuestionFormComboBoxId).Specific).Value;

                    // The item details form is fetched by its type and instance number 1, so the
                    // item code comes from that instance.
                    var itemDetailsForm = this.application.Forms.GetForm(this.ItemDetailsFormId, 1);
                    var itemCode = ((SAPbouiCOM.EditText)itemDetailsForm.Items.Item(this.ItemDetailsFormCodeEditTextId).Specific).Value;

                    // Each update call's result is disposed as soon as it returns; the empty using
                    // body exists only to force that disposal.
                    using (new ItemDetailsBaseQuerties().UpdateBillOfMaterials(string.Empty, itemCode, option))
                    {
                    }

                    using (new ItemDetailsBaseQuerties().UpdateManufacturingOrders(string.Empty, itemCode, option))
                    {
                    }
                    // The question form closes only if both updates finish; after an exception it
                    // stays open.
                    form.Close();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DisplayException("An error occured during the update procedure of revisions:", ex, false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_IDQF");
        }
    }
}
