/*
 * Handles the events of the manufacturing-order split dialog (form type DORBEFEN_MORSPLIT), which
 * shows parent orders in the prGrd grid and child orders in the chGrd grid. A SplitModel is stored
 * per form in FormDataHolder under "Model". Edits to the order count or per-order quantity are
 * validated and recalculated in the grid, then synced back into the model, and parent edits are
 * passed on to the children. Pressing Ok turns each row marked Create into extra manufacturing
 * orders. These are inserted into the model of the open DORBEFEN_MORSEMRESH form, and parent and
 * child references are rewired between the copies. Link buttons on the grids open the linked
 * order, bill of materials, routing or item master.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Messages.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORSplit
{
    using ManufacturingOrder = CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder;

    /// <summary>
    /// Binds this handler to the split form type; HandleEvent below applies the same form-type
    /// check to each incoming item event.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSPLIT")]
    internal class MORSplitEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Opens the record behind a link-button cell; the column that was pressed decides which
        /// form opens, and both grids are handled the same way.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any item other than prGrd is treated as the child grid and reads from the
                // ChildData table.
                string dataSource = itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase) ? "ParentData" : "ChildData";
                if (itemEvent.ColUID == "DocNum")
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dataSource);
                    // Converts the visible grid row to its data-table row, so the lookup still
                    // hits the right record when the grid is sorted or grouped.
                    int row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var entry = dataTable.GetValue("DocEntry", row).ToString();
                    // Opens the manufacturing order by its DocEntry, not by the DocNum shown in
                    // the cell.
                    FormOpener.OpenDocumentForm("DORBEFEN_6", entry, ObjectTypes.ManufacturingOrder);
                }
                // ItemCode and Routing both pass the row's item code and revision, so the bill of
                // materials or its routing opens at the revision shown.
                if (itemEvent.ColUID == "ItemCode")
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dataSource);
                    int row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataTable.GetValue("ItemCode", row);
                    var revision = dataTable.GetValue("Revision", row);
                    FormOpener.OpenBillOfMaterials(itemCode, revision);
                    return;
                }
                if (itemEvent.ColUID == "Revision")
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dataSource);
                    int row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataTable.GetValue("ItemCode", row);
                    // The item master form is opened by the item detail code worked out from the
                    // row's item code; the revision value itself is not read here.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, itemCode), ObjectTypes.ItemMasterData);
                    return;
                }
                if (itemEvent.ColUID == "Routing")
                {
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dataSource);
                    int row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                    var itemCode = dataTable.GetValue("ItemCode", row);
                    var revision = dataTable.GetValue("Revision", row);
                    FormOpener.OpenBillOfMaterialsTechnology(itemCode, revision);
                    return;
                }
            }
            finally
            {
                // Runs in finally, so the default link behaviour is cancelled for every link press
                // on this form, including columns not handled above and calls that throw.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Recalculates the split values of a grid row after the user edits NoOfMors or MorQty. It
        /// then reloads the model from the form and, for parent-row edits, pushes the change down
        /// to the child orders.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The form stays frozen during the many cell writes below; the finally block
                // always unfreezes it, even if an exception is thrown.
                itemEvent.CurrentForm.Freeze(true);
                // Because && binds tighter than ||, this accepts validate events from prGrd and
                // any event for chGrd.
                if (itemEvent.EventType == SAPbouiCOM.BoEventTypes.et_VALIDATE && itemEvent.ItemUID == "prGrd" || itemEvent.ItemUID == "chGrd")
                {
                    // The model is stored per form under its UniqueID; if there is none, nothing
                    // is recalculated.
                    SplitModel model = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    if (model != null)
                    {
                        bool updateChilds = false;
                        string dataSource = itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase) ? "ParentData" : "ChildData";
                        var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(dataSource);
                        int row = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                        // The hidden Key column ties a grid row to its ManufacturingOrder in the
                        // model's parent or child list.
                        var key = dataTable.GetValue("Key", row);
                        ManufacturingOrder editedMor = null;
                        if (dataSource.Equals("ParentData", StringComparison.InvariantCultureIgnoreCase))
                            editedMor = model.ParentMORs.Where(p => p.Key == key).FirstOrDefault();
                        else
                            editedMor = model.ChildMORs.Where(p => p.Key == key).FirstOrDefault();
                        // Passed to UpdateChilds only when updateChilds becomes true; each
                        // parent-side edit sets its own mode below.
                        var splitMode = SplitMode.Qty;

                        switch (itemEvent.ColUID)
                        {
                            case "NoOfMors":
                                int newNoOfMors = dataTable.GetValue("NoOfMors", row);
                                // Recalculation runs only when the entered count differs from the
                                // value already in the model, so re-validating an unchanged cell
                                // writes nothing.
                                if (newNoOfMors != editedMor.SplitNrOfMors)
                                {
                                    string itemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, editedMor.U_ItemCode);
                                    double sourceQty = dataTable.GetValue("Quantity", row);
                                    // Number of decimals used to truncate non-serial quantities.
                                    int qtyDecimalPlaces = SplitModel.GetQtyDecimalPlaces();
                                    // Zero or a negative count is rejected with a status-bar error
                                    // and the event is cancelled; the break leaves the switch, but
                                    // the model is still reloaded from the form below.
                                    if (newNoOfMors <= 0)
                                    {
                                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AllocQnGreat0"), SAPbouiCOM.BoMessageTime.bmt_Short,
                                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        break;
                                    }

                                    // Serial-managed items ("S") need at least one whole unit per
                                    // order. For example, quantity 2 over 3 orders gives 0.67 and
                                    // is rejected, which also keeps newMORQty above zero in the
                                    // serial branch.
                                    if (sourceQty / newNoOfMors < 1 && itemManageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_NrOfMorHighThanQty"), SAPbouiCOM.BoMessageTime.bmt_Short,
                                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        break;
                                    }

                                    var newMORQty = 0.0;
                                    var residueQty = 0.0;
                                    if (!itemManageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Truncates, rather than rounds, the per-order quantity to
                                        // the allowed decimals so the orders never exceed the
                                        // source. For example, 10 over 3 orders at 2 decimals
                                        // gives floor(333.33)/100 = 3.33, and the residue is 10 -
                                        // 9.99 = 0.01.
                                        newMORQty = Math.Round(Math.Floor((sourceQty / newNoOfMors) * Math.Pow(10, qtyDecimalPlaces)) / Math.Pow(10, qtyDecimalPlaces), qtyDecimalPlaces);
                                        dataTable.SetValue("MorQty", row, newMORQty);
                                        residueQty = Math.Round(sourceQty - (newMORQty * newNoOfMors), qtyDecimalPlaces);
                                        dataTable.SetValue("ResidueQty", row, residueQty);
                                    }
                                    else
                                    {
                                        // Serial items get whole units only. For example, 10 over
                                        // 3 orders gives 3 each, and 10 % 9 leaves a residue of 1.
                                        newMORQty = Math.Floor(sourceQty / newNoOfMors);
                                        dataTable.SetValue("MorQty", row, newMORQty);
                                        residueQty = Math.Floor(sourceQty % (newMORQty * newNoOfMors));
                                        dataTable.SetValue("ResidueQty", row, residueQty);
                                    }

                                    dataTable.SetValue("NoOfMors", row, newNoOfMors);

                                    // Only edits in the parent grid cascade to the child orders. A
                                    // changed order count is passed on as SplitMode.Qty.
                                    if (itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        updateChilds = true;
                                        splitMode = SplitMode.Qty;
                                    }
                                }
                                break;

                            // The reverse calculation: the user gives the quantity per order, and
                            // the order count and residue are derived from the row's Quantity.
                            case "MorQty":
                                double newMorQty = dataTable.GetValue("MorQty", row);
                                if (newMorQty != editedMor.SplitMORQty)
                                {
                                    double qtyToAlloc = dataTable.GetValue("Quantity", row);
                                    string itemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, editedMor.U_ItemCode);
                                    // Serial-managed items take only whole units per order.
                                    if (itemManageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                        newMorQty = Math.Floor(newMorQty);
                                    int qtyDecimalPlaces = SplitModel.GetQtyDecimalPlaces();
                                    // Unlike the NoOfMors case, the rejection paths here do not
                                    // break early, but the result is the same: no cell values are
                                    // written, and the model is still reloaded from the form after
                                    // the switch.
                                    if (newMorQty <= 0)
                                    {
                                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AllocQnGreat0"), SAPbouiCOM.BoMessageTime.bmt_Short,
                                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    else if (newMorQty > qtyToAlloc)
                                    {
                                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SplitQtyHigherThanSourceQty"), SAPbouiCOM.BoMessageTime.bmt_Short,
                                            SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                    }
                                    else
                                    {
                                        if (!itemManageType.Equals("S", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // For example, 10 to allocate at 3 per order gives 3
                                            // orders and a residue of 1, rounded to the quantity
                                            // decimals.
                                            int numOfMors = Convert.ToInt32(Math.Floor(qtyToAlloc / newMorQty));
                                            double residueQty = Math.Round(qtyToAlloc - newMorQty * numOfMors, qtyDecimalPlaces);
                                            dataTable.SetValue("ResidueQty", row, residueQty);
                                            dataTable.SetValue("NoOfMors", row, numOfMors);
                                        }
                                        else
                                        {
                                            // Serial items also have the source quantity floored.
                                            // For example, 10.5 at 4 per order becomes 10, giving
                                            // 2 orders and 10 % 8 = 2 left over; the floored
                                            // Quantity and MorQty are written back to the row.
                                            qtyToAlloc = Math.Floor(qtyToAlloc);
                                            int numOfMors = Convert.ToInt32(Math.Floor(qtyToAlloc / newMorQty));
                                            double residueQty = Math.Floor(qtyToAlloc % (newMorQty * numOfMors));
                                            dataTable.SetValue("ResidueQty", row, residueQty);
                                            dataTable.SetValue("NoOfMors", row, numOfMors);
                                            dataTable.SetValue("Quantity", row, qtyToAlloc);
                                            dataTable.SetValue("MorQty", row, newMorQty);
                                        }

                                        // A changed per-order quantity in the parent grid is
                                        // passed on to the children as SplitMode.NoOfMors.
                                        if (itemEvent.ItemUID.Equals("prGrd", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            updateChilds = true;
                                            splitMode = SplitMode.NoOfMors;
                                        }
                                    }
                                }
                                break;
                        }
                        // Always runs after the switch so the model matches whatever the grid now
                        // holds. Children are then recalculated from the edited parent and the
                        // child grid is reloaded.
                        model.LoadFromForm(itemEvent.CurrentForm);
                        if (updateChilds)
                        {
                            model.UpdateChilds(editedMor, splitMode);
                            model.LoadChildMorToForm(itemEvent.CurrentForm);
                        }
                    }
                }
            }
            finally
            {
                itemEvent.CurrentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Gives every descendant of the parent order, at any depth, the parent's
        /// CloneSalesReference flag. OnItemPressedAfter calls this before its child loop, so the
        /// children's copies use the parent's setting.
        /// </summary>
        private void UpdateCloneSalesOrderPropForChilds(ManufacturingOrder parentMOR, SplitModel model)
        {
            if (parentMOR != null && model != null)
            {
                var childsList = GetChilds(parentMOR, new List<ManufacturingOrder>(), model.ChildMORs);
                if (childsList != null)
                {
                    foreach (var mor in childsList)
                    {
                        mor.CloneSalesReference = parentMOR.CloneSalesReference;
                    }
                }
            }
        }

        /// <summary>
        /// Links the new copies of a child order to parent orders. If the child's first parent was
        /// itself split, its copies in parentDictionary are handed out round robin; for example, 3
        /// child copies over 2 parent copies get parents 0, 1, 0. Otherwise, if the child has
        /// exactly one parent, every copy gets that same parent. The dictionary holds only orders
        /// processed earlier on the Ok path, so parents must be split before their children.
        /// </summary>
        private void UpdateChilsReferences(IManufacturingOrder originalChild, List<IManufacturingOrder> childsList, Dictionary<string, List<IManufacturingOrder>> parentDictionary)
        {
            if (parentDictionary != null && (originalChild as ManufacturingOrder).Parents != null && (originalChild as ManufacturingOrder).Parents.Count > 0)
            {
                List<IManufacturingOrder> newParents;
                parentDictionary.TryGetValue(((originalChild as ManufacturingOrder).Parents[0] as ManufacturingOrder).Key, out newParents);
                if (newParents != null && newParents.Count > 0)
                {
                    int i = 0;
                    foreach (var child in childsList)
                    {
                        // Wraps the index back to the first new parent once every parent copy has
                        // received a child.
                        if (i == newParents.Count)
                            i = 0;

                        (child as ManufacturingOrder).Parents.Add(newParents[i]);
                        i++;
                    }
                }
                else if ((originalChild as ManufacturingOrder).Parents != null && (originalChild as ManufacturingOrder).Parents.Count == 1)
                {
                    foreach (var child in childsList)
                    {
                        (child as ManufacturingOrder).Parents.Add((originalChild as ManufacturingOrder).Parents.First());
                    }
                }
            }
        }

        /// <summary>
        /// Copies the planning dates and times, production type, subcontractor and delivery data
        /// from the source order to a new split order. It can also copy the parent-order reference
        /// and the sales-order lines.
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
            updateMOR.U_SubcontractorCode = baseMOR.U_SubcontractorCode;
            (updateMOR as ManufacturingOrder).DeliveryDateTime = (baseMOR as ManufacturingOrder).DeliveryDateTime;
            (updateMOR as ManufacturingOrder).InternalLeadTime = (baseMOR as ManufacturingOrder).InternalLeadTime;
            (updateMOR as ManufacturingOrder).OriginalDeliveryDateTime = (baseMOR as ManufacturingOrder).OriginalDeliveryDateTime;

            // Only the parent loop of the Ok handler can pass true here; children always get false
            // and keep no parent reference.
            if (updateParentReference)
            {
                updateMOR.U_ParentMorDocEntry = baseMOR.U_ParentMorDocEntry;
                updateMOR.U_ParentMorDocNum = baseMOR.U_ParentMorDocNum;
            }

            if (cloneSalesReference)
            {
                // Writes each filled sales-order line of the source into the current line of the
                // target and then calls Add. The line quantity is the source's U_Quantity, which
                // the Ok handler has already set to the split quantity.
                foreach (var so in baseMOR.SalesOrders.Where(l => l.IsRowFilled()))
                {
                    updateMOR.SalesOrders.U_DocEntry = so.U_DocEntry;
                    updateMOR.SalesOrders.U_DocNo = so.U_DocNo;
                    updateMOR.SalesOrders.U_ItemCode = updateMOR.U_ItemCode;
                    updateMOR.SalesOrders.U_ItemName = updateMOR.U_Description;
                    updateMOR.SalesOrders.U_Quantity = baseMOR.U_Quantity;
                    updateMOR.SalesOrders.U_LineNo = so.U_LineNo;
                    updateMOR.SalesOrders.Add();
                }
                if (updateMOR.SalesOrders.Count > 1)
                {
                    // After the lines are added, the current line is moved to the second-to-last
                    // line.
                    updateMOR.SalesOrders.SetCurrentLine(updateMOR.SalesOrders.Count - 2);
                }
            }
        }

        /// <summary>
        /// Collects all descendants of an order from childMORs, level by level, into the childs
        /// list it is given and returns. The first call adds direct children, and each recursive
        /// call (with mor null) adds the next level until a pass adds nothing. For example, if P
        /// has child A and A has child B, the result is [A, B] after three calls.
        /// </summary>
        private IEnumerable<ManufacturingOrder> GetChilds(ManufacturingOrder mor, List<ManufacturingOrder> childs, List<ManufacturingOrder> childMORs)
        {
            int itemCount = childs.Count();
            if (childs.Count == 0 && mor != null)
            {
                // Finds a child when its Parents list contains the order; the matching relies on
                // how ManufacturingOrder compares for equality.
                childs.AddRange(childMORs.Where(c => c.Parents.Contains(mor) && !childs.Any(p => p == c)));
            }
            else if (childs.Count > 0)
            {
                List<ManufacturingOrder> gcChilds = new List<ManufacturingOrder>();
                foreach (var child in childs)
                {
                    // Each pass scans every order collected so far, not only the newest ones. The
                    // checks against childs and gcChilds keep an order from being added twice.
                    gcChilds.AddRange(childMORs.Where(c => c.Parents.Contains(child) && !childs.Any(p => p == c) && !gcChilds.Any(p => p == c)));
                }
                childs.AddRange(gcChilds);
            }

            // An unchanged count means the last pass found nothing new, which ends the recursion.
            if (childs.Count != itemCount)
            {
                return GetChilds(null, childs, childMORs);
            }
            else
            {
                return childs;
            }
        }

        /// <summary>
        /// Handles the dialog buttons and the parent-grid click: Ok applies the split, Cancel
        /// closes, SlUnSl toggles the Create flag, and prGrd filters the child grid.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "Ok":
                    SAPbouiCOM.Form srcForm2 = null;
                    try
                    {
                        // Looks for the open schedule-result form. If it is missing, the
                        // COMException is swallowed, no orders are created, and the dialog is
                        // still closed below.
                        srcForm2 = Core.Connection.ConnectionHolder.Application.Forms.GetForm("DORBEFEN_MORSEMRESH", 1);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    if (srcForm2 != null)
                    {
                        ScheduleResultModel model2 = FormDataHolder.GetResource(srcForm2.UniqueID, "Model");
                        if (model2 != null)
                        {
                            // The result model is reloaded from its form first, so the inserts
                            // below start from the form's current state.
                            model2.LoadFromForm(srcForm2);
                            SplitModel model1 = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                            if (model1 != null)
                            {
                                // Maps the Key of each split original to its new copies;
                                // UpdateChilsReferences uses it to attach child copies to parent
                                // copies.
                                var copiedChilds = new Dictionary<string, List<IManufacturingOrder>>();

                                // Only parent rows with Create ticked are split. Parents are
                                // processed before children so their copies are in copiedChilds
                                // when the children are rewired.
                                foreach (var parentMOR in model1.ParentMORs.Where(p => p.Create))
                                {
                                    UpdateCloneSalesOrderPropForChilds(parentMOR, model1);
                                    var original = model2.Results.Results.Where(p => (p as ManufacturingOrder).Key == parentMOR.Key).FirstOrDefault();
                                    if (original != null)
                                    {
                                        int pos = model2.Results.Results.FindIndex(a => (a as ManufacturingOrder).Key == parentMOR.Key);
                                        // The original order keeps one share. The loop starts at
                                        // 1, so SplitNrOfMors orders result in all, counting the
                                        // original.
                                        original.U_Quantity = parentMOR.SplitMORQty;
                                        List<IManufacturingOrder> newMors = new List<IManufacturingOrder>();
                                        for (int i = 1; i < parentMOR.SplitNrOfMors; i++)
                                        {
                                            IManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                                            newMor.U_BOMCode = original.U_BOMCode;
                                            newMor.Series = original.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = (original as ManufacturingOrder).Level;
                                            newMor.U_Quantity = parentMOR.SplitMORQty;

                                            // In Qty mode the residue goes to the last copy. For
                                            // example, 10 split as 3 orders of 3 gives 3, 3 and 3
                                            // + 1 = 4.
                                            if (parentMOR.SplitResidueQty > 0 && i + 1 == parentMOR.SplitNrOfMors && parentMOR.SplitMode == SplitMode.Qty)
                                                newMor.U_Quantity += parentMOR.SplitResidueQty;// Dodajemy pozosta│o╢r do ostatniego zlecenia tylko w przypadku, gdy alokujemy ilo╢ciowo - w innym wypadku zajmie si poten model

                                            CopyMorProperties(newMor, original, parentMOR.UpdateParentReference, parentMOR.CloneSalesReference);
                                            newMors.Add(newMor);
                                        }

                                        // In NoOfMors mode the residue becomes its own extra
                                        // order. For example, 10 at 3 per order gives the original
                                        // plus two copies of 3 and one order of 1.
                                        if (parentMOR.SplitResidueQty > 0 && parentMOR.SplitMode == SplitMode.NoOfMors)
                                        {
                                            IManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                                            newMor.U_BOMCode = original.U_BOMCode;
                                            newMor.Series = original.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = (original as ManufacturingOrder).Level;
                                            newMor.U_Quantity = parentMOR.SplitResidueQty;

                                            CopyMorProperties(newMor, original, parentMOR.UpdateParentReference, parentMOR.CloneSalesReference);
                                            newMors.Add(newMor);
                                        }
                                        // Dictionary.Add throws if the same Key is added twice, so
                                        // each original must appear only once across both loops.
                                        copiedChilds.Add((original as ManufacturingOrder).Key, newMors);
                                        // Inserts the copies right after their original so they
                                        // stay next to it in the result list.
                                        model2.Results.Results.InsertRange(pos + 1, newMors);
                                    }
                                }

                                // Child rows with Create ticked are split the same way, but their
                                // parent reference is never copied. Their parents are instead set
                                // by UpdateChilsReferences before their own copies are recorded.
                                foreach (var childMOR in model1.ChildMORs.Where(c => c.Create))
                                {
                                    var original = model2.Results.Results.Where(p => (p as ManufacturingOrder).Key == childMOR.Key).FirstOrDefault();
                                    if (original != null)
                                    {
                                        int pos = model2.Results.Results.FindIndex(a => (a as ManufacturingOrder).Key == childMOR.Key);
                                        original.U_Quantity = childMOR.SplitMORQty;
                                        List<IManufacturingOrder> newMors = new List<IManufacturingOrder>();
                                        for (int i = 1; i < childMOR.SplitNrOfMors; i++)
                                        {
                                            IManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                                            newMor.U_BOMCode = original.U_BOMCode;
                                            newMor.Series = original.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = childMOR.Level;
                                            newMor.U_Quantity = childMOR.SplitMORQty;

                                            if (childMOR.SplitResidueQty > 0 && i + 1 == childMOR.SplitNrOfMors && childMOR.SplitMode == SplitMode.Qty)
                                                newMor.U_Quantity += childMOR.SplitResidueQty;// Dodajemy pozostałoĹ›Ä‡ do ostatniego zlecenia tylko w przypadku, gdy alokujemy iloĹ›ciowo - w innym wypadku zajmie siÄ™ poten model

                                            CopyMorProperties(newMor, original, false, childMOR.CloneSalesReference);
                                            newMors.Add(newMor);
                                        }
                                        if (childMOR.SplitResidueQty > 0 && childMOR.SplitMode == SplitMode.NoOfMors)
                                        {
                                            IManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                                            newMor.U_BOMCode = original.U_BOMCode;
                                            newMor.Series = original.Series;
                                            (newMor as ManufacturingOrder).Create = true;
                                            (newMor as ManufacturingOrder).Key = Guid.NewGuid().ToString();
                                            (newMor as ManufacturingOrder).Level = (original as ManufacturingOrder).Level;
                                            newMor.U_Quantity = childMOR.SplitResidueQty;

                                            CopyMorProperties(newMor, original, false, childMOR.CloneSalesReference);
                                            newMors.Add(newMor);
                                        }
                                        // Must run before this child's own entry is added, and
                                        // only sees entries from parents and from children handled
                                        // earlier in this loop.
                                        UpdateChilsReferences(original, newMors, copiedChilds);
                                        copiedChilds.Add((original as ManufacturingOrder).Key, newMors);
                                        model2.Results.Results.InsertRange(pos + 1, newMors);
                                    }
                                }

                                // Refreshes the result model's linked properties after the
                                // inserts, then redraws its form.
                                model2.UpdateAttachedProperies();
                                model2.LoadToForm(srcForm2);
                            }
                        }
                    }
                    // The split dialog closes whether or not the result form was found.
                    itemEvent.CurrentForm.Close();

                    break;

                case "Cancel":
                    itemEvent.CurrentForm.Close();
                    break;

                case "SlUnSl":
                    // Flips the Create flag of every selected row in both grids: "Y" becomes "N",
                    // and any other value becomes "Y".
                    itemEvent.CurrentForm.Freeze(true);
                    var matrix1 = itemEvent.CurrentForm.Items.Item("prGrd");
                    var parentGrid = matrix1.Specific as SAPbouiCOM.Grid;
                    var matrix2 = itemEvent.CurrentForm.Items.Item("chGrd");
                    var childGrid = matrix2.Specific as SAPbouiCOM.Grid;
                    try
                    {
                        for (int i = 0; i < parentGrid.Rows.SelectedRows.Count; i++)
                        {
                            // Rows are read in the order the user selected them; ot_SelectionOrder
                            // is the SAP UI selection-order option.
                            int row = parentGrid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                            var isTecReference = (string)parentGrid.DataTable.GetValue("Create", row);
                            isTecReference = isTecReference.Equals("Y", StringComparison.InvariantCultureIgnoreCase) ? "N" : "Y";
                            parentGrid.DataTable.SetValue("Create", row, isTecReference);
                        }

                        for (int i = 0; i < childGrid.Rows.SelectedRows.Count; i++)
                        {
                            int row = childGrid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                            var isTecReference = (string)childGrid.DataTable.GetValue("Create", row);
                            isTecReference = isTecReference.Equals("Y", StringComparison.InvariantCultureIgnoreCase) ? "N" : "Y";
                            childGrid.DataTable.SetValue("Create", row, isTecReference);
                        }

                        SplitModel model1 = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                        if (model1 != null)
                        {
                            // Syncs the model with the toggled flags so the Ok handler sees them.
                            model1.LoadFromForm(itemEvent.CurrentForm);
                        }
                    }
                    finally
                    {
                        // Releases the grid and item COM wrappers and unfreezes the form even if
                        // the toggling throws.
                        Memory.ReleaseComObject(childGrid, matrix2, parentGrid, matrix1);
                        itemEvent.CurrentForm.Freeze(false);
                    }
                    break;

                // Clicking the parent grid limits the child grid to all descendants of the
                // selected parents.
                case "prGrd":
                    itemEvent.CurrentForm.Freeze(true);
                    var matrix = itemEvent.CurrentForm.Items.Item("prGrd");
                    var grid = matrix.Specific as SAPbouiCOM.Grid;
                    var chMatrix = itemEvent.CurrentForm.Items.Item("chGrd");
                    var chGrid = chMatrix.Specific as SAPbouiCOM.Grid;
                    try
                    {
                        SplitModel model1 = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                        List<ManufacturingOrder> selectedParents = new List<ManufacturingOrder>();
                        for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                        {
                            int row = grid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                            // The selected row number is used directly as an index into
                            // ParentMORs, so the grid rows must stay in the model list's order.
                            var selectedMOR = model1.ParentMORs[row];
                            selectedParents.AddRange(GetChilds(selectedMOR, new List<ManufacturingOrder>(), model1.ChildMORs));
                        }
                        model1.SelectedChildMORs = selectedParents;
                        // Reloads the child grid from SelectedChildMORs after it has been replaced
                        // with the collected descendants.
                        model1.LoadChildMorToForm(itemEvent.CurrentForm);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(chGrid, chMatrix, grid, matrix);
                        itemEvent.CurrentForm.Freeze(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Accepts only events from the split form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MORSPLIT";
        }

        /// <summary>
        /// Loads the form's resize layout when the handler is built and creates its restore helper.
        /// </summary>
        public MORSplitEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML is found relative to the process's current directory, so a different
            // working directory would point the resizer at another path.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"/UI/Forms/Custom/MORSPlit/DORBEFEN_MORSplitForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only visible forms, using the layout loaded in the constructor.
            if (itemEvent.CurrentForm.Visible)
            {
                var f = itemEvent.CurrentForm;
                formresizer.Resize(ref f);
            }
        }
    }
}
