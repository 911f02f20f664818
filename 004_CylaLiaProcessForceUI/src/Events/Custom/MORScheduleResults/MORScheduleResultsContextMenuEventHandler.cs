/*
 * Handles clicks on context menu entries of a schedule results grid of manufacturing orders,
 * choosing a branch by the prefix of the menu UID. The copy and delete entries work on the
 * ScheduleResultModel stored in FormDataHolder under the form's UniqueID. Each of those branches
 * reloads the model from the form, edits its Results list in place and writes it back with
 * LoadToForm. The copy entries build new orders from existing ones and insert them, together with
 * their sub-orders, after the original's block of rows. The split and change-status entries open a
 * dialog form and pass it its data through FormDataHolder under the dialog's UniqueID.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    /// <summary>
    /// All of the handler's work happens in OnMenuClickAfter, after the menu click.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    class MORScheduleResultsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Returns every ancestor of mor by walking Parents recursively, depth first, so each
        /// direct parent is followed by that parent's own ancestors. For C with parent B and
        /// grandparent A the result is [B, A]. An order with null or empty Parents gives an empty
        /// list. An ancestor reached through two paths appears twice.
        /// </summary>
        private List<ManufacturingOrder> GetParents(ManufacturingOrder mor)
        {
            if (mor.Parents != null && mor.Parents.Count > 0)
            {
                var retVal = new List<ManufacturingOrder>();
                foreach (var parent in mor.Parents)
                {
                    retVal.Add(parent as ManufacturingOrder);
                    retVal.AddRange(GetParents(parent as ManufacturingOrder));
                }
                return retVal;
            }
            return new List<ManufacturingOrder>();
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // CopyRow copies one order and inserts the copy, with its sub-orders, after the
            // original's block. The order is taken from Results at the index written after the
            // last '|' in the menu UID.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CopyRow"))
            {
                int rowNo = -1;
                int.TryParse(menuEvent.MenuUID.Substring((menuEvent.MenuUID.LastIndexOf('|') + 1)), out rowNo);
                if (rowNo == -1)
                    return;

                // The stored model is refreshed from the form before rowNo is used to index
                // Results.
                ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                model.LoadFromForm(menuEvent.CurrentForm);

                ManufacturingOrder originalMor = model.Results.Results[rowNo] as ManufacturingOrder;
                // The factory supplies a fresh order. It takes over the original's data provider,
                // quantity, warehouse, priority, scheduling method, dates, parents and level, and
                // Create is set to true on it.
                ManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                newMor.DataProvider = originalMor.DataProvider;
                newMor.Create = true;
                newMor.U_BOMCode = originalMor.U_BOMCode;
                newMor.U_Quantity = originalMor.U_Quantity;
                newMor.U_Warehouse = originalMor.U_Warehouse;
                newMor.U_Priority = originalMor.U_Priority;
                newMor.U_SchedulingMtd = originalMor.U_SchedulingMtd;
                newMor.OriginalDeliveryDateTime = originalMor.OriginalDeliveryDateTime;
                newMor.DeliveryDateTime = originalMor.DeliveryDateTime;
                newMor.InternalLeadTime = originalMor.InternalLeadTime;

                newMor.U_RequiredDate = originalMor.U_RequiredDate;
                newMor.U_RequiredTime = originalMor.U_RequiredTime;
                newMor.U_PlannedEndDate = originalMor.U_PlannedEndDate;
                newMor.U_PlannedEndTime = originalMor.U_PlannedEndTime;
                newMor.U_PlannedStartDate = originalMor.U_PlannedStartDate;
                newMor.U_PlannedStartTime = originalMor.U_PlannedStartTime;
                newMor.DeliveryDateTime = originalMor.DeliveryDateTime;
                newMor.OriginalDeliveryDateTime = originalMor.OriginalDeliveryDateTime;
                newMor.Parents = originalMor.Parents;
                newMor.Level = originalMor.Level;

                ((CylaLia.ProcessForce.API.Core.IUDOChildBean)originalMor.SalesOrders).SetCurrentLine(0);
                // The original's SalesOrders is moved to its first line just before this. Only
                // that line's values are copied into the new order's SalesOrders.
                newMor.SalesOrders.U_DocEntry = originalMor.SalesOrders.U_DocEntry;
                newMor.SalesOrders.U_ItemCode = originalMor.SalesOrders.U_ItemCode;
                newMor.SalesOrders.U_ItemName = originalMor.SalesOrders.U_ItemName;
                newMor.SalesOrders.U_Quantity = originalMor.SalesOrders.U_Quantity;
                newMor.SalesOrders.U_LineNo = originalMor.SalesOrders.U_LineNo;
                newMor.SalesOrders.U_DocNo = originalMor.SalesOrders.U_DocNo;
                newMor.SalesOrders.U_WhsCode = originalMor.SalesOrders.U_WhsCode;

                // UDF values are copied by name, iterating over the new order's UDF list. The
                // original is read with the same names.
                var udfs = newMor.UDFItems.getUDFNames();
                for (int i = 0; i < newMor.UDFItems.Count; i++)
                    newMor.UDFItems.Item(udfs[i]).Value = originalMor.UDFItems.Item(udfs[i]).Value;

                // Formulas are recalculated only when RecalcRequired reports it, and only after
                // every copied value is in place.
                if (newMor.RecalcRequired())
                    newMor.RecalcFormulas();

                // The new order's sub-orders come from GetMorListForSemiProductInternal. Each one
                // has its additional schedule fields calculated and then takes the original's
                // required, planned start and planned end dates and times. The whole copied block
                // therefore shares the original's schedule.
                List<IManufacturingOrder> children = newMor.GetMorListForSemiProductInternal(true, false, 1);
                foreach (IManufacturingOrder child in children)
                {
                    (child as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                    child.U_RequiredDate = originalMor.U_RequiredDate;
                    child.U_RequiredTime = originalMor.U_RequiredTime;
                    child.U_PlannedEndDate = originalMor.U_PlannedEndDate;
                    child.U_PlannedEndTime = originalMor.U_PlannedEndTime;
                    child.U_PlannedStartDate = originalMor.U_PlannedStartDate;
                    child.U_PlannedStartTime = originalMor.U_PlannedStartTime;
                }

                // The insert position skips the rows after rowNo that have parents and stops at
                // the next order without parents. With rows [A, A1, A2, B], where only A and B
                // have no parents, copying row 0 ends with counter 3, so the copy lands before B.
                int counter = rowNo + 1;
                for (int i = counter; i < model.Results.Results.Count; i++)
                {
                    var curMor = model.Results.Results[i] as ManufacturingOrder;
                    if (curMor.Parents == null || curMor.Parents.Count == 0)
                        break;
                    counter++;
                }
                // Union puts the new order first, followed by its sub-orders, and drops any
                // duplicate among them. The model then updates its attached properties before it
                // is written back to the form.
                model.Results.Results.InsertRange(counter, new[] { newMor }.Union(children));
                model.UpdateAttachedProperies();
                model.LoadToForm(menuEvent.CurrentForm);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CopyMultipleRows"))
            {
                // CopyMultipleRows copies the selected rows of grid item 9 the same way as
                // CopyRow, but only the topmost selected orders.
                ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                model.LoadFromForm(menuEvent.CurrentForm);
                Grid grid = (Grid)menuEvent.CurrentForm.Items.Item("9").Specific;
                var rootMORs = new List<ManufacturingOrder>();
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    // Selected rows are read in the order they were selected. Each selected grid
                    // row index is used directly as an index into Results.
                    var selectedRow = grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder);
                    var mor = model.Results.Results[selectedRow] as ManufacturingOrder;
                    var parents = GetParents(mor);
                    // The name is inverted: true means none of the root orders collected so far is
                    // an ancestor of this row. A row is dropped when its ancestor was selected
                    // earlier, because copying the ancestor already brings along its sub-orders.
                    // Ancestors selected later are handled by the filter after this loop.
                    bool hasParents = true;

                    foreach (var p in rootMORs)
                    {
                        if (parents.Contains(p))
                        {
                            hasParents = false;
                        }
                    }

                    if (hasParents)
                    {
                        rootMORs.Add(mor);
                    }
                }
                // Drops any collected root that has another collected root among its ancestors,
                // which covers an ancestor selected after its descendant. Selecting child C and
                // then its parent P collects [C, P]. Here C is removed because GetParents(C)
                // contains P.
                rootMORs = rootMORs.Where(m => !GetParents(m).Any(p => rootMORs.Contains(p))).ToList();

                foreach (ManufacturingOrder originalMor in rootMORs)
                {
                    ManufacturingOrder newMor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
                    newMor.DataProvider = originalMor.DataProvider;
                    newMor.Create = true;
                    newMor.U_BOMCode = originalMor.U_BOMCode;
                    newMor.U_Quantity = originalMor.U_Quantity;
                    newMor.U_Warehouse = originalMor.U_Warehouse;
                    newMor.U_Priority = originalMor.U_Priority;
                    newMor.U_SchedulingMtd = originalMor.U_SchedulingMtd;
                    newMor.OriginalDeliveryDateTime = originalMor.OriginalDeliveryDateTime;
                    newMor.DeliveryDateTime = originalMor.DeliveryDateTime;
                    newMor.InternalLeadTime = originalMor.InternalLeadTime;

                    newMor.U_RequiredDate = originalMor.U_RequiredDate;
                    newMor.U_RequiredTime = originalMor.U_RequiredTime;
                    newMor.U_PlannedEndDate = originalMor.U_PlannedEndDate;
                    newMor.U_PlannedEndTime = originalMor.U_PlannedEndTime;
                    newMor.U_PlannedStartDate = originalMor.U_PlannedStartDate;
                    newMor.U_PlannedStartTime = originalMor.U_PlannedStartTime;
                    newMor.DeliveryDateTime = originalMor.DeliveryDateTime;
                    newMor.OriginalDeliveryDateTime = originalMor.OriginalDeliveryDateTime;
                    newMor.Parents = originalMor.Parents;
                    newMor.Level = originalMor.Level;

                    ((CylaLia.ProcessForce.API.Core.IUDOChildBean)originalMor.SalesOrders).SetCurrentLine(0);
                    newMor.SalesOrders.U_DocEntry = originalMor.SalesOrders.U_DocEntry;
                    newMor.SalesOrders.U_ItemCode = originalMor.SalesOrders.U_ItemCode;
                    newMor.SalesOrders.U_ItemName = originalMor.SalesOrders.U_ItemName;
                    // Unlike the single-row copy, the new order's sales order line quantity is set
                    // to 1 instead of being copied.
                    newMor.SalesOrders.U_Quantity = 1;
                    newMor.SalesOrders.U_LineNo = originalMor.SalesOrders.U_LineNo;
                    newMor.SalesOrders.U_DocNo = originalMor.SalesOrders.U_DocNo;
                    newMor.SalesOrders.U_WhsCode = originalMor.SalesOrders.U_WhsCode;

                    var udfs = newMor.UDFItems.getUDFNames();
                    for (int i = 0; i < newMor.UDFItems.Count; i++)
                        newMor.UDFItems.Item(udfs[i]).Value = originalMor.UDFItems.Item(udfs[i]).Value;

                    if (newMor.RecalcRequired())
                        newMor.RecalcFormulas();

                    List<IManufacturingOrder> children = newMor.GetMorListForSemiProductInternal(true, false, 1);
                    foreach (IManufacturingOrder child in children)
                    {
                        (child as ManufacturingOrder).CalculateScheduleResultAdditionalFields();
                        child.U_RequiredDate = originalMor.U_RequiredDate;
                        child.U_RequiredTime = originalMor.U_RequiredTime;
                        child.U_PlannedEndDate = originalMor.U_PlannedEndDate;
                        child.U_PlannedEndTime = originalMor.U_PlannedEndTime;
                        child.U_PlannedStartDate = originalMor.U_PlannedStartDate;
                        child.U_PlannedStartTime = originalMor.U_PlannedStartTime;
                    }

                    // The position is looked up again for each root, because inserting the copies
                    // of earlier roots shifts the indexes of later rows. From there the scan skips
                    // rows with parents, as in CopyRow.
                    int counter = model.Results.Results.IndexOf(originalMor) + 1;
                    for (int i = counter; i < model.Results.Results.Count; i++)
                    {
                        var curMor = model.Results.Results[i] as ManufacturingOrder;
                        if (curMor.Parents == null || curMor.Parents.Count == 0)
                            break;
                        counter++;
                    }
                    model.Results.Results.InsertRange(counter, new[] { newMor }.Union(children));
                }
                // The model is updated and written back only once, after all roots have been
                // copied.
                model.UpdateAttachedProperies();
                model.LoadToForm(menuEvent.CurrentForm);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_Split"))
            {
                // Split opens the split form and treats the application's active form as that
                // form. For this reason LoadForm has to run before ActiveForm is read.
                var correctForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_DORBEFEN_MORSPLIT");
                correctForm.LoadForm();
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                var splitModel = new SplitModel();
                ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                model.LoadFromForm(menuEvent.CurrentForm);
                Grid grid = (Grid)menuEvent.CurrentForm.Items.Item("9").Specific;
                var rootMORs = new List<ManufacturingOrder>();
                var childMORs = new List<ManufacturingOrder>();
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    // Each selected order starts with no residue, its full quantity as the split
                    // quantity and a single resulting order.
                    var selectedRow = grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder);
                    var mor = model.Results.Results[selectedRow] as ManufacturingOrder;
                    mor.SplitResidueQty = 0;
                    mor.SplitMORQty = mor.U_Quantity;
                    mor.SplitNrOfMors = 1;
                    rootMORs.Add(mor);
                }
                // The list returned from GetChildsRecurrency gets the same split defaults. Any
                // selected order that also appears in it is then removed from the roots, so each
                // order belongs to only one of the two lists.
                childMORs = SplitModel.GetChildsRecurrency(childMORs, rootMORs, model.Results.Results);
                foreach (ManufacturingOrder m in childMORs)
                {
                    m.SplitResidueQty = 0;
                    m.SplitMORQty = m.U_Quantity;
                    m.SplitNrOfMors = 1;
                }
                rootMORs = rootMORs.Where(p => !childMORs.Any(c => c == p)).ToList();

                // The split model receives its parent and child lists before InitializeChilds and
                // InitializeManOrdersDictionary run, and it starts with no selected child orders.
                // It is stored under the split form's UniqueID before being loaded onto that form.
                splitModel.ParentMORs = rootMORs;
                splitModel.ChildMORs = childMORs;

                splitModel.InitializeChilds();

                splitModel.SelectedChildMORs = new List<ManufacturingOrder>();
                splitModel.InitializeManOrdersDictionary();

                FormDataHolder.SetResource(form.UniqueID, "Model", splitModel);
                splitModel.LoadToForm(form);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_DeleteRow"))
            {
                // DeleteRow removes the row whose index follows the last '|' in the menu UID. It
                // also removes the rows directly after it that have a deeper Level.
                int rowNo = -1;
                int.TryParse(menuEvent.MenuUID.Substring((menuEvent.MenuUID.LastIndexOf('|') + 1)), out rowNo);
                if (rowNo == -1)
                    return;

                ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                // The model is reloaded from the form here, so rowNo indexes the list as it is
                // shown on the form.
                model.LoadFromForm(menuEvent.CurrentForm);
                ManufacturingOrder modelOrder = model.Results.Results[rowNo] as ManufacturingOrder;
                // IndexOf finds the first equal element, which is the row itself when the order is
                // listed only once.
                int indexOfOrderInCollection = model.Results.Results.IndexOf(modelOrder);
                int level = (model.Results.Results[rowNo] as ManufacturingOrder).Level;
                model.Results.Results.RemoveAt(indexOfOrderInCollection);
                // Only the contiguous run of deeper rows is removed. With levels [0, 1, 2, 1, 0]
                // and rowNo 1, the level 1 row and the level 2 row below it are removed, giving
                // [0, 1, 0]. The sibling at level 1 stops the loop.
                while (indexOfOrderInCollection < model.Results.Results.Count && (model.Results.Results[indexOfOrderInCollection] as ManufacturingOrder).Level > level)
                {
                    model.Results.Results.RemoveAt(indexOfOrderInCollection);
                }
                model.LoadToForm(menuEvent.CurrentForm);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_ChangeStatus"))
            {
                // ChangeStatus reads the statuses stored for this form under
                // possibleStatusesForOutput. If there are none, it shows a translated warning on
                // the status bar and opens nothing.
                List<string> statuses = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "possibleStatusesForOutput");
                if (statuses.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ScheduleResults_ChangeStatusWrong"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    return;
                }

                // The row list and the source form's UniqueID are read now, before the dialog
                // opens and becomes the active form.
                List<int> rows = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "rows");
                string parentUID = menuEvent.CurrentForm.UniqueID;

                var form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SchBoaStaCha");
                form.LoadForm();
                Form dialogForm = ConnectionHolder.Application.Forms.ActiveForm;

                // The dialog receives the source form's UniqueID, the statuses and the rows, all
                // stored under the dialog's own UniqueID, so it can find which rows on which form
                // it acts on.
                FormDataHolder.SetResource(dialogForm.UniqueID, "parentForm", parentUID);
                FormDataHolder.SetResource(dialogForm.UniqueID, "possibleStatusesForOutput", statuses);
                FormDataHolder.SetResource(dialogForm.UniqueID, "rows", rows);
                var statusCbx = (ComboBox)dialogForm.Items.Item("statusCbx").Specific;
                // The combo box shows only descriptions. Users see the translated status names,
                // while the status codes remain the stored values.
                statusCbx.ExpandType = BoExpandType.et_DescriptionOnly;
                foreach (var status in statuses)
                {
                    // Each of the six known status codes is added with its translated name. Any
                    // other code is left out of the combo box.
                    switch (status)
                    {
                        case "NS":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                            break;
                        case "SC":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                            break;
                        case "RL":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                            break;
                        case "ST":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                            break;
                        case "FI":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                            break;
                        case "CL":
                            statusCbx.ValidValues.Add(status, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                            break;
                    }
                }
            }
        }
    }
}
