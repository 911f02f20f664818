/*
 * Event handlers for the bill of materials forms: clicks, double clicks, matrix link presses, data
 * selection results and field validation. Most handlers follow one pattern: build an empty
 * IBillOfMaterial through UdoFactoryClass, load it from the form, change it, then write it back
 * with LoadToForm, often inside Freeze(true)/Freeze(false) so the form is not redrawn midway. The
 * click on item "59" fills the static DataSelectorForm settings and opens the selector, and the
 * chosen row later returns through OnDataSelectionAfter, which writes it into U_Revision. State
 * shared across calls includes the static DataSelectorForm and DataSelectorHolder, the SortType
 * field and the BillOfMaterialsForm.IsFileDialogDisplayed flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector.QueryColumns;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "59" opens a single-choice list of revisions for the header item; the pick is
            // handled by OnDataSelectionAfter.
            if(itemEvent.ItemUID.Equals("59") ){
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                // Only the "header" part is loaded, because just U_ItemCode is needed here.
                currBOM.LoadFromForm(form, "header");
                string itemCode = currBOM.U_ItemCode;

                // Without a header item there is nothing to list revisions for, so no selector is
                // opened.
                if (string.IsNullOrEmpty(itemCode))
                    return;

                string title = Translation.GetTranslatedMessage("DORBEFEN_ItemMassReplace_CFL_Title");
                string codeColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorCodeColumn");
                string descriptionColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorDescriptionColumn");
                string statusColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorStatusColumn");
                string validFromColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidFromColumn");
                string validToColumn = Translation.GetTranslatedColumnName("ItemMassReplaceDataSelectorValidToColumn");

                // These static settings are filled before the dispatch so they are already in
                // place when the selector form loads.
                DataSelectorForm.FormUid = form.UniqueID;
                DataSelectorForm.Title = title;
                DataSelectorForm.InfoMessage = string.Empty;
                DataSelectorForm.MultipleSelection = false;

                // The item detail code, not the raw item code, is the key the revision query is
                // filtered by.
                string code = ItemDetails.GetItemDetailCode(string.Empty, itemCode);

                string ACT = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusACT");
                string BPO = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusBPO");
                string ENG = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusENG");
                string OBS = Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionStatusOBS");

                // The query takes the detail code and the four translated status labels as named
                // parameters, so the status column can be returned in the user's language.
                QueryManager queryManager = new QueryManager()
                {
                    CommandText = itemActiveRevisionsQuery
                };
                queryManager.AddParameter("Code", code);
                queryManager.AddParameter("ACT", ACT);
                queryManager.AddParameter("BPO", BPO);
                queryManager.AddParameter("ENG", ENG);
                queryManager.AddParameter("OBS", OBS);

                // The prepared SQL is passed as DataTable; the grid captions line up in order with
                // the five translated column names.
                DataSelectorForm.DataTable = queryManager.GetPreparedSQL();
                DataSelectorForm.GridCaptions = new string[] { codeColumn, descriptionColumn, statusColumn, validFromColumn, validToColumn };

                FormDispatcher.Dispatch("DataSelector").LoadForm();
            }
            // A click in the SubItm column of the Items matrix rewrites that line's sub-recipe
            // flag and reloads the form.
            if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm") { 
                // Row 0 or below is not a data line, so the click is ignored.
                if(itemEvent.Row <= 0)
                    return;
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                    currBOM.LoadFromForm(itemEvent.CurrentForm);
                    currBOM.Items.SetCurrentLine(itemEvent.Row - 1);
                    if (currBOM.Items.U_SubRecepitItem == API.Enumerators.YesNoType.Yes) {
                        // Setting No and then Yes leaves the value unchanged; only what the
                        // property setter does on assignment takes effect before the reload.
                        currBOM.Items.U_SubRecepitItem = API.Enumerators.YesNoType.No;
                        currBOM.Items.U_SubRecepitItem = API.Enumerators.YesNoType.Yes;
                        }
                    currBOM.LoadToForm(itemEvent.CurrentForm);
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable even if loading or writing the
                    // document throws.
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }
        


        public override void OnDataSelectionAfter(string FormUid,SortedList<int, Dictionary<string, object>> data)
        {
           
            // Runs only when a selection is pending in DataSelectorHolder and the target form is
            // of type DORBEFEN_OBOMCode.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_OBOMCode")
            {
                SAPbouiCOM.Form openendForm = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    // The list is sorted by row index, so Keys[0] is the lowest selected row; with
                    // single selection it is the only one.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        var dataSelected = data[data.Keys[0]];
                        string itemCode = (string)dataSelected["Code"];
                        string itemDescription = (string)dataSelected["Description"];

                        IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                        openendForm.Freeze(true);
                        currBOM.LoadFromForm(openendForm);
                        // The selected Code becomes the document's revision and reaches the form
                        // through LoadToForm.
                        currBOM.U_Revision = itemCode;
                        currBOM.LoadToForm(openendForm);
                        openendForm.Freeze(false);
                        // Both selector holders are released only after a non-empty selection has
                        // been applied.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
                catch (Exception e)
                {
                    // Any failure while applying the selection is passed to ExceptionHandler
                    // instead of escaping the event.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts on a double click in the file path column of the Attachment matrix, on data
            // rows only.
            if (itemEvent.ItemUID == "Attachment" && itemEvent.ColUID == "fpathCol" && itemEvent.Row > 0)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                    currBOM.LoadFromForm(form);
                    // The flag is cleared as soon as it is read, so only the first double click
                    // after the file dialog took this branch.
                    if (BillOfMaterialsForm.IsFileDialogDisplayed)
                    {
                        BillOfMaterialsForm.IsFileDialogDisplayed = false;
                        currBOM.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(currBOM.Attachments.U_FullPath))
                        {
                            // Clearing and restoring the path leaves it unchanged but assigns it
                            // again, and update mode marks the form as changed so the line can be
                            // saved.
                            var tmp = currBOM.Attachments.U_FullPath;
                            currBOM.Attachments.U_FullPath = "";
                            currBOM.Attachments.U_FullPath = tmp;
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        // With no dialog pending, only the current attachment line is moved to the
                        // clicked row.
                        currBOM.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }
                    currBOM.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // A double click on item "14" opens the master data form for the Code held in the
            // first row of @DORBEFEN_OBOM.
            if (itemEvent.ItemUID == "14")
            {
                SAPbouiCOM.DBDataSource dbDS = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                FormOpener.OpenMasterDataForm("DORBEFEN_81", dbDS.GetValue("Code", 0), API.Core.ObjectTypes.BOM, false);
            }
            // sorting
            if ("DORBEFEN_OBOMCode".Equals(itemEvent.FormTypeEx))
            {
                // Sorting applies only on the DORBEFEN_OBOMCode form and only to grid or matrix
                // items.
                form = GetApplication().Forms.Item(FormUID);

                if (form.Items.Item(itemEvent.ItemUID).Type == SAPbouiCOM.BoFormItemTypes.it_GRID || form.Items.Item(itemEvent.ItemUID).Type == SAPbouiCOM.BoFormItemTypes.it_MATRIX)
                {
                    int x = itemEvent.Row;
                    // Row -1 is the column title row, so only a double click on a header sorts.
                    if (x == -1)
                    {
                        SAPbouiCOM.Item ctrlItem = form.Items.Item(itemEvent.ItemUID);

                        SAPbouiCOM.ColumnTitle title = null;
                        // Matrix and grid expose their column titles through different types, so
                        // the title object is taken by item type.
                        switch (ctrlItem.Type)
                        {
                            case SAPbouiCOM.BoFormItemTypes.it_MATRIX:
                                title = ((SAPbouiCOM.Matrix)ctrlItem.Specific).Columns.Item(itemEvent.ColUID).TitleObject;
                                break;
                            case SAPbouiCOM.BoFormItemTypes.it_GRID:
                                title = ((SAPbouiCOM.Grid)ctrlItem.Specific).Columns.Item(itemEvent.ColUID).TitleObject;
                                break;
                        }
                        // Columns whose caption is in this list are never sorted by this handler;
                        // comparison is by exact caption text.
                        if (!title.Caption.Equals("Revision") &&
                            !title.Caption.Equals("Type") &&
                            !title.Caption.Equals("Formula") &&
                            !title.Caption.Equals("#") &&
                            !title.Caption.Equals("FactorDescription") &&
                            !title.Caption.Equals("InventoryUoM") &&
                            !title.Caption.Equals("Remarks") &&
                            !title.Caption.Equals("SetupTime") &&
                            !title.Caption.Equals("RunTime") &&
                            !title.Caption.Equals("RunRate"))
                        {
                            title.Sortable = true;
                            // SortType is one field shared by every column, so each sort flips the
                            // direction: after an ascending sort the next header double click
                            // sorts descending.
                            SortType = SortType == SAPbouiCOM.BoGridSortType.gst_Ascending ? SAPbouiCOM.BoGridSortType.gst_Descending : SAPbouiCOM.BoGridSortType.gst_Ascending;
                            title.Sort(SortType);
                        }
                    }
                    }
                }
            }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string ItemUID = itemEvent.ItemUID;
            int Row = itemEvent.Row;

            // Only these four line matrices react, and only to the link in column col_2.
            if (ItemUID.Equals("Items") || ItemUID.Equals("CoProducts") || ItemUID.Equals("Scraps") || ItemUID.Equals("Phantoms"))
            {
                if (itemEvent.ColUID.Equals("col_2"))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                    currBOM.LoadFromForm(form);

                    // The item code comes from the clicked line of whichever matrix raised the
                    // event, with the 1-based row turned into a 0-based line.
                    string itemCode = string.Empty;
                    if (ItemUID.Equals("Items"))
                    {
                        currBOM.Items.SetCurrentLine(Row - 1);
                        itemCode = currBOM.Items.U_ItemCode;
                    }
                    else if (ItemUID.Equals("CoProducts"))
                    {
                        currBOM.CoProducts.SetCurrentLine(Row - 1);
                        itemCode = currBOM.CoProducts.U_ItemCode;
                    }
                    else if (ItemUID.Equals("Scraps"))
                    {
                        currBOM.Scraps.SetCurrentLine(Row - 1);
                        itemCode = currBOM.Scraps.U_ItemCode;
                    }
                    else if (ItemUID.Equals("Phantoms"))
                    {
                        currBOM.Phantoms.SetCurrentLine(Row - 1);
                        itemCode = currBOM.Phantoms.U_ItemCode;
                    }

                    // Activating menu 3073 opens a form, and ActiveForm is expected to be that
                    // newly opened form.
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    SAPbouiCOM.Form createBomForm = ConnectionHolder.Application.Forms.ActiveForm;
                    createBomForm.Freeze(true);
                    try
                    {
                    // In find mode, writing the item code into item "5" and clicking item "1" runs
                    // the search for that item.
                    createBomForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (createBomForm.Items.Item("5").Specific as SAPbouiCOM.EditText).Value = itemCode;
                    createBomForm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    }
                    finally
                    {
                    createBomForm.Freeze(false);
                    }
                }
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Yield is checked on its own; other items are checked only in add or update mode.
            if (itemEvent.ItemUID == "yield")
            {
                var yieldEditText = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.EditText;
                // A yield that converts to 0 shows an error and cancels validation by stopping the
                // event from bubbling, so the value is not accepted.
                if (DoubleConverter.Converter.ConvertFromUI(yieldEditText.Value) == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_YieldCannotBeZero"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                    return;
                }
            }
            else
            {
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    if (itemEvent.ItemUID == "7")
                    {
                        IBillOfMaterial currBOM = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BOM) as IBillOfMaterial;
                        // The document is loaded and its user data sources refilled before the
                        // revision combo "13" is inspected for the item in "7".
                        currBOM.LoadFromForm(itemEvent.CurrentForm);
                        (currBOM as BillOfMaterial).FillAllUserDataSource(itemEvent.CurrentForm);
                        if (!string.IsNullOrEmpty(((SAPbouiCOM.EditText)(itemEvent.CurrentForm.Items.Item("7").Specific)).Value))
                        {
                            SAPbouiCOM.ComboBox comboBox = ((SAPbouiCOM.ComboBox)(itemEvent.CurrentForm.Items.Item("13").Specific));
                            // With no revisions in combo "13" the user is warned; the event is not
                            // cancelled.
                            if (comboBox.ValidValues.Count == 0)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOMThereIsNoRevision"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                return;
                            }
                            else if (comboBox.ValidValues.Count == 1)
                            {
                                // A single entry with an empty value or description is treated the
                                // same as having no revision.
                                if (String.IsNullOrEmpty(comboBox.ValidValues.Item(0).Value) || string.IsNullOrEmpty(comboBox.ValidValues.Item(0).Description))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOMThereIsNoRevision"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
