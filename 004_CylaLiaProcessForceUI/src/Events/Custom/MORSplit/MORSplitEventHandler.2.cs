/*
 * Handles the events of the order split form, which splits manufacturing orders into several
 * orders. Each of the form's two grids, "prGrd" for parent orders and "chGrd" for child orders, is
 * bound to a DataTable and mirrored by a SplitModel that FormDataHolder keeps under the form's
 * UniqueID and the key "Model". Validation of the NoOfMors or MorQty cells recomputes the
 * per-order quantity, the order count and the residue, then syncs the model. When a parent row
 * changes, the model also pushes the change to its child orders. Pressing Ok writes the split into
 * the open schedule result form's model, inserting the new orders right after each source order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Items.Details.Structure;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using ItemDetails = CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSplit
{
    /// <summary>
    /// The attribute registers the handler for this form type, and HandleEvent checks the same type
    /// again for each incoming event.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSPLIT")]
    class MORSplitEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Opens the linked document or master data for the clicked link cell, using the row's
        /// DocEntry, ItemCode and Revision values from the grid's DataTable.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A click in any other column opens nothing, yet the finally block still blocks the
            // event.
            try
            {
                // Any item other than "prGrd" is read from the child table, so the parent grid
                // must keep the UID "prGrd" for its rows to resolve to "ParentData".
                var DataSourceTableName = itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase) ? "ParentData" : "ChildData";

                if (itemEvent.ColUID == "DocNum")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item(DataSourceTableName);
                    // Grid row numbers can differ from DataTable row numbers, so the grid maps the
                    // clicked row to its DataTable index before any value is read.
                    var index = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic docEntry = dt.GetValue("DocEntry", index).ToString();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.MOR);
                }

                // The item code and revision together select the bill of materials to open.
                if (itemEvent.ColUID == "ItemCode")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item(DataSourceTableName);
                    var index = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic itemCode = dt.GetValue("ItemCode", index);
                    dynamic revision = dt.GetValue("Revision", index);
                    FormOpener.OpenBillOfMaterials(itemCode, revision);
                }

                // A Revision click opens the item's detail master data, found by item code alone.
                // The revision value in the row is not used here.
                if (itemEvent.ColUID == "Revision")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item(DataSourceTableName);
                    var index = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic itemCode = dt.GetValue("ItemCode", index);
                    // The empty first argument is passed to GetItemDetailCode exactly as the other
                    // ItemUtils calls in this class pass it.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", ItemDetails.GetItemDetailCode(string.Empty, itemCode), ObjectTypes.Item);
                }
                // A Routing click opens the bill of materials technology for the row's item and
                // revision.
                if (itemEvent.ColUID == "Routing")
                {
                    var dt = itemEvent.CurrentForm.DataSources.DataTables.Item(DataSourceTableName);
                    var index = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    dynamic itemCode = dt.GetValue("ItemCode", index);
                    dynamic revision = dt.GetValue("Revision", index);
                    FormOpener.OpenBillOfMaterialsTechnology(itemCode, revision);
                }
            }
            finally
            {
                // Setting bubble to false cancels the default link action in every case, including
                // an exception or an unmatched column, so only the forms opened above are shown.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Checks an edited NoOfMors or MorQty cell and recomputes the related cells in the same
        /// row. An invalid value is rejected by showing an error in the status bar and cancelling
        /// the event. After a change to a parent row, the linked child orders are recalculated and
        /// the child grid is reloaded.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Freezing stops the form from redrawing while several cells are written. The
                // finally block unfreezes it, even if an exception is thrown.
                itemEvent.CurrentForm.Freeze(true);
                if (itemEvent.EventType == BoEventTypes.et_VALIDATE && itemEvent.ItemUID == "prGrd" || itemEvent.ItemUID == "chGrd")
                {
                    // The split model is null when no model was stored for this form, and then no
                    // work is done.
                    var model = ((SplitModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));

                    if (model != null)
                    {
                        var updateChildFlag = false;
                        // The same grid-to-table mapping as in the link handler: "prGrd" uses
                        // ParentData and every other grid uses ChildData.
                        var DataSourceTableName = itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase) ? "ParentData" : "ChildData";
                        var dt = itemEvent.CurrentForm.DataSources.DataTables.Item(DataSourceTableName);
                        var row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                        // The hidden Key column links a DataTable row to its ManufacturingOrder in
                        // the model's parent or child list.
                        var key = dt.GetValue("Key", row);
                        ManufacturingOrder mor = null;
                        // Parent rows are looked up only in ParentMORs and child rows only in
                        // ChildMORs.
                        if (DataSourceTableName.Equals("ParentData", StringComparison.InvariantCultureIgnoreCase))
                            mor = model.ParentMORs.Where(p => p.Key == key).FirstOrDefault();
                        else
                            mor = model.ChildMORs.Where(p => p.Key == key).FirstOrDefault();
                        // The mode is passed to UpdateChilds only when a parent row changes. Each
                        // case sets it to match the column that was edited.
                        SplitMode mode = SplitMode.MornoOfMor;
                        switch (itemEvent.ColUID)
                        {
                            case "NoOfMors":
                                {
                                    // The new cell value is compared with the value last stored in
                                    // the model, so re-validating an unchanged cell does no work.
                                    int newNoMors = dt.GetValue("NoOfMors", row);
                                    if (newNoMors != mor.SplitNrOfMors)
                                    {
                                        var manageType = ItemUtils.GetItemManageType(string.Empty, mor.U_ItemCode);
                                        double newQty = dt.GetValue("Quantity", row);
                                        var nrOfDecimal = SplitModel.GetQtyDecimalPlaces();
                                        // Zero or a negative count is rejected. Cancelling the
                                        // event keeps the cell invalid, and the DataTable row is
                                        // not recalculated.
                                        if (newNoMors <= 0)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AllocQnGreat0"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            this.SetBubbleEvent(false);
                                        }
                                        else if (((newQty / newNoMors) < 1) && manageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NrOfMorHighThanQty"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            this.SetBubbleEvent(false);
                                        }
                                        else
                                        {
                                            // Both values start at zero, and only the branch
                                            // chosen below fills them.
                                            double newMorQty = 0;
                                            double newResidueQty = 0;

                                            // For items whose manage type is not "S", the quantity
                                            // per order is cut down, not rounded, to the
                                            // configured number of decimal places. The remainder
                                            // goes into ResidueQty.
                                            if (!manageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // Example with 2 decimals: 10 / 3 = 3.3333, times
                                                // 100 gives 333.33, floor gives 333, divided by 100
                                                // gives 3.33. The outer Math.Round removes
                                                // floating-point noise left by the division.
                                                newMorQty = Math.Round(Math.Floor((newQty / newNoMors) * (Math.Pow(10, nrOfDecimal))) / (Math.Pow(10, nrOfDecimal)), nrOfDecimal);
                                                dt.SetValue("MorQty", row, newMorQty);
                                                // Continuing the example: 10 - 3.33 * 3 = 0.01, so
                                                // the three orders of 3.33 plus the residue add up
                                                // to the full 10.
                                                newResidueQty = Math.Round(newQty - (newMorQty * newNoMors), nrOfDecimal);
                                                dt.SetValue("ResidueQty", row, newResidueQty);
                                            }
                                            else
                                            {
                                                // For manage type "S", quantities are whole units.
                                                // Example: 10 / 3 gives MorQty 3.
                                                newMorQty = Math.Floor(newQty / newNoMors);
                                                dt.SetValue("MorQty", row, newMorQty);
                                                // Continuing the example: 10 % (3 * 3) = 1, so
                                                // ResidueQty becomes 1. The earlier check that
                                                // newQty / newNoMors is at least 1 keeps the divisor
                                                // above zero.
                                                newResidueQty = Math.Floor(newQty % (newMorQty * newNoMors));
                                                dt.SetValue("ResidueQty", row, newResidueQty);
                                            }
                                            // The count is written back after the quantities so
                                            // that the row shows the accepted value.
                                            dt.SetValue("NoOfMors", row, newNoMors);

                                            // Only an edit to a parent row flags the child orders
                                            // for recalculation. Child-row edits stay local to
                                            // their own row.
                                            if (itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                updateChildFlag = true;
                                                mode = SplitMode.MornoOfMor;
                                            }

                                        }
                                    }
                                }
                                break;
                            // Editing the per-order quantity derives the number of orders and the
                            // residue from the total Quantity.
                            case "MorQty":
                                {
                                    double newMorQty = dt.GetValue("MorQty", row);
                                    // No work is done if the value equals the split quantity
                                    // already stored in the model.
                                    if (newMorQty != mor.SplitMORQty)
                                    {
                                        double newQty = dt.GetValue("Quantity", row);
                                        var manageType = ItemUtils.GetItemManageType(string.Empty, mor.U_ItemCode);
                                        var nrOfDecimal = SplitModel.GetQtyDecimalPlaces();
                                        // For manage type "S", the typed quantity is floored
                                        // before validation, so an entry of 0.5 becomes 0 and is
                                        // then rejected as not greater than zero.
                                        if (manageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            newMorQty = Math.Floor(newMorQty);
                                        }
                                        // Two checks apply: the per-order quantity must be
                                        // positive and may not exceed the row's total Quantity.
                                        if (newMorQty <= 0)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AllocQnGreat0"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            this.SetBubbleEvent(false);
                                        }
                                        else if (newMorQty > newQty)
                                        {
                                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_SplitQtyHigherThanSourceQty"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                            this.SetBubbleEvent(false);
                                        }
                                        else
                                        {
                                            // Example: total 10 and 4 per order give floor(10 / 4)
                                            // = 2 orders, with residue 10 - 8 = 2, rounded to the
                                            // configured decimals.
                                            if (!manageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // Convert.ToInt32 receives a value that is already
                                                // floored, so no rounding happens in the conversion.
                                                int newNrOfMors = Convert.ToInt32(Math.Floor(newQty / newMorQty));
                                                double residueQty = Math.Round(newQty - (newMorQty * (double)newNrOfMors), nrOfDecimal);
                                                dt.SetValue("ResidueQty", row, residueQty);
                                                dt.SetValue("NoOfMors", row, newNrOfMors);
                                            }
                                            else
                                            {
                                                // The total is floored as well. All of Quantity,
                                                // MorQty, NoOfMors and ResidueQty are then whole
                                                // numbers and are written back together.
                                                newQty = Math.Floor(newQty);
                                                int newNrOfMors = Convert.ToInt32(Math.Floor(newQty / newMorQty));
                                                // Example: total 10 and 4 per order give 2 orders
                                                // and 10 % 8 = 2. Because newMorQty never exceeds
                                                // newQty, the order count is at least 1 and the
                                                // divisor is not zero.
                                                double residueQty = Math.Floor(newQty % (newMorQty * (double)newNrOfMors));
                                                dt.SetValue("ResidueQty", row, residueQty);
                                                dt.SetValue("NoOfMors", row, newNrOfMors);
                                                // Quantity and MorQty are written back here because
                                                // flooring may have changed both from what the user
                                                // entered.
                                                dt.SetValue("Quantity", row, newQty);
                                                dt.SetValue("MorQty", row, newMorQty);
                                            }

                                            // A parent edit here selects the mode MorQtyByMor,
                                            // which later places the residue in an extra order
                                            // instead of adding it to the last split order.
                                            if (itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                updateChildFlag = true;
                                                mode = SplitMode.MorQtyByMor;
                                            }
                                        }
                                    }
                                }
                                break;
                        }

                        // The model is reloaded from the form after every validate of these grids,
                        // rejected edits included, so it always matches the DataTables.
                        model.LoadFromForm(itemEvent.CurrentForm);
                        // Child recalculation runs after LoadFromForm, so UpdateChilds sees the
                        // parent's new split values.
                        if(updateChildFlag)
                        {
                            model.UpdateChilds(mor, mode);
                            model.LoadChildMorToForm(itemEvent.CurrentForm);
                        }
                    }
                }
            }
            finally
            {
                // Unfreezing in finally keeps the form usable even if a lookup or conversion above
                // throws.
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Handles the form's buttons and the parent grid. Ok applies the split to the schedule
        /// result form and closes this form. Cancel closes this form without changes. SlUnSl
        /// toggles the Create flag of the selected rows. A click on the parent grid shows the
        /// descendants of the selected parents in the child grid.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "Ok":

                    Form form = null;
                    try
                    {
                        // GetForm throws a COMException when no form of this type with count 1 is
                        // open. That case is treated as having no target form, and the split form
                        // still closes.
                        form = ConnectionHolder.Application.Forms.GetForm("DORBEFEN_MORSEMRESH", 1);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        // With no schedule result form open, the split is not applied anywhere.
                        form = null;
                    }

                    if (form != null)
                    {
                        // The schedule result model is reloaded from its form first, so edits made
                        // there are kept before new orders are inserted.
                        var scheduleModel = ((ScheduleResultModel)FormDataHolder.GetResource(form.UniqueID, "Model"));
                        if (scheduleModel != null)
                        {
                            scheduleModel.LoadFromForm(form);
                            var splitModel = ((SplitModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));
                            if (splitModel != null)
                            {
                                Dictionary<string, List<IManufacturingOrder>> newMorNoDictionary = new Dictionary<string, List<IManufacturingOrder>>();

                                // Only parent orders marked Create are split. Each split order's
                                // new copies are recorded in the dictionary under the source
                                // order's Key so that child orders can be attached to them later.
                                foreach (ManufacturingOrder parentMOR in splitModel.ParentMORs.Where(p => p.Create))
                                {
                                    // The parent's CloneSalesReference flag is pushed to all of
                                    // its descendants before any order is copied, so the child
                                    // loop below copies with the parent's choice.
                                    UpdateCloneSalesOrderPropForChilds(parentMOR, splitModel);
                                    // The split applies to the schedule result entry with the same
                                    // Key. A parent that has no matching entry is skipped.
                                    var mor = scheduleModel.Results.Results.Where(p => (p as ManufacturingOrder).Key == parentMOR.Key).FirstOrDefault();
                                    if (mor != null)
                                    {
                                        // The position is needed so that the new orders can be
                                        // inserted directly after the source order.
                                        var index = scheduleModel.Results.Results.FindIndex(a => (a as ManufacturingOrder).Key == parentMOR.Key);
                                        // The source order keeps one share of the split, so the
                                        // loop below creates only SplitNrOfMors - 1 more orders.
                                        mor.U_Quantity = parentMOR.SplitMORQty;
                                        List<IManufacturingOrder> newMorNo = new List<IManufacturingOrder>();
                                        // Example in MornoOfMor mode: 3 orders of 3.33 with a
                                        // residue of 0.01. The source keeps 3.33, and two new
                                        // orders get 3.33 and 3.34, because the last new order
                                        // also takes the residue.
                                        for (int i = 1; i < parentMOR.SplitNrOfMors; i++)
                                        {
                                            var newMor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MOR);
                                            newMor.U_BOMCode = mor.U_BOMCode;
                                            newMor.Series = mor.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = (mor as ManufacturingOrder).Level;
                                            newMor.U_Quantity = parentMOR.SplitMORQty;

                                            // The residue is added to the last new order only when
                                            // the split count was the value entered. With a count
                                            // of 1 the loop does not run, and the residue is not
                                            // placed in any order.
                                            if (parentMOR.SplitResidueQty > 0 && (i + 1) == parentMOR.SplitNrOfMors && parentMOR.SplitMode == SplitMode.MornoOfMor)
                                            {
                                                newMor.U_Quantity += parentMOR.SplitResidueQty;
                                            }

                                            // The new order copies the source order's planned
                                            // dates, production data and delivery values. The
                                            // parent reference and sales order lines are copied
                                            // only when their flags are set on the parent row.
                                            CopyMorProperties(newMor, mor, parentMOR.UpdateParentReference, parentMOR.CloneSalesReference);
                                            newMorNo.Add(newMor);
                                        }
                                        // In MorQtyByMor mode the residue becomes its own order.
                                        // Example: total 10 and 4 per order give the source order
                                        // 4, one new order of 4 and a residue order of 2.
                                        if (parentMOR.SplitResidueQty > 0 && parentMOR.SplitMode == SplitMode.MorQtyByMor)
                                        {
                                            var residueMor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MOR);
                                            residueMor.U_BOMCode = mor.U_BOMCode;
                                            residueMor.Series = mor.Series;
                                            (residueMor as ManufacturingOrder).Create = true;
                                            (residueMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (residueMor as ManufacturingOrder).Level = (mor as ManufacturingOrder).Level;
                                            residueMor.U_Quantity = parentMOR.SplitResidueQty;
                                            CopyMorProperties(residueMor, mor, parentMOR.UpdateParentReference, parentMOR.CloneSalesReference);
                                            newMorNo.Add(residueMor);
                                        }
                                        // The dictionary key is the source order's Key. It is read
                                        // in UpdateChilsReferences to spread child copies across
                                        // this parent's new orders.
                                        newMorNoDictionary.Add((mor as ManufacturingOrder).Key, newMorNo);
                                        // The new orders are inserted as one block right after the
                                        // source, so the order of the result list is kept for the
                                        // other entries.
                                        scheduleModel.Results.Results.InsertRange(index + 1, newMorNo);
                                    }
                                }


                                // Child orders are split in the same way as parents. The parent
                                // dictionary is built first, so child copies can be linked to
                                // parent copies already created.
                                foreach (ManufacturingOrder childMOR in splitModel.ChildMORs.Where(c => c.Create))
                                {
                                    var mor = scheduleModel.Results.Results.Where(p => (p as ManufacturingOrder).Key == childMOR.Key).FirstOrDefault();
                                    if (mor != null)
                                    {
                                        // The index is taken after the parent insertions, so it
                                        // reflects the list as changed so far.
                                        var index = scheduleModel.Results.Results.FindIndex(a => (a as ManufacturingOrder).Key == childMOR.Key);
                                        mor.U_Quantity = childMOR.SplitMORQty;
                                        List<IManufacturingOrder> newMorNo = new List<IManufacturingOrder>();
                                        // Same quantity rule as the parent loop. The new orders
                                        // take their Level from the child row, while the residue
                                        // order takes it from the schedule result entry.
                                        for (int i = 1; i < childMOR.SplitNrOfMors; i++)
                                        {
                                            var newMor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MOR);
                                            newMor.U_BOMCode = mor.U_BOMCode;
                                            newMor.Series = mor.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = childMOR.Level;
                                            newMor.U_Quantity = childMOR.SplitMORQty;

                                            // The residue goes to the last new order in MornoOfMor
                                            // mode, exactly as in the parent loop.
                                            if (childMOR.SplitResidueQty > 0 && (i + 1) == childMOR.SplitNrOfMors && childMOR.SplitMode == SplitMode.MornoOfMor)
                                            {
                                                newMor.U_Quantity += childMOR.SplitResidueQty;
                                            }

                                            // Child copies never copy the parent order reference.
                                            // Their links to parents are set by
                                            // UpdateChilsReferences instead.
                                            CopyMorProperties(newMor, mor, false, childMOR.CloneSalesReference);
                                            newMorNo.Add(newMor);
                                        }
                                        // In MorQtyByMor mode a separate residue order is added,
                                        // as for parents.
                                        if (childMOR.SplitResidueQty > 0 && childMOR.SplitMode == SplitMode.MorQtyByMor)
                                        {
                                            var residueMor = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MOR);
                                            residueMor.U_BOMCode = mor.U_BOMCode;
                                            residueMor.Series = mor.Series;
                                            (residueMor as ManufacturingOrder).Create = true;
                                            (residueMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (residueMor as ManufacturingOrder).Level = (mor as ManufacturingOrder).Level;
                                            residueMor.U_Quantity = childMOR.SplitResidueQty;
                                            CopyMorProperties(residueMor, mor, false, childMOR.CloneSalesReference);
                                            newMorNo.Add(residueMor);
                                        }
                                        // The links must be set before this child's own entry is
                                        // added, because the function reads only the entries of
                                        // the child's parent.
                                        UpdateChilsReferences(mor, newMorNo, newMorNoDictionary);
                                        // The child's copies are also recorded, so a grandchild
                                        // handled later in this loop can be spread across them.
                                        newMorNoDictionary.Add((mor as ManufacturingOrder).Key, newMorNo);
                                        scheduleModel.Results.Results.InsertRange(index + 1, newMorNo);
                                    }
                                }

                                // After all insertions the schedule model recomputes the
                                // properties it links to its orders and then redraws its form.
                                scheduleModel.UpdateAttachedProperies();
                                scheduleModel.LoadToForm(form);
                            }
                        }
                    }
                    // The split form is closed in every Ok path, also when no target form or model
                    // was found.
                    itemEvent.CurrentForm.Close();
                    break;
                // Cancel discards the model's changes simply by closing the form.
                case "Cancel":
                    itemEvent.CurrentForm.Close();
                    break;
                // Toggles Create between "Y" and "N" for the selected rows in both grids, then
                // reloads the model so that Ok sees the new flags.
                case "SlUnSl":
                    {
                        // The form is frozen while several cells change. The finally block
                        // releases the COM wrappers and unfreezes the form.
                        itemEvent.CurrentForm.Freeze(true);
                        var uniItem = itemEvent.CurrentForm.Items.Item("prGrd");
                        var uniGrd = (uniItem.Specific as Grid);
                        var mixedItem = itemEvent.CurrentForm.Items.Item("chGrd");
                        var mixedGrd = (mixedItem.Specific as Grid);
                        try
                        {
                            // SelectedRows.Item returns rows in the order they were selected, and
                            // each row is flipped once.
                            for (int j = 0; j < uniGrd.Rows.SelectedRows.Count; j++)
                            {
                                var row = uniGrd.Rows.SelectedRows.Item(j, BoOrderType.ot_SelectionOrder);
                                string value = uniGrd.DataTable.GetValue("Create", row);
                                // Any value other than "Y", including an empty one, becomes "Y".
                                value = value.Equals("Y", StringComparison.InvariantCultureIgnoreCase) ? "N" : "Y";
                                uniGrd.DataTable.SetValue("Create", row, value);
                            }
                            for (int j = 0; j < mixedGrd.Rows.SelectedRows.Count; j++)
                            {
                                var row = mixedGrd.Rows.SelectedRows.Item(j, BoOrderType.ot_SelectionOrder);
                                string value = mixedGrd.DataTable.GetValue("Create", row);
                                value = value.Equals("Y", StringComparison.InvariantCultureIgnoreCase) ? "N" : "Y";
                                mixedGrd.DataTable.SetValue("Create", row, value);
                            }
                            // Without this reload, Ok would still use the Create flags from the
                            // last validate.
                            var splitModel = ((SplitModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));
                            if (splitModel != null)
                            {
                                splitModel.LoadFromForm(itemEvent.CurrentForm);
                            }
                        }
                        finally
                        {
                            // The grid and item COM objects are released explicitly after each
                            // use, even when an exception is thrown.
                            Memory.ReleaseComObject(mixedGrd, mixedItem, uniGrd, uniItem);
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                    break;
                // Selecting parent rows narrows the child grid to all descendants of those
                // parents.
                case "prGrd":
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        var uniItem = itemEvent.CurrentForm.Items.Item("prGrd");
                        var uniGrd = (uniItem.Specific as Grid);
                        var mixedItem = itemEvent.CurrentForm.Items.Item("chGrd");
                        var mixedGrd = (mixedItem.Specific as Grid);
                        try
                        {
                            // Unlike the other cases, this one has no null check, so a stored
                            // split model is required here.
                            var splitModel = ((SplitModel)FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model"));
                            var selectedChilds = new List<ManufacturingOrder>();
                            for (int j = 0; j < uniGrd.Rows.SelectedRows.Count; j++)
                            {
                                var row = uniGrd.Rows.SelectedRows.Item(j, BoOrderType.ot_SelectionOrder);
                                // The grid row index is used directly as the index into
                                // ParentMORs, so the parent grid's rows must stay in the same
                                // order as that list.
                                var currenMor = splitModel.ParentMORs[row];

                                // Each parent gets a fresh list, so descendants shared by two
                                // selected parents appear twice in the combined selection.
                                selectedChilds.AddRange(GetChilds(currenMor, new List<ManufacturingOrder>(), splitModel.ChildMORs));
                            }
                            // The selection is stored on the model before the child grid is
                            // reloaded. LoadChildMorToForm reads it from there.
                            splitModel.SelectedChildMORs = selectedChilds;
                            splitModel.LoadChildMorToForm(itemEvent.CurrentForm);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(mixedGrd, mixedItem, uniGrd, uniItem);
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Copies the parent's CloneSalesReference flag to every descendant of the parent, at any
        /// depth. Null arguments do nothing.
        /// </summary>
        private void UpdateCloneSalesOrderPropForChilds(ManufacturingOrder parentMOR, SplitModel model)
        {
            if (parentMOR != null && model != null)
            {
                // GetChilds always returns the list it was given, so the null check below never
                // skips the loop.
                var childs = GetChilds(parentMOR, new List<ManufacturingOrder>(), model.ChildMORs);
                if (childs != null)
                {
                    foreach (var child in childs)
                    {
                        // Descendants lose any flag of their own and always follow the parent.
                        child.CloneSalesReference = parentMOR.CloneSalesReference;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the parent links of newly created child copies. When the child's first parent was
        /// split in this run, the copies go round-robin across that parent's new orders. With 3
        /// copies and 2 new parent orders the parents become A1, A2, A1. Without such an entry, and
        /// with exactly one existing parent, each copy gets that parent.
        /// </summary>
        private void UpdateChilsReferences(IManufacturingOrder originalChild, List<IManufacturingOrder> childsList, Dictionary<string, List<IManufacturingOrder>> parentDictionary)
        {
            // Only the first parent is used. The copies go to that parent's new orders when it was
            // split in this run, else to the single existing parent.
            if (parentDictionary != null && (originalChild as ManufacturingOrder).Parents != null && (originalChild as ManufacturingOrder).Parents.Count > 0)
            {
                List<IManufacturingOrder> morNo;
                // TryGetValue leaves morNo null when the first parent was not split in this run,
                // which leads to the fallback branch.
                parentDictionary.TryGetValue((((originalChild as ManufacturingOrder).Parents[0] as ManufacturingOrder).Key), out morNo);
                // The round-robin covers only the parent's new orders, never the original parent,
                // which keeps its link to the original child.
                if (morNo != null && morNo.Count > 0)
                {
                    var newMorIndex = 0;
                    foreach (var child in childsList)
                    {
                        // The index wraps to the start once every new parent order has been used.
                        if (newMorIndex == morNo.Count)
                        {
                            newMorIndex = 0;
                        }
                        (child as ManufacturingOrder).Parents.Add(morNo[newMorIndex]);
                        newMorIndex++;
                    }
                }
                else if ((originalChild as ManufacturingOrder).Parents != null && (originalChild as ManufacturingOrder).Parents.Count == 1)
                {
                    // Every copy is linked to the same single parent, the one the original child
                    // has.
                    foreach (var child in childsList)
                    {
                        (child as ManufacturingOrder).Parents.Add((originalChild as ManufacturingOrder).Parents.First());
                    }

                }
            }
        }

        /// <summary>
        /// Copies scheduling and production fields from the source order to a new split order. The
        /// quantity, BOM code and series are set by the caller. For a subcontracted production type
        /// the subcontractor code is copied too. The parent order reference and sales order lines
        /// are copied only when their flags are set.
        /// </summary>
        private void CopyMorProperties(IManufacturingOrder updateMOR, IManufacturingOrder baseMOR, bool updateParentReference, bool cloneSalesReference)
        {
            updateMOR.U_PlannedStartDate = baseMOR.U_PlannedStartDate;
            updateMOR.U_PlannedStartTime = baseMOR.U_PlannedStartTime;
            updateMOR.U_PlannedEndDate = baseMOR.U_PlannedEndDate;
            updateMOR.U_PlannedEndTime = baseMOR.U_PlannedEndTime;
            updateMOR.U_RequiredDate = baseMOR.U_RequiredDate;
            updateMOR.U_RequiredTime = baseMOR.U_RequiredTime;
            updateMOR.U_AbsManTime = baseMOR.U_AbsManTime;
            updateMOR.U_ProdType = baseMOR.U_ProdType;
            // The production type is copied first, so this check sees the source's type.
            if(updateMOR.U_ProdType == API.Enumerators.ProductionType.Subcontracted)
            {
                updateMOR.U_SubcontractorCode = baseMOR.U_SubcontractorCode;
            }
            (updateMOR as ManufacturingOrder).DeliveryDateTime = (baseMOR as ManufacturingOrder).DeliveryDateTime;
            (updateMOR as ManufacturingOrder).InternalLeadTime = (baseMOR as ManufacturingOrder).InternalLeadTime;
            (updateMOR as ManufacturingOrder).OriginalDeliveryDateTime = (baseMOR as ManufacturingOrder).OriginalDeliveryDateTime;
            // When the flag is off, the new order keeps the parent reference it got at creation.
            if (updateParentReference)
            {
                updateMOR.U_ParentMorDocEntry = baseMOR.U_ParentMorDocEntry;
                updateMOR.U_ParentMorDocNum = baseMOR.U_ParentMorDocNum;
            }
            // Sales order lines are copied only when the source row is set to clone its sales
            // reference.
            if (cloneSalesReference)
            {
                // One sales-order line is added for each filled line of the source. The quantity
                // is the source order's full quantity, and the line number comes from that source
                // line.
                foreach (var so in baseMOR.SalesOrders.Where(l => l.IsRowFilled()))
                {
                    // The SalesOrders object works like a cursor: the fields are set on the
                    // current line, and Add() stores it and moves on.
                    updateMOR.SalesOrders.U_DocEntry = so.U_DocEntry;
                    updateMOR.SalesOrders.U_DocNo = so.U_DocNo;
                    updateMOR.SalesOrders.U_ItemCode = updateMOR.U_ItemCode;
                    updateMOR.SalesOrders.U_ItemName = updateMOR.U_Description;
                    updateMOR.SalesOrders.U_Quantity = baseMOR.U_Quantity;
                    updateMOR.SalesOrders.U_LineNo = so.U_LineNo;
                    updateMOR.SalesOrders.Add();
                }
                // With more than one line, the current line is moved back to the one before the
                // last.
                if (updateMOR.SalesOrders.Count > 1)
                {
                    updateMOR.SalesOrders.SetCurrentLine(updateMOR.SalesOrders.Count - 2);
                }
            }

        }

        /// <summary>
        /// Collects all descendants of an order, level by level, by recursion. The first call
        /// passes an empty list and the parent, and gets the direct children. Each later call, with
        /// the parent set to null, adds children of anything collected so far. Example: P→C1→G1
        /// gives [C1] first, then [C1, G1]. A pass that adds nothing ends the recursion. Orders
        /// already in the list are skipped, so cycles cannot loop forever.
        /// </summary>
        private IEnumerable<ManufacturingOrder> GetChilds(ManufacturingOrder mor, List<ManufacturingOrder> childs, List<ManufacturingOrder> childMORs)
        {
            // The count before this pass shows whether the pass found anything new.
            var count = childs.Count;
            // With a null order and an empty list, nothing is added and the list is returned
            // empty.
            if (childs.Count == 0 && mor != null)
            {
                // Parents.Contains matches against the ManufacturingOrder objects held in each
                // child's Parents list.
                childs.AddRange(childMORs.Where(c => c.Parents.Contains(mor) && !childs.Any(p => p == c)));
            }
            else if (childs.Count > 0)
            {
                // Matches are gathered in a separate list because the list being enumerated cannot
                // change inside the loop. The extra check stops a child with two collected parents
                // from being added twice.
                List<ManufacturingOrder> childsByParent = new List<ManufacturingOrder>();
                foreach (var child in childs)
                {
                    // Each pass scans the children of every order collected so far, including
                    // those already expanded. Orders already present are filtered out.
                    childsByParent.AddRange(childMORs.Where(c => c.Parents.Contains(child) && !childs.Any(p => p == c) && !childsByParent.Any(p => p == c)));
                }
                childs.AddRange(childsByParent);
            }

            // Growth means the newest level may have children of its own, so another pass is
            // needed.
            if (childs.Count != count)
            {
                // Passing null makes the next call take the expansion branch, since the list is no
                // longer empty.
                return GetChilds(null, childs, childMORs);
            }
            else
            {
                return childs;
            }
        }

        /// <summary>
        /// Ensures that only events from forms of this type reach the handler's methods.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MORSPLIT";
        }

        /// <summary>
        /// The resize layout is loaded once per handler instance. The restore helper is set up
        /// alongside it.
        /// </summary>
        public MORSplitEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// The layout is read from the form XML under the working directory, so the program must
        /// run with that folder as its current directory.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The path is built with forward slashes, which Windows file APIs also accept.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "/UI/Forms/Custom/MORSPlit/DORBEFEN_MORSplitForm.xml");
        }

        /// <summary>
        /// Lays out the form's controls again from the XML resize information after each resize.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are skipped, so only a visible form is re-laid out.
            if (itemEvent.CurrentForm.Visible)
            {

                Form fm = itemEvent.CurrentForm;

                {

                    formresizer.Resize(ref fm);
                }

            }
        }
    }
}
