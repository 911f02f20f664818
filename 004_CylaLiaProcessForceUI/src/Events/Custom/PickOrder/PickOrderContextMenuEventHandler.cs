/*
 * Reacts to menu clicks on the DORBEFEN_PickOrder form in two phases. Before a click, it may
 * switch a blank new document to OK mode ahead of navigation, reload the series combo, open the
 * row selector, or gather substitute items for the selected required-item row and show them in a
 * data selector while cancelling the click. After a click, it adds or deletes matrix rows through
 * MatrixContextMenuManager and opens the picked-items form. When the active form is in OK mode, it
 * also builds field lists for output documents. Each output path loads a pick order from the form
 * and packs default series, dates and memos into PickOrderMessangerDataItem objects. These go to
 * PickOrderMessanger.OpenForm together with the pick order's DocEntry and the parent form's UID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Documents;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Material;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.WorkOrders;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Core;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.BatchAllocation;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using CylaLia.ProcessForce.UI.Forms.Custom.ProductionConfirmation;
using CylaLia.ProcessForce.UI.Forms.ST;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.ProcessForce.UI.Events.Helpers;

    /// <summary>
    /// Handles context-menu clicks on the DORBEFEN_PickOrder form. The before-click handler prepares
    /// the form or cancels the click. The after-click handler adds or deletes matrix rows, shows
    /// the picked-items form and opens the data-entry forms for output documents.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    internal class PickOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each region tests MenuUID on its own, so a click runs every region whose test matches.
        /// Only the substitute region cancels the event, and only once a row is selected. The outer
        /// catch rethrows exceptions unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                #region Leave add mode for empty document before navigating

                // For these navigation menus, a form still in add mode is checked for being blank.
                // If it is, it is switched to OK mode, so navigation starts from OK mode instead
                // of add mode.
                if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290" || menuEvent.MenuUID == "1291")
                {
                    if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        // A fresh pick order object is filled from the current form, so its header
                        // and rows can be inspected as document fields.
                        var por = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder) as API.Documents.PickOrder.IPickOrder;
                        (por as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                        // The document counts as blank only when it has exactly one required-item
                        // row and its date equals DateTime.MinValue, which is the value parsed
                        // here. Two or more rows, or any set date, keeps add mode.
                        if (por.RequiredItems.Count == 1 && por.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
                        {
                            por.RequiredItems.SetCurrentLine(0);
                            // That single row must also have no item code, a planned quantity of
                            // zero and no source warehouse. Any one of them being filled keeps the
                            // form in add mode.
                            if (string.IsNullOrEmpty(por.RequiredItems.U_ItemCode)
                                && por.RequiredItems.U_PlannedQty == 0
                                && string.IsNullOrEmpty(por.RequiredItems.U_SrcWhsCode))
                            {
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                            }
                        }
                    }
                }

                #endregion Leave add mode for empty document before navigating

                #region Set default series on pick list form

                // The series combo is refilled with the add-mode series of the DORBEFEN_PickOrder
                // object, and the entry whose value equals PickOrderHelper.GetDefaultSeries() is
                // selected. Example: with values 7, 12, 19 and a default of 12, index 1 is
                // selected; if no value matches, index 0 is selected.
                if (menuEvent.MenuUID == "1282")
                {
                    var porSrsCbx = menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific as ComboBox;
                    porSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_Add);

                    // With an empty list there is nothing to select, so Select is skipped.
                    if (porSrsCbx.ValidValues.Count > 0)
                    {
                        int defaultIndex = 0;
                        var defaultSeriesId = PickOrderHelper.GetDefaultSeries();
                        for (int i = 0; i < porSrsCbx.ValidValues.Count; i++)
                        {
                            if (porSrsCbx.ValidValues.Item(i).Value == defaultSeriesId.ToString())
                            {
                                defaultIndex = i;
                                break;
                            }
                        }
                        porSrsCbx.Select(defaultIndex, BoSearchKey.psk_Index);
                    }
                }
                // Here the combo is loaded with the view-mode series, and no entry is selected.
                if (menuEvent.MenuUID == "1281")
                {
                    var porSrsCbx = menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific as ComboBox;
                    porSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_View);
                }

                #endregion Set default series on pick list form

                #region Add rows for selector before open form

                // Menu UIDs of this region start with the selector prefix and carry a row number
                // after the last '|', which is read below.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_PickOrderSelector"))
                {
                    IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder) as API.Documents.PickOrder.IPickOrder;
                    var mtx = menuEvent.CurrentForm.Items.Item("porRqIMtx").Specific as Matrix;
                    // If the focused cell is in the rqIPiQCol column, focus moves one row down. It
                    // moves one row up instead when the cell is on the last row and that row is
                    // not row 1. Focus on another column, no focus at all, or a one-row matrix
                    // leaves focus unchanged. All of this happens before LoadFromForm reads the
                    // form.
                    var cellPosition = mtx.GetCellFocus();
                    if (cellPosition != null && mtx.RowCount != cellPosition.rowIndex)
                    {
                        if (mtx.Columns.Item(cellPosition.ColumnIndex).UniqueID == "rqIPiQCol")
                            mtx.SetCellFocus(cellPosition.rowIndex + 1, cellPosition.ColumnIndex);
                    }
                    else if (cellPosition != null && cellPosition.rowIndex > 1 && mtx.Columns.Item(cellPosition.ColumnIndex).UniqueID == "rqIPiQCol")
                    {
                        mtx.SetCellFocus(cellPosition.rowIndex - 1, cellPosition.ColumnIndex);
                    }
                    (porder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);

                    // Example: a MenuUID ending in "|5" gives lastRow 5, and ShowSelector receives
                    // 4, the zero-based index. Without a '|', or with a non-numeric tail, no
                    // selector opens, though the focus move and the load above have already run.
                    int startIndex = menuEvent.MenuUID.LastIndexOf('|');
                    if (startIndex != -1)
                    {
                        var lastRowString = menuEvent.MenuUID.Substring(startIndex + 1);
                        int lastRow = -1;
                        if (int.TryParse(lastRowString, out lastRow))
                        {
                            Helpers.PickOrderHelper.ShowSelector(menuEvent.CurrentForm, porder, lastRow - 1);
                        }
                    }
                }

                #endregion Add rows for selector before open form

                #region Substitute from contextual menu in pick order form

                // Offers substitutes for the first selected required-item row. Every path past the
                // row check cancels the click through the finally block below.
                if (menuEvent.MenuUID.StartsWith("PickedItemsAddSubstituteID"))
                {
                    Form form = menuEvent.CurrentForm;
                    // GetNextSelectedRow from 0 in selection order gives the first selected row as
                    // a one-based number. A value of 0 or less means no row is selected.
                    int rowNumber =
                        ((menuEvent.CurrentForm.Items.Item("porRqIMtx")
                            .Specific as Matrix)).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    if (rowNumber <= 0)
                    {
                        ConnectionHolder.Application.StatusBar
                            .SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrderSelectRow"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        // This return comes before the inner try, so SetBubbleEvent(false) is not
                        // called and the click goes on after the warning.
                        return;
                    }

                    try
                    {
                        IPickOrder porder = UdoFactoryClass.CreateDocument("", ObjectTypes.ctPickOrder);
                        (porder as UIUDOBean).LoadFromForm(form);
                        porder.RequiredItems.SetCurrentLine(rowNumber - 1);
                        // A row with any issued quantity gets no substitutes. The return still
                        // runs the finally block, so the click is cancelled without a message.
                        if (porder.RequiredItems.U_IssuedQty > 0)
                            return;

                        var originalItemData = API.Tools.SubstituteTools.GetOriginalItemData(string.Empty,
                            porder.RequiredItems.U_BaseEntry, porder.RequiredItems.U_BaseLineNo,
                            porder.RequiredItems.U_BaseRef);
                        // An empty item code from the lookup ends the flow without a message,
                        // again with the click cancelled.
                        if (string.IsNullOrEmpty(originalItemData.ItemCode))
                            return;

                        var baseDocumentData = API.Tools.SubstituteTools.GetBaseDocumentData(string.Empty,
                            porder.RequiredItems.U_BaseEntry);
                        // Only the two tuple items are kept. An empty Item1 ends the flow before
                        // any substitute lookup.
                        var baseDoc = new { baseDocumentData.Item1, baseDocumentData.Item2 };
                        if (string.IsNullOrEmpty(baseDoc.Item1))
                            return;

                        var substitutesData = API.Tools.SubstituteTools.GetSubstituteData(string.Empty, originalItemData, baseDoc.Item1,
                            baseDoc.Item2, porder.RequiredItems.U_BaseEntry, porder.RequiredItems.U_BaseLineNo,
                            porder.RequiredItems.U_BaseRef);
                        // When no substitutes are found, a message naming the original item code
                        // is shown and no selector opens.
                        if (substitutesData.Count == 0)
                        {
                            StatusBarTools.DisplayMessage($"DORBEFEN_PickOrder_ThereAreNoSubstitutesDefinedForThisItemOrTheyAreNoAvailableInWarehouse", originalItemData.ItemCode);

                            return;
                        }

                        // The original item is appended after the substitutes, so it appears as
                        // the last row of the selector list.
                        substitutesData.Add(originalItemData);

                        // "NewSubstLine" is passed as the cflId argument, which
                        // OpenDataSelectorForm forwards to DataSelectorForm.OpenForm.
                        OpenDataSelectorForm(form, substitutesData, originalItemData.WarehouseCode, "NewSubstLine", menuEvent);
                    }
                    finally
                    {
                        // Cancelling here stops the default handling of the click on every path
                        // after the row check, including the early returns above.
                        SetBubbleEvent(false);
                        // The form's COM reference is released last, after OpenDataSelectorForm
                        // has used it.
                        Memory.ReleaseComObject(form);
                    }
                }

                #endregion Substitute from contextual menu in pick order form
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Three checks run in order: matrix row add or delete through MatrixContextMenuManager,
        /// the two picked-items menus, and the output-document menus. The last check runs only for
        /// an active form in OK mode. Exceptions are rethrown unchanged.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                #region Introduce contextual menu in pick order form

                var contextMenuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
                if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // AddRow receives a new pick order object, and then the context menu is
                    // disposed. The Delete branch below follows the same pattern with DeleteRow.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder) as IPickOrder);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder) as IPickOrder);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }

                if (menuEvent.MenuUID == "PickOrderShowPickedItemsMenu")
                {
                    // The picked-items form opens first. Afterwards the entry is removed from the
                    // sub-menus of menu 1280, so it does not stay there after use; Exists is
                    // checked so RemoveEx runs only when the entry is present.
                    FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();
                    var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    if (parentMenu.SubMenus.Exists("PickOrderShowPickedItemsMenu"))
                    {
                        parentMenu.SubMenus.RemoveEx("PickOrderShowPickedItemsMenu");
                    }
                }
                else if (menuEvent.MenuUID == "PickOrderShowPickedItemsAllMenu")
                {
                    // ShowAll is a static flag set before LoadForm. This branch sets it to true,
                    // and nothing in this class sets it back to false.
                    PickOrderPickedItemsForm.ShowAll = true;
                    FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();
                    var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    if (parentMenu.SubMenus.Exists("PickOrderShowPickedItemsAllMenu"))
                    {
                        parentMenu.SubMenus.RemoveEx("PickOrderShowPickedItemsAllMenu");
                    }
                }

                // This tests the mode of the application's active form, not menuEvent.CurrentForm.
                // Output documents are offered only in OK mode; any other mode skips the switch.
                if (ConnectionHolder.Application.Forms.ActiveForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    switch (menuEvent.MenuUID)
                    {
                        case "DORBEFEN_PickListAddGIssueDocumentMOR":
                            IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder);
                            (porder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);

                            // One data-entry form opens for each matching type returned by
                            // GetOutputDocumentTypes. Unmatched types are ignored, and if both
                            // codes appear, both forms open one after the other.
                            foreach (var outputDocType in (porder as API.Documents.PickOrder.IUIPickOrder).GetOutputDocumentTypes())
                            {
                                switch (outputDocType)
                                {
                                    case "11111111111":
                                        CreateGoodsIssueForProduction(menuEvent.CurrentForm, porder);
                                        break;

                                    case "11111113333":
                                        CreateGoodsIssueForProductionMaintenanceOrder(menuEvent.CurrentForm, porder);
                                        break;
                                }
                            }
                            break;

                        case "DORBEFEN_PickListAddDeliveryDocument":
                            var qporder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctPickOrder) as API.Documents.PickOrder.IPickOrder;
                            // The as cast gives null if CreateDocument returns another type, and
                            // then nothing happens for this menu.
                            if (qporder != null)
                            {
                                (qporder as UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                                foreach (var outputDocType in (qporder as API.Documents.PickOrder.IUIPickOrder).GetOutputDocumentTypes())
                                {
                                    // Only type "15" opens a delivery note form; other types in
                                    // the list do nothing for this menu.
                                    if (outputDocType == "15")
                                    {
                                        CreateDeliveryNote(menuEvent.CurrentForm, qporder);
                                    }
                                }
                            }

                            break;
                    }
                }

                #endregion Introduce contextual menu in pick order form
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds four field descriptors in display order: document series combo, document date,
        /// tax date and memo. Each is bound to its own user data source UID. The list goes to
        /// PickOrderMessanger for type "15", together with the pick order's DocEntry and the
        /// calling form's UID. Unlike the goods-issue builders, it has no journal fields and always
        /// passes branch 0, and its window title is a fixed literal.
        /// </summary>
        private void CreateDeliveryNote(Form form, IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> lineupData = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem lineupItem = new PickOrderMessangerDataItem();

            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");

            // The default series comes from getDefSeries for the pick order date.
            lineupItem.DefaultValue = getDefSeries("15", 0, porder.U_Date);
            lineupItem.DisplyDescription = true;
            lineupItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            lineupItem.FormItemUID = "_DSeries";
            lineupItem.UdoDataLength = 10;
            lineupItem.UDOType = BoDataType.dt_LONG_NUMBER;
            var dlSeries = GetDocumentSeries("15");
            lineupItem.ValidValues = dlSeries;
            int defSerID;
            // Because && binds tighter than ||, the fallback runs when the default is empty or
            // parses to 0 or less. Example: "0" is replaced by the first key of ValidValues, while
            // a non-numeric default is kept as it is.
            if (string.IsNullOrEmpty(lineupItem.DefaultValue) || (int.TryParse(lineupItem.DefaultValue, out defSerID)) && defSerID <= 0)
            {
                if (lineupItem.ValidValues != null && lineupItem.ValidValues.Any())
                    lineupItem.DefaultValue = lineupItem.ValidValues.First().Key;
            }
            lineupItem.UserDataSourceUID = "DNDSerDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            // Dates are passed as yyyyMMdd strings of the pick order's U_Date, so the document
            // date and the tax date default to the same value.
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_DDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "DNDDaDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_TDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "DNTDaTDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            // The memo default is the fixed text "Remarks", not a translated message.
            lineupItem.DefaultValue = "Remarks";
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            lineupItem.FormItemUID = "_DMemo";
            lineupItem.UdoDataLength = 254;
            lineupItem.UDOType = BoDataType.dt_LONG_TEXT;
            lineupItem.UserDataSourceUID = "DNDMemDS";
            lineupData.Add(lineupItem);

            PickOrderMessanger.OpenForm("15", porder.DocEntry.ToString(), "Delivery Note Data", lineupData, form.UniqueID);
        }

        /// <summary>
        /// Builds six fields: document series, journal series, document date, tax date, document
        /// memo and journal memo. It then opens PickOrderMessanger for type "11111111111" with a
        /// translated title. Both memos embed the DocNums of the orders behind the picked lines.
        /// </summary>
        private void CreateGoodsIssueForProduction(Form form, IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> lineupData = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem lineupItem;
            // branchCode stays 0 when branches are disabled or when no required-item row is
            // filled.
            int branchCode = 0;

            if (CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled(String.Empty))
            {
                // The branch comes from the base entry of the first filled row only; later rows
                // with other base entries do not change it.
                IPickOrderRequiredItems firstpick = porder.RequiredItems.FirstOrDefault(p => (p as ChildBeans).IsRowFilled());
                if (firstpick != null)
                {
                    branchCode = ProcessForce.API.Tools.ItemUtils.GetMorBranchCode(String.Empty, firstpick.U_BaseEntry);
                }
            }

            lineupItem = new PickOrderMessangerDataItem();

            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");

            // branchCode and the pick order date are passed to getDefSeries for the document
            // series. The journal series below uses the same arguments with type "30".
            lineupItem.DefaultValue = getDefSeries("60", branchCode, porder.U_Date);
            lineupItem.DisplyDescription = true;
            lineupItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            lineupItem.FormItemUID = "_DSeries";
            lineupItem.UdoDataLength = 10;
            lineupItem.UDOType = BoDataType.dt_LONG_NUMBER;
            var gilISeries = GetDocumentSeries("60");
            lineupItem.ValidValues = gilISeries;
            int defSerId = 0;
            // Same fallback as in CreateDeliveryNote: an empty default, or one that parses to 0 or
            // less, is replaced by the first series key.
            if (string.IsNullOrEmpty(lineupItem.DefaultValue) || (int.TryParse(lineupItem.DefaultValue, out defSerId)) && defSerId <= 0)
            {
                if (lineupItem.ValidValues != null && lineupItem.ValidValues.Any())
                    lineupItem.DefaultValue = lineupItem.ValidValues.First().Key;
            }
            lineupItem.UserDataSourceUID = "DSerDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            var jISeries = GetDocumentSeries("30");
            lineupItem.DefaultValue = getDefSeries("30", branchCode, porder.U_Date);
            lineupItem.DisplyDescription = true;
            lineupItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            lineupItem.FormItemUID = "_jSeries";
            lineupItem.UdoDataLength = 10;
            lineupItem.UDOType = BoDataType.dt_LONG_NUMBER;
            lineupItem.ValidValues = jISeries;
            // defSerId is reused here, and TryParse overwrites it, so its earlier value has no
            // effect on this test.
            if (string.IsNullOrEmpty(lineupItem.DefaultValue) || (int.TryParse(lineupItem.DefaultValue, out defSerId)) && defSerId <= 0)
            {
                if (lineupItem.ValidValues != null && lineupItem.ValidValues.Any())
                    lineupItem.DefaultValue = lineupItem.ValidValues.First().Key;
            }
            lineupItem.UserDataSourceUID = "jSerDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_DDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "DDaDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_TDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "TDaTDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");

            // Only lines with a picked quantity count. Each base entry is mapped to its DocNum in
            // @DORBEFEN_OMOR.
            var docs = porder.RequiredItems.Where(p => p.U_PickedQty > 0)
                .Select(p => QueryManager.ExecuteSimpleQuery<int>(String.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry",
                    p.U_BaseEntry)).ToArray();
            // One query runs per picked line, and the DocNums are then deduplicated and joined
            // with commas and no spaces. Example: 12, 12, 15 give "12,15". With no picked lines
            // the string stays empty, and TrimEnd leaves it empty.
            var docsStr = "";
            foreach (int i in docs.Distinct())
            {
                docsStr += i + ",";
            }
            docsStr = docsStr.TrimEnd(',');

            // The joined DocNum list is inserted into the translated document memo text.
            lineupItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueDocMeno", docsStr);
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            lineupItem.FormItemUID = "_DMemo";
            lineupItem.UdoDataLength = 254;
            lineupItem.UDOType = BoDataType.dt_LONG_TEXT;
            lineupItem.UserDataSourceUID = "DMemDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            // This empty default is overwritten four lines later by the translated journal memo,
            // built from the same DocNum list.
            lineupItem.DefaultValue = "";
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            lineupItem.FormItemUID = "_JMemo";
            lineupItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueJM", docsStr);
            // The journal memo field declares a data length of 49, against 254 for the document
            // memo.
            lineupItem.UdoDataLength = 49;
            lineupItem.UDOType = BoDataType.dt_LONG_TEXT;
            lineupItem.UserDataSourceUID = "JMemDS";
            lineupData.Add(lineupItem);
            // The type code passed here is the same one OnMenuClickAfter dispatched on.
            PickOrderMessanger.OpenForm("11111111111", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_ProductionIssueWindowTitle"), lineupData, form.UniqueID);
        }

        /// <summary>
        /// Builds the same six fields as CreateGoodsIssueForProduction, with three differences:
        /// series defaults are looked up with branch 0, the memos use the maintenance messages, and
        /// the form opens for type "11111113333" with the maintenance title.
        /// </summary>
        private void CreateGoodsIssueForProductionMaintenanceOrder(Form form, IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> lineupData = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem lineupItem = new PickOrderMessangerDataItem();

            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");

            lineupItem.DefaultValue = getDefSeries("60", 0, porder.U_Date);
            lineupItem.DisplyDescription = true;
            lineupItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            lineupItem.FormItemUID = "_DSeries";
            lineupItem.UdoDataLength = 10;
            lineupItem.UDOType = BoDataType.dt_LONG_NUMBER;
            var gilMSeries = GetDocumentSeries("60");
            lineupItem.ValidValues = gilMSeries;
            int defSerId = 0;
            // Here the parentheses group the TryParse result with the <= 0 check explicitly, which
            // gives the same result as the precedence-based form in the other builders.
            if (string.IsNullOrEmpty(lineupItem.DefaultValue) || (int.TryParse(lineupItem.DefaultValue, out defSerId) && defSerId <= 0))
            {
                if (lineupItem.ValidValues != null && lineupItem.ValidValues.Any())
                    lineupItem.DefaultValue = lineupItem.ValidValues.First().Key;
            }
            lineupItem.UserDataSourceUID = "DSerDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            var jMSeries = GetDocumentSeries("30");
            lineupItem.DefaultValue = getDefSeries("30", 0, porder.U_Date);
            lineupItem.DisplyDescription = true;
            lineupItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            lineupItem.FormItemUID = "_jSeries";
            lineupItem.UdoDataLength = 10;
            lineupItem.UDOType = BoDataType.dt_LONG_NUMBER;
            lineupItem.ValidValues = jMSeries;
            if (string.IsNullOrEmpty(lineupItem.DefaultValue) || (int.TryParse(lineupItem.DefaultValue, out defSerId) && defSerId <= 0))
            {
                if (lineupItem.ValidValues != null && lineupItem.ValidValues.Any())
                    lineupItem.DefaultValue = lineupItem.ValidValues.First().Key;
            }
            lineupItem.UserDataSourceUID = "jSerDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_DDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "DDaDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            lineupItem.DefaultValue = porder.U_Date.ToString("yyyyMMdd");
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EDIT;
            lineupItem.FormItemUID = "_TDate";
            lineupItem.UdoDataLength = 0;
            lineupItem.UDOType = BoDataType.dt_DATE;
            lineupItem.UserDataSourceUID = "TDaTDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");

            // Only picked lines whose U_BaseType is "999000004" are included. Their DocNums are
            // looked up in @DORBEFEN_OMTR.
            var tors = porder.RequiredItems.Where(p => p.U_PickedQty > 0 && p.U_BaseType == "999000004")
                .Select(p => QueryManager.ExecuteSimpleQuery<int>(String.Empty, "@DORBEFEN_OMTR", "DocNum", "DocEntry",
                    p.U_BaseEntry)).ToArray();
            // Unlike the production builder, the DocNums are joined with a comma and a space: 12,
            // 12, 15 give "12, 15". If no picked line has that base type, the string is empty.
            var torsStr = string.Join(", ", tors.Distinct());
            lineupItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueMaintenanceDocMeno", torsStr);
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            lineupItem.FormItemUID = "_DMemo";
            lineupItem.UdoDataLength = 254;
            lineupItem.UDOType = BoDataType.dt_LONG_TEXT;
            lineupItem.UserDataSourceUID = "DMemDS";
            lineupData.Add(lineupItem);

            lineupItem = new PickOrderMessangerDataItem();
            lineupItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            lineupItem.DefaultValue = "";
            lineupItem.DisplyDescription = false;
            lineupItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            lineupItem.FormItemUID = "_JMemo";
            // This replaces the empty default set four lines above.
            lineupItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueMaintenanceJM", torsStr);
            lineupItem.UdoDataLength = 49;
            lineupItem.UDOType = BoDataType.dt_LONG_TEXT;
            lineupItem.UserDataSourceUID = "JMemDS";
            lineupData.Add(lineupItem);
            // The parent form's UID and the pick order's DocEntry are passed along with the field
            // list.
            PickOrderMessanger.OpenForm("11111113333", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_MaintenanceIssueWindowTitle"), lineupData, form.UniqueID);
        }

        /// <summary>
        /// Returns the series of a document type as a dictionary from DocumentsHelper. The builders
        /// use it as combo values and take its first key as the fallback default. The catch
        /// rethrows unchanged.
        /// </summary>
        public Dictionary<string, string> GetDocumentSeries(string docType)
        {
            try
            {
                return DocumentsHelper.GetDocumentSeries(String.Empty, docType);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns, as a string, the id from DocumentsHelper.GetDefaultSeriesForDocument for the
        /// type and the optional date. The ref variable defaultSeries is not read after the call.
        /// An id of 0 becomes "0", which the callers' fallback then replaces with the first listed
        /// series.
        /// </summary>
        public string getDefSeries(string docType, int branch = 0, DateTime? specificDateTime = null)
        {
            try
            {
                int defaultSeries = 0;
                int defSerId = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(String.Empty), docType, ref defaultSeries, specificDateTime);
                return defSerId.ToString();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the substitutes into the form's "Sub" data table, hands that table and other
        /// settings to the static DataSelectorForm properties, and then opens the selector. All
        /// properties are assigned before OpenForm is called.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<API.Tools.SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PMenuEvent itemEvent)
        {
            var substitutesWithDescriptions = API.Tools.SubstituteTools.GetItemAndRevisionDescription(string.Empty, substitutes);

            var sourceTable = form.DataSources.DataTables.Item("Sub");
            var rows = sourceTable.Rows;
            // Rows are cleared first, so earlier selector contents are not mixed with this list.
            // Each Add appends a row, and Count - 1 is its zero-based index; for example, the
            // third substitute is written at index 2.
            rows.Clear();
            foreach (var substitute in substitutes)
            {
                rows.Add();
                var index = rows.Count - 1;
                sourceTable.SetValue("SubCode", index, substitute.ItemCode);
                sourceTable.SetValue("SubName", index, substitute.ItemName);
                sourceTable.SetValue("SubRevCode", index, substitute.RevisionCode);
                sourceTable.SetValue("SubRevName", index, substitute.RevisionName);
                sourceTable.SetValue("Type", index, substitute.Type);
                sourceTable.SetValue("Ratio", index, substitute.Ratio);
                sourceTable.SetValue("InStock", index, substitute.InStock);
                sourceTable.SetValue("ReqQty", index, substitute.RequiredQuantity);
            }

            DataSelectorForm.DataTable = sourceTable;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            // The eight captions follow the column order written above, from code through required
            // quantity. The in-stock caption includes the original item's warehouse code.
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteName"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevName"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty"),
            };

            // The selector opens against the current form's UID and TypeEx, with cflId and true
            // passed through.
            DataSelectorForm.OpenForm(itemEvent.CurrentForm.UniqueID, itemEvent.CurrentForm.TypeEx,
                cflId, true);
        }
    }
}
