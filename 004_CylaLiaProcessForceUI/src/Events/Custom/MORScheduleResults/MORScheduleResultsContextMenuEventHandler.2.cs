/*
 * Handles clicks on the schedule-results form's context menu after SAP Business One has processed
 * them, choosing an action by the prefix of the menu UID: copy one result row, copy several
 * selected rows, open the split form, delete a row with its sub-orders, or open the status-change
 * form. The actions that edit results fetch the ScheduleResultModel kept per form under the
 * "Model" key and pull the current grid values into it with LoadFromForm. They then change its
 * Results list and push it back with LoadToForm. A copy builds a new manufacturing order from the
 * selected one, generates its child orders and inserts the group after the selected row's block of
 * sub-orders. The split and status actions open another form and pass it data through the same
 * per-form data holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Dynamic;
using SAPbouiCOM;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools.Schedule;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    /// <summary>
    /// Context-menu handler for the schedule-results form; only the menu UIDs whose prefixes are
    /// tested in OnMenuClickAfter cause any work, and any other UID is ignored.
    /// </summary>
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    class MORScheduleResultsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Collects every ancestor of an order by walking Parents recursively, depth first. Each
        /// parent is added before its own ancestors, so if C's parent is B and B's parent is A, the
        /// result for C is [B, A]. An order with null or empty Parents gives an empty list, never
        /// null, so callers can call Contains or Any on the result directly.
        /// </summary>
        private List<API.Documents.ManufacturingOrder.ManufacturingOrder> GetParents(
            API.Documents.ManufacturingOrder.ManufacturingOrder mor)
        {
            List<API.Documents.ManufacturingOrder.ManufacturingOrder> resultList = null;
            if (mor.Parents != null && mor.Parents.Count > 0)
            {
                resultList = new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();
                foreach(API.Documents.ManufacturingOrder.IManufacturingOrder parent in mor.Parents)
                {
                    resultList.Add(parent as API.Documents.ManufacturingOrder.ManufacturingOrder);
                    resultList.AddRange(GetParents(parent as API.Documents.ManufacturingOrder.ManufacturingOrder));
                }
                return resultList;
            }
            else
            {
                return new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();
            }
        }

        /// <summary>
        /// Tests the branches in order: CopyRow, CopyMultipleRows, Split, DeleteRow, ChangeStatus.
        /// The prefixes do not overlap, so at most one branch runs for a click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Copies the single row whose index is carried in the menu UID.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CopyRow"))
            {
                int selectedRowId = -1;
                // The row index is the text after the last '|' of the menu UID, so
                // "DORBEFEN_CopyRow|4" copies result row 4.
                Int32.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out selectedRowId);
                if (selectedRowId != -1)
                {
                    // Reads the grid back into the stored model first, so unsaved edits in the
                    // grid are part of the list that is changed and reloaded.
                    ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                    model.LoadFromForm(menuEvent.CurrentForm);

                    // The row index is used directly as a position in Results, so grid rows and
                    // the Results list must be in the same order.
                    API.Documents.ManufacturingOrder.ManufacturingOrder selectedMOR = model.Results.Results[selectedRowId] as API.Documents.ManufacturingOrder.ManufacturingOrder;
                    // The new order is created empty through the factory and is then filled field
                    // by field from the selected order.
                    API.Documents.ManufacturingOrder.ManufacturingOrder newMOR = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.MORMST);

                    newMOR.ReferenceDictionary = selectedMOR.ReferenceDictionary;

                    newMOR.Create = true;
                    newMOR.U_BOMCode = selectedMOR.U_BOMCode;
                    newMOR.U_Quantity = selectedMOR.U_Quantity;
                    newMOR.U_Warehouse = selectedMOR.U_Warehouse;
                    newMOR.U_Priority = selectedMOR.U_Priority;
                    newMOR.U_SchedulingMtd = selectedMOR.U_SchedulingMtd;
                    newMOR.OriginalDeliveryDateTime = selectedMOR.OriginalDeliveryDateTime;
                    newMOR.DeliveryDateTime = selectedMOR.DeliveryDateTime;
                    newMOR.InternalLeadTime = selectedMOR.InternalLeadTime;
                    newMOR.U_RequiredDate = selectedMOR.U_RequiredDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_RequiredTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_RequiredTime;
                    newMOR.U_PlannedEndDate = selectedMOR.U_PlannedEndDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_PlannedEndTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedEndTime;
                    newMOR.U_PlannedStartDate = selectedMOR.U_PlannedStartDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_PlannedStartTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedStartTime;
                    newMOR.DeliveryDateTime = selectedMOR.DeliveryDateTime;
                    newMOR.OriginalDeliveryDateTime = selectedMOR.OriginalDeliveryDateTime;
                    newMOR.Parents = selectedMOR.Parents;
                    newMOR.Level = selectedMOR.Level;

                    // Positions the source on its first sales-order line, so only that line's
                    // values reach the new order's SalesOrders.
                    selectedMOR.SalesOrders.SetCurrentLine(0);
                    newMOR.SalesOrders.U_DocEntry = selectedMOR.SalesOrders.U_DocEntry;
                    newMOR.SalesOrders.U_ItemCode = selectedMOR.SalesOrders.U_ItemCode;
                    newMOR.SalesOrders.U_ItemName = selectedMOR.SalesOrders.U_ItemName;
                    newMOR.SalesOrders.U_Quantity = selectedMOR.SalesOrders.U_Quantity;
                    newMOR.SalesOrders.U_LineNo = selectedMOR.SalesOrders.U_LineNo;
                    newMOR.SalesOrders.U_DocNo = selectedMOR.SalesOrders.U_DocNo;
                    newMOR.SalesOrders.U_WhsCode = selectedMOR.SalesOrders.U_WhsCode;

                    // Copies every user-defined field by name, so source and copy must carry the
                    // same UDF names.
                    string[] udfToNames = newMOR.UDFItems.getUDFNames();
                    for (int udfInd = 0; udfInd < newMOR.UDFItems.Count; ++udfInd)
                    {
                        newMOR.UDFItems.Item(udfToNames[udfInd]).Value = selectedMOR.UDFItems.Item(udfToNames[udfInd]).Value;
                    }

                    // Formulas are recalculated only when the order reports it needs it, after all
                    // source values are in place.
                    if (newMOR.RecalcRequired())
                    {
                        newMOR.RecalcFormulas();
                    }

                    // Generates the new order's child orders. Each child gets its additional
                    // schedule-result fields calculated, and then the source's required,
                    // planned-start and planned-end dates and times, so those six values on each
                    // child are the source's and not whatever the calculation produced.
                    List<API.Documents.ManufacturingOrder.IManufacturingOrder> childMors = newMOR.GetMorListForSemiProductInternal(true, false, 1);
                    foreach (API.Documents.ManufacturingOrder.IManufacturingOrder childMorInterface in childMors)
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder childMor = childMorInterface as API.Documents.ManufacturingOrder.ManufacturingOrder;
                        childMor.CalculateScheduleResultAdditionalFields();

                        childMorInterface.U_RequiredDate = selectedMOR.U_RequiredDate;
                        childMorInterface.U_RequiredTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_RequiredTime;
                        childMorInterface.U_PlannedEndDate = selectedMOR.U_PlannedEndDate;
                        childMorInterface.U_PlannedEndTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedEndTime;
                        childMorInterface.U_PlannedStartDate = selectedMOR.U_PlannedStartDate;
                        childMorInterface.U_PlannedStartTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedStartTime;
                    }

                    // Finds the insertion point by skipping the rows after the selected one that
                    // have parents and stopping at the first top-level row. With rows 0 top-level,
                    // 1 and 2 children, 3 top-level, and row 0 selected, nextInd moves 1→2→3 and
                    // stops at 3, so the copy lands after the whole block. If no top-level row
                    // follows, it ends at Count and the copy is appended.
                    int nextInd = selectedRowId + 1;
                    for (int resultsInd = nextInd; resultsInd < model.Results.Results.Count; ++resultsInd)
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder resultMor = model.Results.Results[resultsInd] as API.Documents.ManufacturingOrder.ManufacturingOrder;
                        if (resultMor.Parents == null || resultMor.Parents.Count == 0)
                        {
                            break;
                        }
                        ++nextInd;
                    }

                    // Union puts the new order first, followed by its children, and drops
                    // duplicates by default equality.
                    API.Documents.ManufacturingOrder.IManufacturingOrder[] mors = { newMOR };
                    model.Results.Results.InsertRange(nextInd, mors.Union(childMors));

                    // Refreshes the model's attached properties after the insert and before the
                    // reload, so the grid shows the updated list.
                    model.UpdateAttachedProperies();
                    model.LoadToForm(menuEvent.CurrentForm);
                }
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CopyMultipleRows"))
            {
                ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                model.LoadFromForm(menuEvent.CurrentForm);

                // Grid item "9" shows the results. Its selected rows are again mapped to Results
                // by index.
                Grid grid = menuEvent.CurrentForm.Items.Item("9").Specific as Grid;
                List<API.Documents.ManufacturingOrder.ManufacturingOrder> selectedMors = new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();
                for (int selRowInd = 0; selRowInd < grid.Rows.SelectedRows.Count; ++selRowInd)
                {
                    // Rows are read in the order the user selected them, which matters for the
                    // ancestor check below.
                    int selectedRowId = grid.Rows.SelectedRows.Item(selRowInd, BoOrderType.ot_SelectionOrder);
                    API.Documents.ManufacturingOrder.ManufacturingOrder selectedMOR = model.Results.Results[selectedRowId] as API.Documents.ManufacturingOrder.ManufacturingOrder;

                    List<API.Documents.ManufacturingOrder.ManufacturingOrder> parents = GetParents(selectedMOR);
                    bool addMor = true;

                    // An order is skipped when one of its ancestors was already chosen, because
                    // copying that ancestor regenerates its sub-orders anyway. Ancestors selected
                    // after the child are handled by the filter after this loop.
                    foreach (API.Documents.ManufacturingOrder.ManufacturingOrder mor in selectedMors)
                    {
                        if (parents.Contains(mor)) addMor = false;
                    }

                    if (addMor)
                    {
                        selectedMors.Add(selectedMOR);
                    }
                }
                // Drops orders whose ancestor is also in the list. If child C is selected before
                // its parent A, C passes the loop because A is not yet in the list, and then this
                // filter removes it. Only A is copied, and its copy regenerates the children.
                selectedMors = selectedMors.Where(m => !GetParents(m).Any(p => selectedMors.Contains(p))).ToList();

                foreach (API.Documents.ManufacturingOrder.ManufacturingOrder selectedMOR in selectedMors)
                {

                    // Builds each copy exactly as the single-row copy does, except that the
                    // sales-order quantity is set to 1.
                    API.Documents.ManufacturingOrder.ManufacturingOrder newMOR = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.MORMST);

                    newMOR.ReferenceDictionary = selectedMOR.ReferenceDictionary;

                    newMOR.Create = true;
                    newMOR.U_BOMCode = selectedMOR.U_BOMCode;
                    newMOR.U_Quantity = selectedMOR.U_Quantity;
                    newMOR.U_Warehouse = selectedMOR.U_Warehouse;
                    newMOR.U_Priority = selectedMOR.U_Priority;
                    newMOR.U_SchedulingMtd = selectedMOR.U_SchedulingMtd;
                    newMOR.OriginalDeliveryDateTime = selectedMOR.OriginalDeliveryDateTime;
                    newMOR.DeliveryDateTime = selectedMOR.DeliveryDateTime;
                    newMOR.InternalLeadTime = selectedMOR.InternalLeadTime;
                    newMOR.U_RequiredDate = selectedMOR.U_RequiredDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_RequiredTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_RequiredTime;
                    newMOR.U_PlannedEndDate = selectedMOR.U_PlannedEndDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_PlannedEndTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedEndTime;
                    newMOR.U_PlannedStartDate = selectedMOR.U_PlannedStartDate;
                    ((API.Documents.ManufacturingOrder.IManufacturingOrder)newMOR).U_PlannedStartTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedStartTime;
                    newMOR.DeliveryDateTime = selectedMOR.DeliveryDateTime;
                    newMOR.OriginalDeliveryDateTime = selectedMOR.OriginalDeliveryDateTime;
                    newMOR.Parents = selectedMOR.Parents;
                    newMOR.Level = selectedMOR.Level;

                    selectedMOR.SalesOrders.SetCurrentLine(0);
                    newMOR.SalesOrders.U_DocEntry = selectedMOR.SalesOrders.U_DocEntry;
                    newMOR.SalesOrders.U_ItemCode = selectedMOR.SalesOrders.U_ItemCode;
                    newMOR.SalesOrders.U_ItemName = selectedMOR.SalesOrders.U_ItemName;
                    newMOR.SalesOrders.U_Quantity = 1;
                    newMOR.SalesOrders.U_LineNo = selectedMOR.SalesOrders.U_LineNo;
                    newMOR.SalesOrders.U_DocNo = selectedMOR.SalesOrders.U_DocNo;
                    newMOR.SalesOrders.U_WhsCode = selectedMOR.SalesOrders.U_WhsCode;

                    string[] udfToNames = newMOR.UDFItems.getUDFNames();
                    for (int udfInd = 0; udfInd < newMOR.UDFItems.Count; ++udfInd)
                    {
                        newMOR.UDFItems.Item(udfToNames[udfInd]).Value = selectedMOR.UDFItems.Item(udfToNames[udfInd]).Value;
                    }

                    if (newMOR.RecalcRequired())
                    {
                        newMOR.RecalcFormulas();
                    }

                    List<API.Documents.ManufacturingOrder.IManufacturingOrder> childMors = newMOR.GetMorListForSemiProductInternal(true, false, 1);
                    // The index is looked up here, inside the loop, because copies inserted for
                    // earlier selections shift the positions of later rows.
                    int selectedIndex = model.Results.Results.IndexOf(selectedMOR);
                    foreach (API.Documents.ManufacturingOrder.IManufacturingOrder childMorInterface in childMors)
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder childMor = childMorInterface as API.Documents.ManufacturingOrder.ManufacturingOrder;
                        childMor.CalculateScheduleResultAdditionalFields();

                        childMorInterface.U_RequiredDate = selectedMOR.U_RequiredDate;
                        childMorInterface.U_RequiredTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_RequiredTime;
                        childMorInterface.U_PlannedEndDate = selectedMOR.U_PlannedEndDate;
                        childMorInterface.U_PlannedEndTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedEndTime;
                        childMorInterface.U_PlannedStartDate = selectedMOR.U_PlannedStartDate;
                        childMorInterface.U_PlannedStartTime = ((API.Documents.ManufacturingOrder.IManufacturingOrder)selectedMOR).U_PlannedStartTime;
                    }

                    int nextInd = selectedIndex + 1;
                    for (int resultsInd = nextInd; resultsInd < model.Results.Results.Count; ++resultsInd)
                    {
                        API.Documents.ManufacturingOrder.ManufacturingOrder resultMor = model.Results.Results[resultsInd] as API.Documents.ManufacturingOrder.ManufacturingOrder;
                        if (resultMor.Parents == null || resultMor.Parents.Count == 0)
                        {
                            break;
                        }
                        ++nextInd;
                    }

                    API.Documents.ManufacturingOrder.IManufacturingOrder[] mors = { newMOR };
                    model.Results.Results.InsertRange(nextInd, mors.Union(childMors));
                }

                // Attached properties are updated and the form reloaded once, after all copies are
                // inserted.
                model.UpdateAttachedProperies();
                model.LoadToForm(menuEvent.CurrentForm);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_Split"))
            {
                // Opens the split form and takes the active form as that new form, so it must be
                // opened before anything else becomes active.
                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_DORBEFEN_MORSPLIT").LoadForm();
                SAPbouiCOM.Form splitForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                // SplitModel holds the split form's data. The results model supplies the selected
                // orders.
                SplitModel model = new SplitModel();
                ScheduleResultModel model2 = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                model2.LoadFromForm(menuEvent.CurrentForm);
                SAPbouiCOM.Grid grdReturn = (menuEvent.CurrentForm.Items.Item("9").Specific) as SAPbouiCOM.Grid;
                List<API.Documents.ManufacturingOrder.ManufacturingOrder> parentMors = new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();
                List<API.Documents.ManufacturingOrder.ManufacturingOrder> childMors = new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();

                // Each selected order starts as an unsplit case: no residue, its full quantity in
                // one order.
                for (int selectedRowInd = 0; selectedRowInd < grdReturn.Rows.SelectedRows.Count; selectedRowInd++)
                {
                    int selectedRow = grdReturn.Rows.SelectedRows.Item(selectedRowInd, BoOrderType.ot_SelectionOrder);
                    API.Documents.ManufacturingOrder.ManufacturingOrder selectedMor = model2.Results.Results[selectedRow] as API.Documents.ManufacturingOrder.ManufacturingOrder;
                    selectedMor.SplitResidueQty = 0;
                    selectedMor.SplitMORQty = selectedMor.U_Quantity;
                    selectedMor.SplitNrOfMors = 1;
                    parentMors.Add(selectedMor);

                }

                // The child list comes from the selected orders and the full Results list. The
                // children get the same unsplit defaults as the selected orders.
                childMors = SplitModel.GetChildsRecurrency(childMors, parentMors, model2.Results.Results);
                foreach (API.Documents.ManufacturingOrder.ManufacturingOrder selecteMor in childMors)
                {
                    selecteMor.SplitResidueQty = 0;
                    selecteMor.SplitMORQty = selecteMor.U_Quantity;
                    selecteMor.SplitNrOfMors = 1;

                }
                // Removes from the parent list any order that is also in the child list, so no
                // order appears in both lists.
                parentMors = parentMors.Where(p => !childMors.Any(c => c == p)).ToList();
                model.ParentMORs = parentMors;
                model.ChildMORs = childMors;

                // Child orders are initialized before the empty child selection and the order
                // dictionary are set up.
                model.InitializeChilds();

                model.SelectedChildMORs = new List<API.Documents.ManufacturingOrder.ManufacturingOrder>();
                model.InitializeManOrdersDictionary();


                // The model is stored under the split form's ID with the same "Model" key before
                // LoadToForm.
                FormDataHolder.SetResource(splitForm.UniqueID, "Model", model);

                model.LoadToForm(splitForm);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_DeleteRow"))
            {
                int selectedRowId = -1;
                Int32.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out selectedRowId);
                if (selectedRowId != -1)
                {
                    // As in the copy branches, the model is read back from the form first, so the
                    // reload below keeps the user's edits.
                    ScheduleResultModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                    model.LoadFromForm(menuEvent.CurrentForm);

                    // The order is looked up again with IndexOf, and its Level is read before
                    // removal because RemoveAt shifts the following rows into rowInd.
                    var selectedMOR = model.Results.Results[selectedRowId] as API.Documents.ManufacturingOrder.ManufacturingOrder;
                    var rowInd = model.Results.Results.IndexOf(selectedMOR);

                    var resultLevel = (model.Results.Results[selectedRowId] as API.Documents.ManufacturingOrder.ManufacturingOrder).Level;

                    model.Results.Results.RemoveAt(rowInd);

                    // Keeps removing the row at the same index while it is deeper than the deleted
                    // order, which removes its sub-tree. With levels [0,1,2,1,0] and index 0
                    // deleted, the rows with levels 1, 2 and 1 are removed, and the loop stops at
                    // the next level 0.
                    while (rowInd < model.Results.Results.Count &&
                        (model.Results.Results[rowInd] as API.Documents.ManufacturingOrder.ManufacturingOrder).Level > resultLevel)
                    {
                        model.Results.Results.RemoveAt(rowInd);
                    }

                    model.LoadToForm(menuEvent.CurrentForm);
                }
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_ChangeStatus"))
            {
                // The statuses and row list are read from data already stored for the results
                // form. This branch does not change the model.
                List<string> possibleStatuses = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "possibleStatusesForOutput");
                
                // An empty status list only shows a short warning on the status bar and opens no
                // form.
                if (possibleStatuses.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ScheduleResults_ChangeStatusWrong"),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
                else
                {
                    List<int> rows = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "rows");

                    // The results form ID is captured before the status form opens and becomes the
                    // active form, so the status form can find its parent through the "parentForm"
                    // entry.
                    String formUID = menuEvent.CurrentForm.UniqueID;
                    Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SchBoaStaCha").LoadForm();
                    SAPbouiCOM.Form boaStaForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                    FormDataHolder.SetResource(boaStaForm.UniqueID, "parentForm", formUID);
                    FormDataHolder.SetResource(boaStaForm.UniqueID, "possibleStatusesForOutput", possibleStatuses);
                    FormDataHolder.SetResource(boaStaForm.UniqueID, "rows", rows);

                    SAPbouiCOM.Item statusIt = boaStaForm.Items.Item("statusCbx");
                    SAPbouiCOM.ComboBox statusCbx = statusIt.Specific;
                    // Showing descriptions only means the user sees the translated status names,
                    // while each entry's value stays the two-letter code.
                    statusCbx.ExpandType = BoExpandType.et_DescriptionOnly;

                    // Adds one combo entry per status code that matches one of the six cases. A
                    // code outside them gets no entry.
                    foreach (string statusCode in possibleStatuses)
                    {
                        switch (statusCode)
                        {
                            case "NS":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusNS"));
                                break;
                            case "SC":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusSC"));
                                break;
                            case "RL":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusRL"));
                                break;
                            case "ST":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusST"));
                                break;
                            case "FI":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusFI"));
                                break;
                            case "CL":
                                statusCbx.ValidValues.Add(statusCode, Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"));
                                break;
                        }
                    }
                }
            }
        }
    }
}
