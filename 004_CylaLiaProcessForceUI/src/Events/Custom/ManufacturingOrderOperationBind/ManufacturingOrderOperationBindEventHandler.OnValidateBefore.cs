/*
 * Checks and syncs edits to the Ratio or Quantity column of the two operation-bind grids against
 * the manufacturing order held in the form's data store. The edited row is matched to a routing
 * operation input/output line of the order, and the new value is written into that line. When the
 * component's full quantity is known, the entry is checked against it and the other column is
 * recalculated. A rejected entry is rolled back and the event is blocked. Otherwise the order is
 * stored back, and if the component's lines no longer add up to the whole, the user is offered the
 * form that shows all of its bound operations.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
    using Core.Connection;
    using Core.Exceptions;
    using Core.Translations;
    using Core.UI.Attributes;
    using Core.UI.Events;
    using Core.UI.Forms;
    using Core.UI.Tools;
    using SAPbouiCOM;
    using System.Linq;

    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Events where the cell value did not change are ignored, so the recalculation and the
            // prompt below run only once per real edit.
            if (!itemEvent.ItemChanged) return;
            // Only the Ratio and Quantity columns of the input grid and the output grid are
            // handled; any other cell passes through untouched.
            if ((itemEvent.ColUID != @"U_Ratio"
            && itemEvent.ColUID != @"U_Quantity")
            || (itemEvent.ItemUID != @"OBSelInGrd" && itemEvent.ItemUID != @"OBSelOutGr")) return;

            double fullMOQuantity = 0;
            double previousValue = 0;
            bool rejected = false;
            var grid = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            var dataTable = grid.DataTable;
            // The grid row number is mapped to a data table row, since the row shown and the row
            // in the data table can differ.
            var dataTableRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);

            // These four columns together identify the matching routing operation input/output
            // line in the order below.
            var rtgCode = dataTable.GetValue("U_RtgCode", dataTableRowIndex).Trim();
            var rtgOprCode = dataTable.GetValue("U_RtgOprCode", dataTableRowIndex).ToString().Trim();
            var direction = dataTable.GetValue("U_Direction", dataTableRowIndex).Trim();
            var itemCode = dataTable.GetValue("U_IOOprCode", dataTableRowIndex).ToString().Trim();

            // The edited column holds a double, which is the raw value the user just entered.
            var changedValue = (double)dataTable.GetValue(itemEvent.ColUID, dataTableRowIndex);

            // The order is the per-form copy kept under "udo"; it is changed in place here and
            // written back at the end.
            IManufacturingOrder manufacturingOrder =
                (IManufacturingOrder)FormDataHolder.GetResource(FormUID, "udo");
            var manufacturingOrderRoutingOperationInputOutput =
                manufacturingOrder.RoutingOperationInputOutput.FirstOrDefault(p =>
                       p.U_RtgCode == rtgCode
                    && p.U_RtgOprCode.ToString().Equals(rtgOprCode)
                    && p.U_Direction == GetItemDirectionFormString(direction)
                    && p.U_IOOprCode.ToString().Equals(itemCode));

            // When no matching document line exists, the grid is still recalculated below, and only
            // the document write in the recalculation branch is skipped.
            if (manufacturingOrderRoutingOperationInputOutput != null)
            {

                // The old value is saved before it is overwritten, so a rejected entry can be
                // restored further down.
                if (itemEvent.ColUID == "U_Quantity")
                {
                    previousValue = manufacturingOrderRoutingOperationInputOutput.U_Quantity;
                    manufacturingOrderRoutingOperationInputOutput.U_Quantity = changedValue;
                }
                else
                {
                    previousValue = manufacturingOrderRoutingOperationInputOutput.U_Ratio;
                    manufacturingOrderRoutingOperationInputOutput.U_Ratio = changedValue;
                }
            }

            var itemType = dataTable.GetValue("U_ItemType", dataTableRowIndex).ToString().Trim();
            var baseLine = dataTable.GetValue("U_BaseLine", dataTableRowIndex).ToString().Trim();

            // TryParse sets parsedBaseLine to 0 when baseLine is not a number, and the && skips
            // the type lookup in that case.
            int parsedBaseLine = -1;
            ManufacturingComponentType itemTypeEnum = ManufacturingComponentType.Item;
            if (int.TryParse(baseLine, out parsedBaseLine) &&
                GetManufacturingComponentType(itemType, out itemTypeEnum))
            {
                // The component's full quantity on the order is the 100% reference for both ratio
                // and quantity.
                fullMOQuantity =
                    GetFullQuantityOfMOComponent(manufacturingOrder, itemType, parsedBaseLine);

                // With a full quantity of 0, checks and recalculation are skipped, which also
                // keeps the division below from dividing by zero.
                if (fullMOQuantity != 0)
                {
                    if (itemEvent.ColUID == "U_Ratio")
                    {
                        // Ratios are allowed about 1% past the range 0 to 1, so 1.01 passes and
                        // 1.02 is rejected.
                        if (changedValue > 1.01)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Blocking the event keeps the user in the cell. The rejected entry
                            // is neither kept in the document nor used below.
                            SetBubbleEvent(false);
                            rejected = true;
                        }
                        else if (changedValue < -0.01)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage(
                                    "DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            rejected = true;
                        }
                    }
                    else if (itemEvent.ColUID == "U_Quantity")
                    {
                        // Quantities get the same 1% tolerance. For example, with a full quantity
                        // of 200, an entry of 202 passes and 202.5 is rejected.
                        if (changedValue > fullMOQuantity * 1.01)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage(
                                    "DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            rejected = true;
                        }
                        else if (changedValue < -0.01)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage(
                                    "DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            rejected = true;
                        }
                    }

                    // On rejection the document line gets its old value back and the method
                    // returns early, so the order is not stored again and the sum check does not
                    // run.
                    if (rejected)
                    {
                        if (manufacturingOrderRoutingOperationInputOutput != null)
                        {
                            if (itemEvent.ColUID == "U_Quantity")
                            {
                                manufacturingOrderRoutingOperationInputOutput.U_Quantity = previousValue;
                            }
                            else
                            {
                                manufacturingOrderRoutingOperationInputOutput.U_Ratio = previousValue;
                            }
                        }
                        return;
                    }

                    if (itemEvent.ColUID == "U_Quantity")
                    {
                        // For example, with a full quantity of 200, a quantity of 50 gives a ratio
                        // of 0.25.
                        double newRatio = changedValue / fullMOQuantity;
                        if (manufacturingOrderRoutingOperationInputOutput != null)
                        {
                            manufacturingOrderRoutingOperationInputOutput.U_Ratio = newRatio;
                            // The ratio is read back from the document line, so the grid shows the
                            // value the line actually holds.
                            newRatio = manufacturingOrderRoutingOperationInputOutput.U_Ratio;
                        }
                        dataTable.SetValue("U_Ratio", dataTableRowIndex, newRatio);
                    }
                    else
                    {
                        // For example, with a full quantity of 200, a ratio of 0.3 gives a
                        // quantity of 60.
                        double newQuantity = changedValue * fullMOQuantity;
                        if (manufacturingOrderRoutingOperationInputOutput != null)
                            manufacturingOrderRoutingOperationInputOutput.U_Quantity = newQuantity;
                        dataTable.SetValue("U_Quantity", dataTableRowIndex, newQuantity);
                    }
                }
            }

            // The changed order is stored under the form again, so later events on this form see
            // the edit.
            FormDataHolder.SetResource(FormUID, "udo", manufacturingOrder);
            /*Check count*/
            if (manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                        x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine).ToList().Count > 1)
            {
                // The ratios of those lines must sum to within 1% of 1, and their quantities to
                // within 1% of the full quantity. For example, ratios of 0.6 and 0.3 sum to 0.9,
                // which triggers the prompt.
                if (manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                            x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine).Sum((q) =>
                            q.U_Ratio) < 0.99
                    ||
                    manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                            x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine).Sum((q) =>
                            q.U_Ratio) > 1.01
                    ||
                    manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                            x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine).Sum((q) =>
                            q.U_Quantity) < fullMOQuantity * 0.99
                    ||
                    manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                            x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine).Sum((q) =>
                            q.U_Quantity) > fullMOQuantity * 1.01                    )
                {
                    // A two-button Yes/No box with No as the default button; a return value of 1
                    // means the first button, Yes, was pressed.
                    var dialogResult =
                        ConnectionHolder.Application.MessageBox(
                            Translation.GetTranslatedMessage(
                                "DORBEFEN_DoYouWantOpenAllBindedOperationForThisItem"), 2, Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption"),
                            Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption"), "");

                    if (dialogResult == 1)
                    {
                        try
                        {
                            // The form is loaded in "MO" mode and filled with just this
                            // component's lines and its full quantity.
                            var form = FormDispatcher.Dispatch(@"DORBEFEN_MOOBREP").LoadForm();
                            form.DataSources.UserDataSources.Item(@"MOorBOM").Value = "MO";

                            ManufacturingOrderOperationBindAllOperationForComponentForm
                                .FillTheForm(form, manufacturingOrder,
                                    manufacturingOrder.RoutingOperationInputOutput.Where(x =>
                                            x.U_ItemType == itemTypeEnum && x.U_BaseLine == parsedBaseLine)
                                        .ToList(), fullMOQuantity);
                            // The new form gets the calling form's ID and the order, so it can
                            // work on the same data and refer back.
                            FormDataHolder.SetResource(form.UniqueID, "parentForm", itemEvent.CurrentForm.UniqueID);
                            FormDataHolder.SetResource(form.UniqueID, "MO", manufacturingOrder);
                        }
                        catch (System.Exception e)
                        {
                            // Any failure while opening the form is registered here instead of
                            // leaving the event handler.
                            ExceptionHandler.RegisterError(e.Message, true, e);
                        }
                    }
                }
            }
        }
    }
}
