/*
 * Handles menu and context-menu clicks on the pick receipt form. Before a click runs, it adds or
 * deletes matrix rows, resets a blank add-mode form to OK mode, fills the series combo, opens a
 * row selector, offers substitutes for a required item, and opens quality-control test lists.
 * After a click runs, it writes the default series and number, opens the shortage form, or
 * prepares a goods-receipt prompt. Most branches create an empty pick receipt from the factory and
 * load it from the current form, so they act on what the screen holds rather than on saved data.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QualityControlUI = CylaLia.ProcessForce.UI.Events.Custom.QualityControl;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal class PickReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the application handles the menu. Each check below is a separate if, and
        /// every branch is chosen by comparing or prefix-matching the menu UID.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The matrix manager does the row create and delete work, given an empty pick receipt
            // as the document type. The context menu is disposed right after, in both cases.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Create)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick) as IPickReceipt);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick) as IPickReceipt);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // For these menu IDs, an add-mode form that still holds only its untouched default
            // line is put into OK mode before the menu acts, so it is treated as having no entered
            // data.
            if (menuEvent.MenuUID == "1288"
                || menuEvent.MenuUID == "1289"
                || menuEvent.MenuUID == "1290"
                || menuEvent.MenuUID == "1291")
            {
                if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    IPickReceipt receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick) as IPickReceipt;
                    ((UIUDOBean)receipt).LoadFromForm(menuEvent.CurrentForm);

                    // The date equals DateTime.MinValue only when it was never filled. Together
                    // with a single line, this marks a receipt that has not been edited yet.
                    if (receipt.RequiredItems.Count == 1 && receipt.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
                    {
                        receipt.RequiredItems.SetCurrentLine(0);

                        // The line counts as blank only when item code, planned quantity and
                        // source warehouse are all empty or zero. Any one of them filled keeps the
                        // form in add mode.
                        if (string.IsNullOrEmpty(receipt.RequiredItems.U_ItemCode) && receipt.RequiredItems.U_PlannedQty == 0 && string.IsNullOrEmpty(receipt.RequiredItems.U_SrcWhsCode))
                        {
                            menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }
                    }
                }
            }

            // Loads the series valid for adding, then selects the default series. If no value
            // matches the default, index stays 0 and the first series is selected. Example: values
            // "12" and "15" with default 15 select index 1.
            if (menuEvent.MenuUID == "1282")
            {
                SAPbouiCOM.ComboBox preSrsCbx = (SAPbouiCOM.ComboBox)menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific;
                preSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_Add);

                if (preSrsCbx.ValidValues.Count > 0)
                {
                    int index = 0;
                    var selectedSeries = Helpers.PickOrderHelper.GetDefaultSeries();

                    for (int i = 0; i < preSrsCbx.ValidValues.Count; i++)
                    {
                        if (preSrsCbx.ValidValues.Item(i).Value == selectedSeries.ToString())
                        {
                            index = i;
                            break;
                        }
                    }
                    preSrsCbx.Select(index, SAPbouiCOM.BoSearchKey.psk_Index);
                }
            }

            // Only reloads the series list in view mode; it does not change the selection.
            if (menuEvent.MenuUID == "1281")
            {
                SAPbouiCOM.ComboBox preSrsCbx = (SAPbouiCOM.ComboBox)menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific;
                preSrsCbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_View);
            }

            // The menu UID carries a 1-based row number after its last '|'.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_PickReceiptSelector"))
            {
                IPickReceipt pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick);
                ((UIUDOBean)pickReceipt).LoadFromForm(menuEvent.CurrentForm, true);

                // Example: a UID ending in "|3" parses to 3, and the selector gets row index 2.
                // With no '|' or a non-numeric tail, nothing is opened.
                int docEntryIndex = menuEvent.MenuUID.LastIndexOf('|');
                if (docEntryIndex != -1)
                {
                    string entryString = menuEvent.MenuUID.Substring(docEntryIndex + 1);
                    int parsed = -1;
                    if (int.TryParse(entryString, out parsed))
                    {
                        Helpers.PickReceiptHelper.ShowSelector(menuEvent.CurrentForm, (IPickReceipt)pickReceipt, parsed - 1);
                    }
                }
            }
            // Offers substitute items for the selected required-items row, listed in a data
            // selector.
            if (menuEvent.MenuUID.StartsWith("PickedItemsAddSubstituteID"))
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                int index = ((SAPbouiCOM.Matrix)form.Items.Item("preRqIMtx").Specific).GetNextSelectedRow();
                // A value of zero or below is treated as no selection. This return comes before
                // the try block, so the bubble event is not cancelled and the default menu
                // handling still runs.
                if (index <= 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PickOrderSelectRow"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    return;
                }
                try
                {
                    IPickReceipt pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick);
                    ((UIUDOBean)pickReceipt).LoadFromForm(form);
                    // Matrix rows are 1-based and document lines are 0-based, hence index - 1.
                    pickReceipt.RequiredItems.SetCurrentLine(index - 1);

                    // Lines that already have a picked quantity are not offered substitutes.
                    if (pickReceipt.RequiredItems.U_PickedQty > 0)
                    {
                        return;
                    }

                    // Each lookup below ends the handler silently when it yields nothing: no
                    // original item, no base item code, or no substitutes. The finally block still
                    // runs in those cases.
                    SubstituteTools.Substitute originalItemData = SubstituteTools.GetOriginalItemData(string.Empty, pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                    if (string.IsNullOrEmpty(originalItemData.ItemCode))
                    {
                        return;
                    }
                    var baseDocumentItemData = SubstituteTools.GetBaseDocumentData(string.Empty, pickReceipt.RequiredItems.U_BaseEntry);
                    var baseItemData = new { ItemCode = baseDocumentItemData.Item1, RevisionCode = baseDocumentItemData.Item2 };
                    if (string.IsNullOrEmpty(baseItemData.ItemCode))
                    {
                        return;
                    }
                    List<SubstituteTools.Substitute> list = SubstituteTools.GetSubstituteData(string.Empty, originalItemData, baseItemData.ItemCode, baseItemData.RevisionCode, pickReceipt.RequiredItems.U_BaseEntry, pickReceipt.RequiredItems.U_BaseLineNo, pickReceipt.RequiredItems.U_BaseRef);
                    if ((list.Count == 0))
                    {
                        return;
                    }
                    // The original item is appended after the substitutes, so the selector lists
                    // it as the last choice.
                    list.Add(originalItemData);

                    OpenDataSelectorForm(form, list, originalItemData.WarehouseCode, "NewSubstLine", menuEvent);
                }
                finally
                {
                    // Runs on every exit from the try, including the early returns. It cancels the
                    // application's own handling of the menu and releases the COM reference to the
                    // form.
                    base.SetBubbleEvent(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
             }
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
             {
                // "PR" is passed as the source code to the shared quality-control tools.
                QualityControlUI.QualityControlTest.QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "PR");

            }
          if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
            {
                // PickReceiptForm.QualityControlData is a static field passed by ref, so the
                // called method can replace it for the form.
                QualityControlUI.QualityControlTest.QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref PickReceiptForm.QualityControlData, "PR");
            }
            
        }

        /// <summary>
        /// Runs after the application has handled the menu, so values written here are not
        /// overwritten by the default handling.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)

        {
            // After the menu has run, reloads the add-mode series and writes the default series
            // and its next number into row 0 of the header data source. docNum is filled through
            // the ref argument.
            if (menuEvent.MenuUID == "1282")
            {
                ((SAPbouiCOM.ComboBox)menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific).ValidValues.LoadSeries("DORBEFEN_PickReceipt", SAPbouiCOM.BoSeriesMode.sf_Add);
                var docNum = 0;
                var defSeries = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_PickReceipt", ref docNum);

                var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPRE");
                dataSource.SetValue("Series", 0, defSeries.ToString());
                dataSource.SetValue("DocNum", 0, docNum.ToString());
            }
            // The loaded receipt is stored as a resource under the form type and the key
            // "pickReceipt" before the shortage form loads, so that form can read it when it
            // opens.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_ReceiptShortage"))
            {
                var pickReceipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick) as IPickReceipt;
                ((UIUDOBean)pickReceipt).LoadFromForm(menuEvent.CurrentForm);
                Core.UI.Tools.FormDataHolder.SetResource("DORBEFEN_PickReceipt", "pickReceipt", pickReceipt);
                Core.UI.Forms.FormDispatcher.Dispatch("ReceiptShortage").LoadForm();
            }


            // The form is frozen while the receipt is loaded from it. The finally block unfreezes
            // it even if loading or document creation throws.
            if (menuEvent.MenuUID == "DORBEFEN_PickListAddGReceiptDocumentMOR")
            {
                try
                {
                    menuEvent.CurrentForm.Freeze(true);

                    IPickReceipt pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick);
                    ((UIUDOBean)pickReceipt).LoadFromForm(menuEvent.CurrentForm);

                    string[] tmp = ((IUIPickReceipt)pickReceipt).GetOutputDocumentTypes();
                    foreach (string type in tmp)
                    {
                        // Only this output type code starts the goods-receipt prompt. If the code
                        // appeared twice in the list, the prompt would be prepared twice.
                        if (type == "11111112222")
                        {
                            CreateGoodsReceiptForProduction(menuEvent.CurrentForm, pickReceipt);
                        }
                    }
                }
                finally
                {
                    menuEvent.CurrentForm.Freeze(false);
                }
            }
        }
/// <summary>
/// Picks the batch query for manage type "B" and the serial query for "S". Any other type, or an
/// empty result, returns null. Otherwise it returns a List&lt;string&gt; as object, holding the
/// first column of each record in order.
/// </summary>
private object GetBatchSerialData(string itemCode, string mngType, int docEntry)
{
    try
    {
        Core.DI.Database.CTRecordset rSet = null;

        if (mngType == "B")
        {
            rSet = new ItemDetailsBaseQuerties().GetBatchDataPickReceipt(string.Empty, itemCode, docEntry);
        }
        else if (mngType == "S")
        {
            rSet = new ItemDetailsBaseQuerties().GetSerialDataPickReceipt(string.Empty, itemCode, docEntry);
        }

        if (rSet is null)
        {
            return null;
        }
        int count = rSet.RecordCount;
        if (count == 0)
        {
            return null;
        }
        List<string> data;
        if (mngType == "S")
        {
            data = new List<string>();
        }
        else
        {
            data = new List<string>();
        }

        for (int i = 0; i < count; i++)
        {
            if (mngType == "S")
                data.Add(rSet.Fields.Item(0).Value);
            else
                data.Add(rSet.Fields.Item(0).Value);

            // Advancing after each read keeps the loop aligned with RecordCount; without it the
            // same first record would be added count times.
            rSet.MoveNext();
        }
        return data;
    }
    catch (Exception ex)
    {
        // Rethrows with the same message and keeps the original exception as the inner exception.
        throw new Exception(ex.Message, ex);
    }

}
       /// <summary>
       /// Returns true at the first line whose item code is batch- or serial-managed; lines without
       /// an item code are skipped. Returns false when no line qualifies. The form stays frozen for
       /// the whole scan and is unfrozen in finally.
       /// </summary>
       private bool HasItemsManagedByBatchOrSerials(SAPbouiCOM.Form form)
        {
            bool retVal = false;
            try
            {
                IPickReceipt pickReceipt = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_Pick);
                form.Freeze(true);
                ((UIUDOBean)(pickReceipt as IUIPickReceipt)).LoadFromForm(form);
                foreach (IPickReceiptRequiredItems line in pickReceipt.RequiredItems)
                {
                    if (!string.IsNullOrEmpty(line.U_ItemCode))
                    {
                        string itemManageType = Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, line.U_ItemCode);
                        if (itemManageType == "B" || itemManageType == "S")
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
                return retVal;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Asks the company's SeriesService for the default series of the given document type and
        /// returns its number as a string. The prompt uses it as a combo default.
        /// </summary>
        public string getDefSeries(string docType)
        {
            SAPbobsCOM.CompanyService cs = ConnectionHolder.Company.GetCompanyService();
            SAPbobsCOM.SeriesService seriesService = cs.GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
            SAPbobsCOM.DocumentTypeParams parameters = seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);

            parameters.Document = docType; //prepare the parameters of the document type using the type of the document

            return seriesService.GetDefaultSeries(parameters).Series.ToString();
        }
        /// <summary>
        /// Maps each series number, as a string, to its name for the given document type.
        /// Dictionary.Add throws if two series share a number.
        /// </summary>
        public Dictionary<string, string> GetDocumentSeries(string docType)
        {
            Dictionary<string, string> retVal = new Dictionary<string, string>();

            SAPbobsCOM.CompanyService cs = ConnectionHolder.Company.GetCompanyService();
            SAPbobsCOM.SeriesService seriesService = cs.GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
            SAPbobsCOM.DocumentTypeParams parameters = seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
            parameters.Document = docType; //prepare the parameters of the document type using the type of the document
            foreach (var item in seriesService.GetDocumentSeries(parameters))
            {
                SAPbobsCOM.Series series = item as SAPbobsCOM.Series;
                retVal.Add(series.Series.ToString(), series.Name);
            }

            return retVal;
        }
        /// <summary>
        /// Returns true when the query finds at least one test protocol for the item and business
        /// partner. The recordset is disposed by the using block on either return.
        /// </summary>
        private bool TestProtocolExistsPickReceipt(string itemCode, string bpCode)
        {
            using (var result = new QualityControlBaseQueries().TestProtocolExistsPickReceipt(string.Empty, itemCode, bpCode))
            {
                if (result.RecordCount > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Builds the fields of a prompt form for creating the goods receipt and opens it for this
        /// receipt, passing the calling form's UID.
        /// </summary>
        private void CreateGoodsReceiptForProduction(SAPbouiCOM.Form form, IPickReceipt porder)
        {
            // For each line with a picked quantity, looks up the DocNum in @DORBEFEN_OMOR whose
            // DocEntry is the line's base entry, then drops repeats and joins them with commas.
            // Example: lines based on entries 7, 7 and 9 give two numbers. The result fills the
            // memo defaults below.
            string orderNumbers = string.Join(",", porder.RequiredItems.Where(p => p.U_PickedQty > 0).Select(p => Core.DI.Database.QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMOR", "DocNum", "DocEntry", p.U_BaseEntry)).Distinct().ToArray());
            List<PickOrderMessangerDataItem> items = new List<PickOrderMessangerDataItem>()
            {
                new PickOrderMessangerDataItem
                {
                    // Each combo field gets its default series from getDefSeries and its choices
                    // from GetDocumentSeries for the same document type. The date fields default
                    // to the company date in yyyyMMdd form.
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries"),
                    DefaultValue = getDefSeries("59"),
                    DisplyDescription = true,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX,
                    FormItemUID = "_DSeries",
                    UdoDataLength = 10,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_NUMBER,
                    ValidValues = GetDocumentSeries("59"),
                    UserDataSourceUID = "DSerDS"
                }
                ,
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflExSer"),
                    DefaultValue = getDefSeries("60"),
                    DisplyDescription = true,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX,
                    FormItemUID = "_DExtSer",
                    UdoDataLength = 10,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_NUMBER,
                    ValidValues = GetDocumentSeries("60"),
                    UserDataSourceUID = "BFExt"
                },
                 new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflEntSer"),
                    DefaultValue = getDefSeries("59"),
                    DisplyDescription = true,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX,
                    FormItemUID = "_DEntSer",
                    UdoDataLength = 10,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_NUMBER,
                    ValidValues = GetDocumentSeries("59"),
                    UserDataSourceUID = "BFEnt"
                },
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries"),
                    DefaultValue = getDefSeries("30"),
                    DisplyDescription = true,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX,
                    FormItemUID = "_jSeries",
                    UdoDataLength = 10,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_NUMBER,
                    ValidValues = GetDocumentSeries("30"),
                    UserDataSourceUID = "jSerDS"
                },
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate"),
                    DefaultValue = ConnectionHolder.GetCompanyDate(string.Empty).ToString("yyyyMMdd"),
                    DisplyDescription = false,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_EDIT,
                    FormItemUID = "_DDate",
                    UdoDataLength = 0,
                    UDOType = SAPbouiCOM.BoDataType.dt_DATE,
                    UserDataSourceUID = "DDaDS"
                },
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate"),
                    DefaultValue = ConnectionHolder.GetCompanyDate(string.Empty).ToString("yyyyMMdd"),
                    DisplyDescription = false,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_EDIT,
                    FormItemUID = "_TDate",
                    UdoDataLength = 0,
                    UDOType = SAPbouiCOM.BoDataType.dt_DATE,
                    UserDataSourceUID = "TDaTDS"
                },
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo"),
                    DefaultValue = Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptDocMeno", orderNumbers),
                    DisplyDescription = false,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_EXTEDIT,
                    FormItemUID = "_DMemo",
                    UdoDataLength = 254,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_TEXT,
                    UserDataSourceUID = "DMemDS"
                },
                new PickOrderMessangerDataItem
                {
                    Caption = Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo"),
                    DefaultValue =Translations.Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptJrnlMeno", orderNumbers),
                    DisplyDescription = false,
                    FormItemType = SAPbouiCOM.BoFormItemTypes.it_EXTEDIT,
                    FormItemUID = "_JMemo",
                    UdoDataLength = 254,
                    UDOType = SAPbouiCOM.BoDataType.dt_LONG_TEXT,
                    UserDataSourceUID = "JMemDS"
                }
            };
            // The output type code, the receipt's DocEntry and a translated title are passed along
            // with the field list.
            PickOrderMessanger.OpenForm("11111112222", porder.DocEntry.ToString(), Translations.Translation.GetTranslatedMessage("DORBEFEN_CreateGoodsReceiptMessageWindow"), items, form.UniqueID);
        }
        /// <summary>
        /// Fills the form's "Sub" data table with one row per substitute, then configures and opens
        /// the shared data selector with multiple selection.
        /// </summary>
        private void OpenDataSelectorForm(SAPbouiCOM.Form form, List<SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PMenuEvent itemEvent)
        {
            SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("Sub");
            SAPbouiCOM.DataRows rows = dataTable.Rows;
            // Clearing first drops rows from any earlier selection, so only the current list is
            // shown.
            rows.Clear();
            foreach (SubstituteTools.Substitute item in substitutes)
            {
                rows.Add();
                // Count - 1 is the index of the row just added, so each item writes to its own new
                // row.
                int currentRow = rows.Count - 1;

                dataTable.SetValue("SubCode", currentRow, item.ItemCode);
                dataTable.SetValue("SubRevCode", currentRow, item.RevisionCode);
                dataTable.SetValue("Type", currentRow, item.Type);
                dataTable.SetValue("Ratio", currentRow, item.Ratio);
                dataTable.SetValue("InStock", currentRow, item.InStock);
                dataTable.SetValue("ReqQty", currentRow, item.RequiredQuantity);
            }
            // DataSelectorForm is configured through static properties, so all of them must be set
            // before OpenForm is called.
            DataSelectorForm.DataTable = dataTable;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = string.Empty;
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title = Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            // Captions follow the column order written above. The warehouse code is inserted into
            // the in-stock caption.
            DataSelectorForm.GridCaptions = new string[]
            {
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                            Translations.Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
            };
            // cflId is passed through to the selector; the substitute branch passes
            // "NewSubstLine".
            DataSelectorForm.OpenForm(itemEvent.CurrentForm.UniqueID, itemEvent.CurrentForm.TypeEx, cflId);
        }


    }
}
