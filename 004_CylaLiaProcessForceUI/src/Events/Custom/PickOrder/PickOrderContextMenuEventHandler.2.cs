/*
 * Responds to menu clicks on the pick order form, both before and after the platform handles them.
 * Before a click, it can switch an untouched add-mode form to OK mode, fill the series combo box,
 * move matrix focus and open the line selector, or offer substitute items for the selected
 * required line. After a click, it adds or deletes matrix rows, opens the picked-items form, and,
 * when the active form is in OK mode, gathers default series, dates and memo text into data items
 * and opens the messenger form for each output document type. Each branch builds a new pick order
 * object from the factory and loads it from the current form, so the data is read from the form on
 * every click. The data selector and picked-items forms are set up through static members, which
 * are assigned before those forms are opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Translations;
    using Helpers;
    using UI.Forms.Custom.DataSelector;
    using UI.Forms.Custom.PickOrderMessanger;

    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_PickOrder" key; the two overrides below
    /// receive the before and after callbacks of menu clicks.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the platform acts on a menu. The UID is tested by a series of separate if
        /// blocks, and a UID that matches none of them passes through unchanged. Only the
        /// substitute branch calls SetBubbleEvent(false), and it does so only once a row is
        /// selected.
        /// </summary>
        public override void OnMenuClickBefore(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            // For these four menu UIDs, an add-mode form that still holds only its initial blank
            // line is switched to OK mode before the menu acts.
            if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290" || menuEvent.MenuUID == "1291")
            {
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // A new pick order filled from the form's current contents is used only to
                    // inspect the fields; nothing is written back.
                    var porder = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR) as API.Documents.PickOrder.IPickOrder;
                    (porder as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                    // Exactly one required-item line must exist; a form with two or more lines is
                    // left in add mode even if they are blank.
                    if (porder.RequiredItems.Count == 1)
                    {
                        // The parsed value equals DateTime.MinValue, so this checks that the
                        // header date holds the minimum value instead of a real date.
                        if (porder.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
                        {
                            // Required-item lines are addressed by a zero-based index here.
                            porder.RequiredItems.SetCurrentLine(0);
                            // The line counts as blank only when the item code and source
                            // warehouse are both null or empty and the planned quantity is exactly
                            // zero.
                            if (string.IsNullOrEmpty(porder.RequiredItems.U_ItemCode) && porder.RequiredItems.U_PlannedQty == 0 && string.IsNullOrEmpty(porder.RequiredItems.U_SrcWhsCode))
                            {
                                menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                            }
                        }
                    }
                }
            }

            // For menu 1282, the series combo box is reloaded with the series available in add
            // mode and the default series is preselected.
            if (menuEvent.MenuUID == "1282")
            {
                ComboBox porSrsCbx = (menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific as ComboBox);
                porSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickOrder", SAPbouiCOM.BoSeriesMode.sf_Add);
                if (porSrsCbx.ValidValues.Count > 0)
                {
                    // Index 0 is the fallback, so the first listed series is selected when the
                    // default is missing from the list.
                    int defaultIndex = 0;
                    // Worked example: if the combo values are "12", "34" and "56" and the default
                    // id is 34, the loop stops at i = 1 and that entry is selected; with a default
                    // of 99, index 0 is kept.
                    int defaultSeriesId = PickOrderHelper.GetDefaultSeries();
                    for (int i = 0; i < porSrsCbx.ValidValues.Count; i++)
                    {
                        // The comparison is between strings, so the combo value must match the
                        // default id's decimal text exactly.
                        if (porSrsCbx.ValidValues.Item(i).Value == defaultSeriesId.ToString())
                        {
                            defaultIndex = i;
                            break;
                        }

                    }
                    porSrsCbx.Select(defaultIndex, BoSearchKey.psk_Index);

                }

            }

            // For menu 1281, the combo is reloaded with view-mode series, and no entry is
            // preselected.
            if (menuEvent.MenuUID == "1281")
            {
                ComboBox porSrsCbx = (menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific as ComboBox);
                porSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickOrder", SAPbouiCOM.BoSeriesMode.sf_View);
            }
            // Selector menu UIDs carry a one-based line number after their last '|'. Worked
            // example: "DORBEFEN_PickOrderSelector|3" gives the text "3", so ShowSelector receives
            // index 2.
            if (menuEvent.MenuUID.StartsWith($"DORBEFEN_PickOrderSelector"))
            {
                var porder = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR) as API.Documents.PickOrder.IPickOrder;

                Matrix matrix = menuEvent.CurrentForm.Items.Item("porRqIMtx").Specific as Matrix;
                // Focus is moved to a neighbouring row before the form is read, but only when it
                // sits in column rqIPiQCol. Matrix rows are one-based here.
                var cellPos = matrix.GetCellFocus();
                // Worked example with 5 rows: focus on row 2 moves to row 3, and focus on row 5
                // moves up to row 4. If focus is on a row other than the last but in another
                // column, the first branch is entered and nothing moves, because the else branch
                // is then not evaluated.
                if (cellPos != null && matrix.RowCount != cellPos.rowIndex)
                {
                    if (matrix.Columns.Item(cellPos.ColumnIndex).UniqueID == "rqIPiQCol")
                        matrix.SetCellFocus(cellPos.rowIndex + 1, cellPos.ColumnIndex);

                }
                else if (cellPos != null && cellPos.rowIndex > 1 && matrix.Columns.Item(cellPos.ColumnIndex).UniqueID == "rqIPiQCol")
                {
                    matrix.SetCellFocus(cellPos.rowIndex - 1, cellPos.ColumnIndex);
                }

                (porder as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm, true);
                int lastIndex = menuEvent.MenuUID.LastIndexOf('|');
                // If there is no '|' or the suffix is not an integer, nothing further happens,
                // though the focus move and the form load have already taken place.
                if (lastIndex != -1)
                {
                    string text = menuEvent.MenuUID.Substring(lastIndex + 1);
                    int line = -1;
                    if (int.TryParse(text, out line))
                    {
                        PickOrderHelper.ShowSelector(menuEvent.CurrentForm, porder, line - 1);
                    }

                }
            }
            // Offers substitute items for the required line selected in the matrix, by filling and
            // opening the data selector.
            if (menuEvent.MenuUID.StartsWith("PickedItemsAddSubstituteID"))
            {
                Form sapForm = menuEvent.CurrentForm;

                #region ReplaceItem

                {
                    // GetNextSelectedRow starting from 0 in selection order returns the first
                    // selected row as a one-based number; a value of zero or less is treated as no
                    // selection.
                    int line = (menuEvent.CurrentForm.Items.Item("porRqIMtx").Specific as Matrix).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    if (line <= 0)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickOrderSelectRow"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        // This return comes before the try block, so the finally block does not
                        // run: the menu event is not cancelled and the form reference is not
                        // released.
                        return;
                    }

                    // Once a row is selected, every return and any exception inside the try still
                    // run the finally block.
                    try
                    {
                        API.Documents.PickOrder.IPickOrder porder = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OPOR);
                        (porder as API.Core.UIUDOBean).LoadFromForm(sapForm);
                        // Converts the one-based matrix row to the zero-based line index.
                        porder.RequiredItems.SetCurrentLine(line - 1);

                        // A line with any issued quantity is not offered substitutes.
                        if (porder.RequiredItems.U_IssuedQty > 0) return;

                        // The original item is looked up from the line's base entry, base line
                        // number and base reference; an empty item code ends the branch.
                        var sourceItemData = SubstituteTools.GetOriginalItemData("",
                              porder.RequiredItems.U_BaseEntry,
                              porder.RequiredItems.U_BaseLineNo, porder.RequiredItems.U_BaseRef);
                        if (string.IsNullOrEmpty(sourceItemData.ItemCode)) return;
                        // Item1 and Item2 of the returned tuple become the destination item code
                        // and revision used for the substitute lookup.
                        var bom = SubstituteTools.GetBaseDocumentData("", porder.RequiredItems.U_BaseEntry);
                        var destinationItemData = new {  ItemCode= bom.Item1, RevisionCode=bom.Item2 };
                        if (string.IsNullOrEmpty(destinationItemData.ItemCode)) return;
                        var extraSubstitutes = SubstituteTools.GetSubstituteData("",
                            sourceItemData, destinationItemData.ItemCode, destinationItemData.RevisionCode,
                            porder.RequiredItems.U_BaseEntry,
                            porder.RequiredItems.U_BaseLineNo, porder.RequiredItems.U_BaseRef);
                        // With no substitutes found, the selector is not opened.
                        if (extraSubstitutes.Count == 0) return;
                        // The original item is appended at the end, so the selector lists it after
                        // its alternatives.
                        extraSubstitutes.Add(sourceItemData);
                        // "NewSubstLine" is passed through as the identifier given to
                        // DataSelectorForm.OpenForm.
                        OpenDataSelectorForm(sapForm, 
                            extraSubstitutes, sourceItemData.WarehouseCode,
                            "NewSubstLine",
                            menuEvent);
                        var uid = sapForm.UniqueID;
                    }
                    finally
                    {
                        // Cancels the platform's own handling of this menu click.
                        SetBubbleEvent(false);
                        // Releases the COM reference held in sapForm, which is the same object as
                        // menuEvent.CurrentForm.
                        Core.DI.Tools.Memory.ReleaseComObject(sapForm);
                    }
                    #endregion
                }
            }

            }

        /// <summary>
        /// Runs after the platform has acted on a menu. The matrix row actions, the picked-items
        /// menus and the OK-mode document creation are checked independently, so a single click can
        /// reach more than one of these blocks.
        /// </summary>
        public override void OnMenuClickAfter(ref Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {

            // The manager classifies the event. Duplicate and Delete each get a new pick order for
            // the row operation, and the context menu is disposed afterward; other event types
            // fall through.
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Duplicate:
                    MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR) as API.Documents.PickOrder.IPickOrder);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR) as API.Documents.PickOrder.IPickOrder);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;
            }



             #region PickOrder.PickedItems
            // Opens the picked-items form, then removes this entry from the submenus of menu 1280.
            // The Exists check keeps RemoveEx from being called for an entry that is not there.
            if (menuEvent.MenuUID == "PickOrderShowPickedItemsMenu")
            {
                    var formData = Core.UI.Forms.FormDispatcher.Dispatch("PickOrderPickedItemsForm");
                    formData.LoadForm();

                    var menu = 	Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    if (menu.SubMenus.Exists("PickOrderShowPickedItemsMenu"))
                    {
                       menu.SubMenus.RemoveEx("PickOrderShowPickedItemsMenu");
                    }
                }
                else  if (menuEvent.MenuUID == "PickOrderShowPickedItemsAllMenu")
                {
                    // The static flag is set before the form is dispatched and loaded. The other
                    // picked-items menu does not assign it, so there it keeps whatever value was
                    // last set.
                    UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.ShowAll = true;
                    var formData = Core.UI.Forms.FormDispatcher.Dispatch("PickOrderPickedItemsForm");
                    formData.LoadForm();

                    var menu = Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                    if (menu.SubMenus.Exists("PickOrderShowPickedItemsAllMenu"))
                    {
                        menu.SubMenus.RemoveEx("PickOrderShowPickedItemsAllMenu");
                    }
                }

                #endregion




            // The mode is read from the application's active form, not from menuEvent.CurrentForm;
            // outside OK mode no output document form is opened.
            if (Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.Mode == BoFormMode.fm_OK_MODE)
            {
                switch (menuEvent.MenuUID)
                {
                    case "DORBEFEN_PickListAddGIssueDocumentMOR":
                        {
                            API.Documents.PickOrder.IPickOrder porder = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR);
                            (porder as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                            // Each output type code opens its own messenger form in turn; codes
                            // other than the two cases below are ignored, and a code listed twice
                            // opens its form twice.
                            var outputDocuments = (porder as API.Documents.PickOrder.IUIPickOrder).GetOutputDocumentTypes();
                            foreach (var type in outputDocuments)
                            {
                                switch (type)
                                {
                                    case "11111111111":
                                        CreateGoodsIssueForProduction(menuEvent.CurrentForm, porder);
                                        break;
                                    case "11111113333":
                                        CreateGoodsIssueForProductionMaintenanceOrder(menuEvent.CurrentForm, porder);
                                        break;
                                }
                            }
                        }
                        break;

                    case "DORBEFEN_PickListAddDeliveryDocument":
                        {
                            var porder = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OPOR) as API.Documents.PickOrder.IPickOrder;
                            // The as cast yields null for any other object type, in which case
                            // nothing is opened.
                            if (porder != null)
                            {
                                (porder as API.Core.UIUDOBean).LoadFromForm(menuEvent.CurrentForm);
                                var outputDocuments = (porder as API.Documents.PickOrder.IUIPickOrder).GetOutputDocumentTypes();
                                foreach (var type in outputDocuments)
                                {
                                    switch (type)
                                    {
                                        // Only type "15" is handled in this menu.
                                        case "15":
                                            CreateDeliveryNote(menuEvent.CurrentForm, porder);
                                            break;
                                    }
                                }
                            }

                        }
                        break;
                  


                }
            }

        }

        /// <summary>
        /// Removes a submenu entry from a given menu, doing nothing when the entry does not exist.
        /// </summary>
        private void RemoveContextMenuItem(string contextMenuID, string contextMenuItemID)
        {
            var menu = Core.Connection.ConnectionHolder.Application.Menus.Item(contextMenuID);
            if (menu.SubMenus.Exists(contextMenuItemID))
            {
                menu.SubMenus.RemoveEx(contextMenuItemID);
            }
        }

        /// <summary>
        /// Builds four inputs (series, document date, tax date and memo) and opens the messenger
        /// form for type "15", passing the pick order's DocEntry and the calling form's UID. Each
        /// data item describes one input: its caption, default value, control type, item UID, user
        /// data source UID, data type and length.
        /// </summary>
        private void CreateDeliveryNote(Form form, API.Documents.PickOrder.IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> items = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            // The default is a series id as a string, and the valid values are keyed by series
            // number text, so the default matches a key when that series is listed.
            pMessangerDataItem.DefaultValue = getDefSeries("15");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            Dictionary<string, string> paramNameValue = GetDocumentSeries("15");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "DNDSerDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            // The company date is formatted as an eight-digit year-month-day string with no
            // separators.
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_DDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "DNDDaDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_TDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "DNTDaTDS";
            items.Add(pMessangerDataItem);



            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            // The default memo is the literal "Remarks"; it is not passed through translation.
            pMessangerDataItem.DefaultValue = "Remarks";

            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_DMemo";
            pMessangerDataItem.UdoDataLength = 254;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "DNDMemDS";
            items.Add(pMessangerDataItem);

            

            // The window title here is a literal, while the other messenger forms use translated
            // titles.
            PickOrderMessanger.OpenForm("15", porder.DocEntry.ToString(), "Delivery Note Data", items, form.UniqueID);
        }

        /// <summary>
        /// Builds the inputs for type "11111112222": the document series from type "59", two
        /// backflush series from types "60" and "59", the journal series from type "30", both dates
        /// and a memo.
        /// </summary>
        private void CreateGoodsReceiptForProduction(Form form, API.Documents.PickOrder.IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> items = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("59");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            Dictionary<string, string> paramNameValue = GetDocumentSeries("59");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "DSerDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflExSer");
            pMessangerDataItem.DefaultValue = getDefSeries("60");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DExtSer";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            paramNameValue = GetDocumentSeries("60");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "BFExt";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflEntSer");
            pMessangerDataItem.DefaultValue = getDefSeries("59");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DEntSer";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            paramNameValue = GetDocumentSeries("59");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "BFEnt";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("30");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_jSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            paramNameValue = GetDocumentSeries("30");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "jSerDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_DDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "DDaDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_TDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "TDaTDS";
            items.Add(pMessangerDataItem);



            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            pMessangerDataItem.DefaultValue = "Remarks";

            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_DMemo";
            pMessangerDataItem.UdoDataLength = 254;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "DMemDS";
            items.Add(pMessangerDataItem);

            PickOrderMessanger.OpenForm("11111112222", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_CreateGoodsReceiptMessageWindow"), items, form.UniqueID);
        }

        /// <summary>
        /// Builds the production goods issue inputs for type "11111111111", with series defaults
        /// that take branch into account and memo text listing the related order numbers.
        /// </summary>
        private void CreateGoodsIssueForProduction(Form form, API.Documents.PickOrder.IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> items = new List<PickOrderMessangerDataItem>();
            // Branch code 0 is passed to getDefSeries when branches are disabled or no required
            // line is filled.
            int brCode = 0;
            if (Core.DI.Tools.ItemUtils.BrancheEnabled(string.Empty))
            {
                // The branch comes from the first filled required line only; lines with other base
                // entries do not affect it.
                var porLine = porder.RequiredItems.FirstOrDefault(p => (p as API.Core.ChildBeans).IsRowFilled());
                if (porLine != null)
                {
                    brCode = API.Tools.ItemUtils.GetMorBranchCode(string.Empty, porLine.U_BaseEntry);
                }
            }
            PickOrderMessangerDataItem pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("60", brCode);
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            // The series list is not filtered by branch; only the preselected default uses brCode.
            Dictionary<string, string> paramNameValue = GetDocumentSeries("60");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "DSerDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("30", brCode);
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_jSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            paramNameValue = GetDocumentSeries("30");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "jSerDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_DDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "DDaDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_TDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "TDaTDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            // Runs one query per picked line, reading DocNum from @DORBEFEN_OMOR by the line's
            // base entry. Lines with no picked quantity are left out.
            var mors = porder.RequiredItems.Where(p => p.U_PickedQty > 0)
                .Select(p => Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", p.U_BaseEntry)).ToArray();
            StringBuilder sb = new StringBuilder();

            // Distinct keeps the first occurrence of each number. Worked example: DocNums 100, 100
            // and 105 give "100,105,", and the trailing comma is then removed.
            foreach (var item in mors.Distinct())
            {
                sb.Append($"{item},");
            }
            // With no picked lines the builder stays empty, so the memo gets an empty list.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);
            pMessangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueDocMeno", sb.ToString());
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_DMemo";
            pMessangerDataItem.UdoDataLength = 254;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "DMemDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            pMessangerDataItem.DefaultValue = "";

            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_JMemo";
            pMessangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueJM", sb.ToString());
            // The journal memo is limited to 49 characters, while the document memo allows 254.
            pMessangerDataItem.UdoDataLength = 49;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "JMemDS";
            items.Add(pMessangerDataItem);

            



            PickOrderMessanger.OpenForm("11111111111", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_ProductionIssueWindowTitle"), items, form.UniqueID);
        }

        /// <summary>
        /// Builds the inputs for the maintenance goods issue, type "11111113333". Unlike the
        /// production issue, its series defaults take no branch.
        /// </summary>
        private void CreateGoodsIssueForProductionMaintenanceOrder(Form form, API.Documents.PickOrder.IPickOrder porder)
        {
            List<PickOrderMessangerDataItem> items = new List<PickOrderMessangerDataItem>();
            PickOrderMessangerDataItem pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("60");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_DSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            Dictionary<string, string> paramNameValue = GetDocumentSeries("60");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "DSerDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            pMessangerDataItem.DefaultValue = getDefSeries("30");
            pMessangerDataItem.DisplyDescription = true;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            pMessangerDataItem.FormItemUID = "_jSeries";
            pMessangerDataItem.UdoDataLength = 10;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;
            paramNameValue = GetDocumentSeries("30");
            pMessangerDataItem.ValidValues = paramNameValue;
            pMessangerDataItem.UserDataSourceUID = "jSerDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_DDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "DDaDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            pMessangerDataItem.DefaultValue = Core.Connection.ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd");
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            pMessangerDataItem.FormItemUID = "_TDate";
            pMessangerDataItem.UdoDataLength = 0;
            pMessangerDataItem.UDOType = BoDataType.dt_DATE;
            pMessangerDataItem.UserDataSourceUID = "TDaTDS";
            items.Add(pMessangerDataItem);


            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            // Only picked lines whose base type is "999000004" count; their DocNums are read from
            // @DORBEFEN_OMTR, one query per line.
            var mors = porder.RequiredItems.Where(p => p.U_PickedQty > 0 && p.U_BaseType == "999000004")
                .Select(p => Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMTR", "DocNum", "DocEntry", p.U_BaseEntry)).ToArray();

            // Joins the distinct numbers with a comma and space. Worked example: 100, 100 and 105
            // give "100, 105"; no matching lines give an empty string.
            var listOfId = string.Join(", ", mors.Distinct());
            pMessangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueMaintenanceDocMeno", listOfId);
            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_DMemo";
            pMessangerDataItem.UdoDataLength = 254;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "DMemDS";
            items.Add(pMessangerDataItem);

            pMessangerDataItem = new PickOrderMessangerDataItem();
            pMessangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            pMessangerDataItem.DefaultValue = "";

            pMessangerDataItem.DisplyDescription = false;
            pMessangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            pMessangerDataItem.FormItemUID = "_JMemo";
            pMessangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueMaintenanceJM", listOfId);
            pMessangerDataItem.UdoDataLength = 49;
            pMessangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            pMessangerDataItem.UserDataSourceUID = "JMemDS";
            items.Add(pMessangerDataItem);

            

            PickOrderMessanger.OpenForm("11111113333", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_MaintenanceIssueWindowTitle"), items, form.UniqueID);
        }

        /// <summary>
        /// Asks the company's series service for every series of the given document type and maps
        /// each series number, as text, to its name. Dictionary.Add throws if a series number
        /// repeats.
        /// </summary>
        public Dictionary<string, string> GetDocumentSeries(string docType)
        {
            Dictionary<string, string> paramNameValue = new Dictionary<string, string>();
            var cs = Core.Connection.ConnectionHolder.Company.GetCompanyService();
            SAPbobsCOM.SeriesService ss = cs.GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
            SAPbobsCOM.DocumentTypeParams dtp = ss.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);

            dtp.Document = docType;
            var docSeries = ss.GetDocumentSeries(dtp);
            foreach (var onedocSeries in docSeries)
            {
                var serie = onedocSeries as SAPbobsCOM.Series;
                paramNameValue.Add(serie.Series.ToString(), serie.Name);
            }
            return paramNameValue;
        }

        /// <summary>
        /// Returns the default series id for the document type as text. The branch code written
        /// back through the ref argument is discarded.
        /// </summary>
        public string getDefSeries(string docType, int branch=0)
        {
            var brCode = 0;
            var defSeriesID = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(string.Empty, docType, branch, ref brCode).ToString();
            return defSeriesID;
        }

        /// <summary>
        /// Fills the form's "Sub" data table with one row per substitute, then sets up the static
        /// data selector fields and opens the selector for the calling form. The fields are
        /// assigned before OpenForm is called.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<API.Tools.SubstituteTools.Substitute> substitutes, string whsCode, string cflId, Core.UI.Events.PMenuEvent itemEvent)
        {
            DataTable dataTable = form.DataSources.DataTables.Item("Sub");
            SAPbouiCOM.DataRows datatable = dataTable.Rows;
            // The rows are cleared first, so leftovers from an earlier call do not remain.
            datatable.Clear();
            foreach (var substitution in substitutes)
            {
                datatable.Add();
                // After Add, the new row is the last one, at the zero-based index Count - 1.
                int lastRow = datatable.Count - 1;
                dataTable.SetValue("SubCode", lastRow, substitution.ItemCode);
                dataTable.SetValue("SubRevCode", lastRow, substitution.RevisionCode);
                dataTable.SetValue("Type", lastRow, substitution.Type);
                dataTable.SetValue("Ratio", lastRow, substitution.Ratio);
                dataTable.SetValue("InStock", lastRow, substitution.InStock);
                dataTable.SetValue("ReqQty", lastRow, substitution.RequiredQuantity);
            }

            DataSelectorForm.DataTable = dataTable;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            // The six captions follow the order of the data table columns filled above, and the
            // in-stock caption is formatted with the warehouse code.
            DataSelectorForm.GridCaptions =
                new[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                    Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
                };
            // The selector receives the UID and TypeEx of the form from the menu event, together
            // with the identifier passed in as cflId.
            DataSelectorForm.OpenForm(itemEvent.CurrentForm.UniqueID, itemEvent.CurrentForm.TypeEx, cflId);
        }
    }


}
