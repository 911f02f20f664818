using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using System.Linq;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    // The sibling namespace Events.Custom.PickOrderMessanger (its handler) would hide the form class of that name.
    using PickOrderMessanger = CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger.PickOrderMessanger;

    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Handles the form's menu actions before SAP Business One runs its own handling. Each
        /// block keys on a menu UID, so more than one block can run for the same event only if
        /// their UID tests overlap.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // These four UIDs are record navigation menus. The check only matters when the form is
            // in Add mode, where leaving would otherwise ask about unsaved changes.
            if (menuEvent.MenuUID.Equals("1288") || menuEvent.MenuUID.Equals("1289") || menuEvent.MenuUID.Equals("1290") ||
                menuEvent.MenuUID.Equals("1291"))
            {
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // Reads the form into a fresh pick order object so the state of the untouched
                    // header and line can be inspected without reading form items one by one.
                    IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPOR) as IPickOrder;
                    porder.LoadFromForm(menuEvent.CurrentForm);
                    // One line and a default date mean the user has not filled the header yet.
                    // DateTime.Parse of this text gives DateTime.MinValue, which is the value of
                    // an unset date.
                    if (porder.RequiredItems.Count == 1 && porder.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
                    {
                        // The line has to be made current before the U_ fields below refer to it.
                        porder.RequiredItems.SetCurrentLine(0);
                        // Only when the single line is also blank is the form switched to OK mode,
                        // so navigation proceeds without a save prompt. A line with any item,
                        // quantity or warehouse keeps Add mode and its prompt.
                        if (string.IsNullOrEmpty(porder.RequiredItems.U_ItemCode) && porder.RequiredItems.U_PlannedQty == 0 && string.IsNullOrEmpty(porder.RequiredItems.U_SrcWhsCode))
                            menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
            }
            if (menuEvent.MenuUID.Equals("1282"))
            {
                // Menu 1282 puts the form into Add mode. The series combo must be reloaded in add
                // mode so it shows only series that are open for new documents.
                ComboBox combo = (ComboBox)menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific;
                combo.ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_Add);
                if (combo.ValidValues.Count > 0)
                {
                    // If the configured default series is not in the loaded list, the first entry
                    // at index 0 is selected.
                    int index = 0;
                    int porderDefaultSeries = Helpers.PickOrderHelper.GetDefaultSeries();
                    for (int i = 0; i < combo.ValidValues.Count; i++)
                    {
                        // Series values are compared as strings because the combo stores its valid
                        // values as text.
                        if (combo.ValidValues.Item(i).Value == porderDefaultSeries.ToString())
                        {
                            index = i;
                            break;
                        }
                    }
                    combo.Select(index, BoSearchKey.psk_Index);
                }
            }
            // Menu 1281 is find mode. The combo is loaded in view mode, so existing documents in
            // any series can be searched.
            if (menuEvent.MenuUID.Equals("1281"))
            {
                ((ComboBox)menuEvent.CurrentForm.Items.Item("porSrsCbx").Specific).ValidValues.LoadSeries("DORBEFEN_PickOrder", BoSeriesMode.sf_View);
            }
            // Selector menu UIDs end in "|<row>", where the row is one-based. Example: "...|3"
            // opens the selector for line index 2.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_PickOrderSelector"))
            {
                IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPOR) as IPickOrder;
                Matrix matrix = (Matrix)menuEvent.CurrentForm.Items.Item("porRqIMtx").Specific;
                // The focus is moved off the picked quantity cell before the form is read. The
                // value being edited then gets committed into the matrix and is read by
                // LoadFromForm. On the last row focus moves up, because there is no row below. A
                // single-row matrix is left as it is.
                CellPosition c = matrix.GetCellFocus();
                if (c != null)
                    if (matrix.RowCount != c.rowIndex)
                    {
                        if (matrix.Columns.Item(c.ColumnIndex).UniqueID.Equals("rqIPiQCol"))
                        {
                            matrix.SetCellFocus(c.rowIndex + 1, c.ColumnIndex);
                        }
                    }
                    else
                    {
                        if ((c.rowIndex > 1) && (matrix.Columns.Item(c.ColumnIndex).UniqueID.Equals("rqIPiQCol")))
                        {
                            matrix.SetCellFocus(c.rowIndex - 1, c.ColumnIndex);
                        }
                    }
                porder.LoadFromForm(menuEvent.CurrentForm,true);
                // LastIndexOf is used so that only the text after the final separator is parsed as
                // the row. A UID with no separator or a non-numeric tail does nothing.
                int index = menuEvent.MenuUID.LastIndexOf('|');
                if (index != -1)
                {
                    var spilitted = menuEvent.MenuUID.Substring(index + 1);
                    int row = -1;
                    if (int.TryParse(spilitted, out row))
                    {
                        PickOrderHelper.ShowSelector(menuEvent.CurrentForm, porder, row - 1);
                    }
                }
            }   

            // Offers substitutes for the selected required item line. The finally block always
            // stops the default handling and releases the form COM object, even on the early
            // returns.
            if (menuEvent.MenuUID.StartsWith("PickedItemsAddSubstituteID"))
            {
                Form parentForm = menuEvent.CurrentForm;
            
                // GetNextSelectedRow returns a one-based row, hence the "- 1" when setting the
                // current line below.
                int rowIndex = ((Matrix)menuEvent.CurrentForm.Items.Item("porRqIMtx").Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                try
                {
                    IPickOrder porder = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPOR);
                    porder.LoadFromForm(parentForm);
                    porder.RequiredItems.SetCurrentLine(rowIndex - 1);
                
                    // A line that has already had quantity issued cannot be swapped for a
                    // substitute.
                    if (porder.RequiredItems.U_IssuedQty > 0)
                        return;
                
                    // The original component is looked up on the production order line this pick
                    // line came from. An empty item code means no matching line was found.
                    Substitute originalItem = GetOriginalItemData(porder.RequiredItems.U_BaseEntry, porder.RequiredItems.U_BaseLineNo);
                    if (string.IsNullOrEmpty(originalItem.ItemCode))
                        return;
                
                    (string ItemCode, string RevisionCode) BaseDocumentData = ("", "");

                    BaseDocumentData = GetBaseDocumentData(porder.RequiredItems.U_BaseEntry);
                    if (string.IsNullOrEmpty(BaseDocumentData.ItemCode))
                        return;
                
                    // When no substitutes are found, the selector is not opened at all. When there
                    // are some, the original item is added last so the user can also go back to
                    // it.
                    List<Substitute> substitutes = GetSubstituteData(originalItem, BaseDocumentData, porder.RequiredItems.U_BaseEntry,porder.RequiredItems.U_BaseLineNo);
                    if (substitutes.Count == 0)
                        return;
                
                    substitutes.Add(originalItem);
                    // "NewSubstLine" is passed as the selector id, and the selector hands the
                    // chosen row back under that id.
                    OpenDataSelectorForm(parentForm, substitutes, originalItem.WarehouseCode, "NewSubstLine", menuEvent);
                }
                finally
                {
                    SetBubbleEvent(false);
                    Memory.ReleaseComObject(parentForm);
                }
            }
        }

        internal partial class Substitute
        {
            /// <summary>
            /// Holds one row of the substitute selector. The warehouse and base quantity start
            /// empty and zero. Only the original item gets a warehouse, set in GetOriginalItemData.
            /// </summary>
            public Substitute(string itemCode, string revCode, string type, double ratio, double inStock, double reqQty)
            {
                ItemCode = itemCode;
                RevisionCode = revCode;
                Type = type;
                Ratio = ratio;
                InStock = inStock;
                RequiredQuantity = reqQty;
                WarehouseCode = "";
                BaseDocumentQuantity = 0;
            }
        }


        /// <summary>
        /// Handles menu actions after SAP Business One has processed them. Matrix add and delete
        /// run against a fresh pick order object, and the context menu is then disposed.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPOR) as IPickOrder);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPOR) as IPickOrder);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            if (menuEvent.MenuUID.Equals("PickOrderShowPickedItemsMenu"))
            {
                FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();
                var parentMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                // These picked-items entries are added to context menu 1280 on demand. They are
                // removed after use so they do not pile up or show up on the next right-click.
                if (parentMenuItem.SubMenus.Exists("PickOrderShowPickedItemsMenu"))
                    parentMenuItem.SubMenus.RemoveEx("PickOrderShowPickedItemsMenu");
            }
            else if (menuEvent.MenuUID.Equals("PickOrderShowPickedItemsAllMenu"))
            {
                // ShowAll is set before the form is dispatched, so the form reads it when it
                // loads.
                Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm.ShowAll = true;
                FormDispatcher.Dispatch("PickOrderPickedItemsForm").LoadForm();
                var parentMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                if (parentMenuItem.SubMenus.Exists("PickOrderShowPickedItemsAllMenu"))
                    parentMenuItem.SubMenus.RemoveEx("PickOrderShowPickedItemsAllMenu");
            }

            // Output documents are only offered for a saved, unchanged pick order, which is when
            // the form is in OK mode.
            if (ConnectionHolder.Application.Forms.ActiveForm.Mode == BoFormMode.fm_OK_MODE)
            {
                if (menuEvent.MenuUID == "DORBEFEN_PickListAddGIssueDocumentMOR")
                {
                    IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.DORBEFEN_OPOR);

                    porder.LoadFromForm(menuEvent.CurrentForm);

                    foreach (var rawType in ((IUIPickOrder)porder).GetOutputDocumentTypes())
                    {
                        // The goods issue dialog only opens if the pick order lists this output
                        // document type. Type "15" below plays the same role for the delivery
                        // note.
                        if (rawType == "11111111111")
                        {
                            CreateGoodsIssueForProduction(menuEvent.CurrentForm, porder);
                        }
                    }
                }
                if (menuEvent.MenuUID == "DORBEFEN_PickListAddDeliveryDocument")
                {
              
                    IPickOrder porder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OPOR) as IPickOrder;
                    if (porder != null)
                    {
                        porder.LoadFromForm(menuEvent.CurrentForm);

                        foreach (var rawType in ((IUIPickOrder)porder).GetOutputDocumentTypes())
                        {
                            if (rawType == "15")
                            {
                                CreateDeliveryNote(menuEvent.CurrentForm, porder);
                            }
                        }
                    }
                }
            }
        }

        private void RemoveContextMenuItem(string contextMenuID,string contextMenuItemID)
        {
            var parentMenuItem = ConnectionHolder.Application.Menus.Item(contextMenuID);
            if (parentMenuItem.SubMenus.Exists(contextMenuItemID))
                parentMenuItem.SubMenus.RemoveEx(contextMenuItemID);
     
        }

        /// <summary>
        /// Builds the delivery note dialog with these fields: series, document date, tax date and
        /// remarks. Each data source UID has to be unique within the dialog. Both dates default to
        /// the company date in the yyyyMMdd format used for date data sources.
        /// </summary>
        private void CreateDeliveryNote(Form form, IPickOrder porder)
        {
          
            var toSend = new List<PickOrderMessangerDataItem>();

            PickOrderMessangerDataItem item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            item.DefaultValue = getDefSeries("15");
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_DSeries";
            // 10 is the field length used for the series number combos.
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            var validValues = GetDocumentSeries("15");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "DNDSerDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_DDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "DNDDaDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_TDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "DNTDaTDS";
            toSend.Add(item);

            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            item.DefaultValue = "Remarks";
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EXTEDIT;
            item.FormItemUID = "_DMemo";
            item.UdoDataLength = 254;
            item.UDOType = BoDataType.dt_LONG_TEXT;
            item.UserDataSourceUID = "DNDMemDS";
            toSend.Add(item);
            // The pick order DocEntry and the calling form UID let the dialog work out which
            // document to build from and which form to return to.
            PickOrderMessanger.OpenForm("15", porder.DocEntry .ToString(), "Delivery Note Data", toSend, form.UniqueID);
        }

        /// <summary>
        /// Builds the production receipt dialog. It asks for the receipt series, the backflush
        /// issue and receipt series, the journal series, both dates and remarks. The backflush exit
        /// series uses type 60 and the entry series uses type 59.
        /// </summary>
        private void CreateGoodsReceiptForProduction(Form form, IPickOrder porder)
        {
           

            var toSend = new List<PickOrderMessangerDataItem>();

            PickOrderMessangerDataItem item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            item.DefaultValue = getDefSeries("59");
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_DSeries";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            var validValues = GetDocumentSeries("59");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "DSerDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflExSer");
            item.DefaultValue = getDefSeries("60");
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_DExtSer";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            validValues = GetDocumentSeries("60");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "BFExt";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflEntSer");
            item.DefaultValue = getDefSeries("59");
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_DEntSer";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            validValues = GetDocumentSeries("59");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "BFEnt";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            item.DefaultValue = getDefSeries("30");
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_jSeries";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            validValues = GetDocumentSeries("30");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "jSerDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_DDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "DDaDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_TDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "TDaTDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");
            item.DefaultValue = "Remarks";
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EXTEDIT;
            item.FormItemUID = "_DMemo";
            item.UdoDataLength = 254;
            item.UDOType = BoDataType.dt_LONG_TEXT;
            item.UserDataSourceUID = "DMemDS";
            toSend.Add(item);
            PickOrderMessanger.OpenForm("11111112222", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_CreateGoodsReceiptMessageWindow"), toSend, form.UniqueID);
        }

        /// <summary>
        /// Builds the production issue dialog. The series defaults are requested for the branch of
        /// the first filled line's production order when branches are enabled. Otherwise the branch
        /// stays 0.
        /// </summary>
        private void CreateGoodsIssueForProduction(Form form, IPickOrder porder)
        {


            List<PickOrderMessangerDataItem> toSend = new List<PickOrderMessangerDataItem>();

            int defaultBranch = 0;
            if(CylaLia.Core.DI.Tools.ItemUtils.BrancheEnabled(string.Empty))
            {
                var firstRow = porder.RequiredItems.FirstOrDefault(p => ((ChildBeans)p).IsRowFilled());
                if(firstRow != null)
                {
                    defaultBranch = CylaLia.ProcessForce.API.Tools.ItemUtils.GetMorBranchCode(string.Empty, firstRow.U_BaseEntry);
                }
            }
         
            PickOrderMessangerDataItem item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            item.DefaultValue = getDefSeries("60",defaultBranch);
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_DSeries";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            var validValues = GetDocumentSeries("60");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "DSerDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            item.DefaultValue = getDefSeries("30",defaultBranch);
            item.DisplyDescription = true;
            item.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            item.FormItemUID = "_jSeries";
            item.UdoDataLength = 10;
            item.UDOType = BoDataType.dt_LONG_NUMBER;
            validValues = GetDocumentSeries("30");
            item.ValidValues = validValues;
            item.UserDataSourceUID = "jSerDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_DDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "DDaDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            item.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EDIT;
            item.FormItemUID = "_TDate";
            item.UdoDataLength = 0;
            item.UDOType = BoDataType.dt_DATE;
            item.UserDataSourceUID = "TDaTDS";
            toSend.Add(item);
            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");

            // Collects the DocNum of the production order behind every line that has a picked
            // quantity greater than zero. Duplicates are dropped below.
            int[] productionOrdersEntries = porder.RequiredItems.Where(p => p.U_PickedQty > 0).Select(p => QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", p.U_BaseEntry)).ToArray();

            string productionOrdersPrefix = string.Empty;
            // Joins the distinct numbers with commas and trims the trailing comma. Example: 12,
            // 12, 15 gives "12,15". If no line is picked, the text stays empty.
            foreach (int docNum in productionOrdersEntries.Distinct())
                productionOrdersPrefix += docNum + ",";

            if (productionOrdersPrefix.Length > 0)
                productionOrdersPrefix = productionOrdersPrefix.Substring(0, productionOrdersPrefix.Length - 1);
            item.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueDocMeno", productionOrdersPrefix);
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EXTEDIT;
            item.FormItemUID = "_DMemo";
            item.UdoDataLength = 254;
            item.UDOType = BoDataType.dt_LONG_TEXT;
            item.UserDataSourceUID = "DMemDS";
            toSend.Add(item);

            item = new PickOrderMessangerDataItem();
            item.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            item.DefaultValue = "";
            item.DisplyDescription = false;
            item.FormItemType = BoFormItemTypes.it_EXTEDIT;
            item.FormItemUID = "_JMemo";
            item.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsIssueJM", productionOrdersPrefix);
            // The journal memo is limited to 49 characters, while the document remarks allow 254.
            item.UdoDataLength = 49;
            item.UDOType = BoDataType.dt_LONG_TEXT;
            item.UserDataSourceUID = "JMemDS";
            toSend.Add(item);
            PickOrderMessanger.OpenForm("11111111111", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_ProductionIssueWindowTitle"), toSend, form.UniqueID);
        }

        /// <summary>
        /// Maps the series number, as text, to the series name for the given object type, for use
        /// as combo valid values. A duplicate series number would throw on Add.
        /// </summary>
        public Dictionary<string, string> GetDocumentSeries(string docType)
        {
            var returnValue = new Dictionary<string, string>();
            var company = ConnectionHolder.Company;

            var sService = company.GetCompanyService();

            SAPbobsCOM.SeriesService service = sService.GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);

            SAPbobsCOM.DocumentTypeParams typeParam = service.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
            typeParam.Document = docType;

            foreach (var raw in service.GetDocumentSeries(typeParam))
            {
                var ser = raw as SAPbobsCOM.Series;
                returnValue.Add(ser.Series.ToString(), ser.Name);
            }
            return returnValue;
        }

        /// <summary>
        /// The default series of the document type for the branch; a branch of 0 takes the default
        /// series of any branch.
        /// </summary>
        public string getDefSeries(string docType, int branch = 0)
        {
            int pom = 0;
            var def = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(string.Empty, docType, branch, ref pom);
            return def.ToString();
        }

        /// <summary>
        /// Reads item, revision, required quantity and warehouse from the production order line.
        /// Stock is then read from OITW for that item and warehouse. If the line is not found
        /// exactly once, the code stays empty and the caller stops.
        /// </summary>
        private Substitute GetOriginalItemData(int baseDocId, int baseDocLineNo)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_MOR3";
            qm.SetSimpleWhereFields("DocEntry", "U_LineNum");
            qm.SetSimpleResultFields("U_ItemCode", "U_Revision", "U_Result", "U_WhsCode");
            // The type label marks this row as the original in the selector. A ratio of 1 means
            // the original replaces itself one for one.
            Substitute originalItem = new Substitute("", "", Translation.GetTranslatedMessage("DORBEFEN_DataSelector_Substitute_OriginalType"), 1, 0, 0);
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, baseDocId, baseDocLineNo))
            {
                if (rs.RecordCount == 1)
                {
                    originalItem.ItemCode = rs.Fields.Item("U_ItemCode").Value;
                    originalItem.RevisionCode = rs.Fields.Item("U_Revision").Value;
                    originalItem.RequiredQuantity = rs.Fields.Item("U_Result").Value;
                    originalItem.WarehouseCode = rs.Fields.Item("U_WhsCode").Value;
                }
            }
            qm = new QueryManager();
            qm.SimpleTableName = "OITW";
            qm.SetSimpleResultFields("OnHand");
            qm.SetSimpleWhereFields("ItemCode", "WhsCode");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, originalItem.ItemCode, originalItem.WarehouseCode))
            {
                originalItem.InStock = rs.Fields.Item("OnHand").Value;
            }
            return originalItem;
        }

        /// <summary>
        /// Returns the production order's header item and revision. Both are empty unless exactly
        /// one order matches, which the caller treats as "nothing to substitute".
        /// </summary>
        private (string ItemCode, string RevisionCode) GetBaseDocumentData(int baseDocId)
        {
       
            (string ItemCode, string RevisionCode) BaseDocumentData = ("", "");

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OMOR";
            qm.SetSimpleWhereFields("DocEntry");
            qm.SetSimpleResultFields("U_ItemCode", "U_Revision");
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, baseDocId))
            {
                if (rs.RecordCount == 1)
                {
                    BaseDocumentData.ItemCode = rs.Fields.Item("U_ItemCode").Value;
                    BaseDocumentData.RevisionCode = rs.Fields.Item("U_Revision").Value;
                }
            }
            return BaseDocumentData;
        }

        private List<Substitute> GetSubstituteData(Substitute originalItem, (string ItemCode, string RevisionCode) manOrder, int baseDocId, int baseDocLineNo)
        {
            List<Substitute> substitutes = new List<Substitute>(1);

            string substituteType = Translation.GetTranslatedMessage("DORBEFEN_DataSelector_Substitute_SubstituteType");

            // The query is given today's date, the production order item and the line's warehouse,
            // so the substitutes found depend on all of these.
            var rs = Query.SystemQueries.GetSubstituteItems(string.Empty, originalItem.ItemCode, originalItem.RevisionCode, manOrder.ItemCode, manOrder.RevisionCode, DateTime.Today, baseDocId, baseDocLineNo, originalItem.WarehouseCode);

            using (var recordSet = rs)
            {
                var numberOfRecords = recordSet.RecordCount;
                if (numberOfRecords == 0)
                {
                    return substitutes;
                }

                // The record set is walked by count with MoveNext, one Substitute per row, in the
                // order the query returns them.
                for (int i = 0; i < numberOfRecords; i++)
                {
                    Substitute substitute = new Substitute(recordSet.Fields.Item("SubstituteCode").Value, recordSet.Fields.Item("SubstituteRevCode").Value, substituteType, recordSet.Fields.Item("Ratio").Value, recordSet.Fields.Item("InStock").Value, recordSet.Fields.Item("RequiredQuantity").Value);
                    substitutes.Add(substitute);
                    recordSet.MoveNext();
                }
                return substitutes;
            }
        }

        /// <summary>
        /// Fills the form's "Sub" data table, first clearing any rows left from a previous call.
        /// The grid columns are matched to the captions below by position, and only a single row
        /// can be selected.
        /// </summary>
        private void OpenDataSelectorForm(Form form, List<Substitute> substitutes, string whsCode, string cflId, PMenuEvent itemEvent)
        {
            DataTable ds = form.DataSources.DataTables.Item("Sub");

            var dRows = ds.Rows;
            dRows.Clear();   
            foreach (Substitute substitute in substitutes)
            {
                dRows.Add();
                int rowIndex = dRows.Count - 1;
                ds.SetValue("SubCode", rowIndex, substitute.ItemCode);
                ds.SetValue("SubRevCode", rowIndex, substitute.RevisionCode);
                ds.SetValue("Type", rowIndex, substitute.Type);
                ds.SetValue("Ratio", rowIndex, substitute.Ratio);
                ds.SetValue("InStock", rowIndex, substitute.InStock);
                ds.SetValue("ReqQty", rowIndex, substitute.RequiredQuantity);
            }

            DataSelectorForm.DataTable = ds;
            DataSelectorForm.MultipleSelection = false;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                                                           Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                                                           Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty") };

            DataSelectorForm.OpenForm(itemEvent.CurrentForm.UniqueID, itemEvent.CurrentForm.TypeEx, cflId, true, "",0);
        }
    }
}
