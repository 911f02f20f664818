/*
 * Handles menu and context-menu clicks on the DORBEFEN_PickReceipt form: adding and deleting
 * matrix rows, a mode reset while navigating, filling the series combo, a per-row selector, the
 * shortage form, a goods-receipt creation dialog, and creating or opening quality control tests.
 * Most branches first build a blank IPickReceipt through UdoFactoryClass and fill it with
 * LoadFromForm, so they act on what the form holds at the moment of the click. The quality-control
 * branches store one QcData per form UniqueID in the static PickReceiptForm.QualityControlData
 * dictionary. They then set the static DataSelectorForm properties (FormUid, DataTable, Title,
 * captions) and only after that call OpenForm. Series numbers and names are read through the DI
 * API SeriesService.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SystemCore.Base;
using CylaLia.Core.SystemCore.Base.Interfaces;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.UserActionManager;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.GanttScheduling;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger;
using CylaLia.ProcessForce.UI.Forms.Custom.PickReceipt;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using static CylaLia.Core.UI.Attributes.EnableEventAttribute;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using Microsoft.CSharp.RuntimeBinder;



namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    // The sibling namespace Events.Custom.PickOrderMessanger (its handler) would hide the form class of that name.
    using PickOrderMessanger = CylaLia.ProcessForce.UI.Forms.Custom.PickOrderMessanger.PickOrderMessanger;

    /// <summary>
    /// The string given to EnableEvent is the same object type name used below for LoadSeries,
    /// DocumentsHelper and FormDataHolder.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal class PickReceiptContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each MenuUID test below is a separate if, so each one is checked on every click. The row
        /// add/delete branch and the MenuUID branches do not exclude each other.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // GetContextMenuEventType is called again for the Delete test, so Delete is only
            // checked when the event is not AddRow. Both branches pass a newly created pick
            // receipt that has not been loaded from the form.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt);
                // The context menu is disposed only after AddRow has finished.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt);
                // As in the AddRow branch, the menu is disposed only after DeleteRow has returned.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // For these four menu IDs in add mode, a form that still holds an untouched new
            // document is switched to OK mode before the menu action runs.
            if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290" || menuEvent.MenuUID == "1291")
            {
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    IPickReceipt pPorder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt;
                    pPorder.LoadFromForm(menuEvent.CurrentForm);
                    // The document counts as empty only with exactly one required-items line and a
                    // U_Date equal to DateTime.MinValue, which is what parsing "0001-01-01
                    // 00:00:00" yields. With two lines, or any date set, the form stays in add
                    // mode.
                    if (pPorder.RequiredItems.Count == 1 && pPorder.U_Date == DateTime.Parse("0001-01-01 00:00:00"))
                    {
                        // The single line must have no item code, a planned quantity of zero and
                        // no source warehouse. For example, a line with only U_PlannedQty = 5
                        // keeps add mode, while a line with all three blank switches to OK mode.
                        pPorder.RequiredItems.SetCurrentLine(0);
                        if (string.IsNullOrEmpty(pPorder.RequiredItems.U_ItemCode) && pPorder.RequiredItems.U_PlannedQty == 0 && string.IsNullOrEmpty(pPorder.RequiredItems.U_SrcWhsCode))
                            menuEvent.CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
            }

            if (menuEvent.MenuUID == "1282")
            {
                // The preSrsCbx item is expected on the form. Its series list is reloaded in add
                // mode before a default is chosen.
                var cbx = menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as ComboBox;
                cbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", BoSeriesMode.sf_Add);
                // An empty series list leaves the combo with no selection.
                if (cbx.ValidValues.Count > 0)
                {
                    var index = 0;
                    // The entry whose Value equals the default series is searched for. If none
                    // matches, index stays 0 and the first series is selected. For example, values
                    // "10", "25", "31" with default 25 give index 1.
                    var def = PickOrderHelper.GetDefaultSeries();

                    for (int i = 0; i < cbx.ValidValues.Count; i++)
                    {
                        // The comparison is on strings, so the default series is turned into text
                        // with ToString before being matched against the combo values.
                        if (cbx.ValidValues.Item(i).Value == def.ToString())
                        {
                            index = i;
                            break;
                        }
                    }
                    // psk_Index selects by position in ValidValues, not by the series value.
                    cbx.Select(index, BoSearchKey.psk_Index);
                }
            }

            if (menuEvent.MenuUID == "1281")
            {
                var cbx = menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as ComboBox;
                // In view mode the combo is only refilled and no entry is selected.
                cbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", BoSeriesMode.sf_View);
            }

            // The selector menu ID carries a 1-based row number after the last '|'. For example
            // "DORBEFEN_PickReceiptSelector|3" opens the selector for row index 2. A missing '|' or a
            // non-numeric suffix does nothing.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_PickReceiptSelector"))
            {
                var pPorder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt;

                // Unlike the other LoadFromForm calls in this handler, this one passes true as a
                // second argument.
                pPorder.LoadFromForm(menuEvent.CurrentForm, true);

                var nr = menuEvent.MenuUID.LastIndexOf('|');
                if (nr != -1)
                {
                    var sNr = menuEvent.MenuUID.Substring(nr + 1);
                    int rowNo = -1;
                    if (int.TryParse(sNr, out rowNo))
                    {
                        // The parsed number is 1-based, so 1 is subtracted to get the row index
                        // the selector is given.
                        PickReceiptHelper.ShowSelector(menuEvent.CurrentForm, pPorder, rowNo - 1);
                    }
                }
            }
        }

        private void OpenExistingQCT(ref PMenuEvent menuEvent, bool bubbleEvent)
        {
            var parentForm = menuEvent.CurrentForm;

            var oProcessOrderDS = parentForm.DataSources.DBDataSources.Item("@DORBEFEN_PRE1");
            var strItemCode = oProcessOrderDS.GetValue("U_ItemCode", 0).ToString();
            // int.Parse throws on an empty or non-numeric DocEntry. The only caller runs this
            // inside a try whose catch registers and displays the error.
            var nProcessOrderDocEntry = int.Parse(oProcessOrderDS.GetValue("DocEntry", 0).ToString());

            var cFormUid = parentForm.UniqueID;

            // DataSelectorForm is configured through static properties, so every value must be set
            // here before OpenForm at the end of the method.
            DataSelectorForm.FormUid = cFormUid;

            // The MsSql text uses bracketed names, and the other text uses double-quoted
            // identifiers. Single quotes in the item code are doubled, for example AB'C becomes
            // AB''C. DocEntry is an int and is inserted as is.
            DataSelectorForm.DataTable = String.Format(ConnectionHolder.DbType == DatabaseType.MsSql ?
            "SELECT  U_TransType, U_MnfOrder, U_MnfOprCode, U_QcTestNo, U_Description, U_ItemCode, U_UoM, U_RevCode, U_WhsCode, U_ComplaintNo,U_PrjCode,Series, DocNum, U_InsCode, U_Status, U_Created, U_Start, U_OnHold, U_WaitingNcmr, U_Closed, U_TestStatus, U_PassFailDate, DocEntry FROM [@DORBEFEN_OQCT] WHERE U_ItemCode = N'{0}' AND U_MnfOrder = N'{1}' "
        : "SELECT  \"U_TransType\", \"U_MnfOrder\", \"U_MnfOprCode\", \"U_QcTestNo\", \"U_Description\", \"U_ItemCode\", \"U_UoM\", \"U_RevCode\", \"U_WhsCode\", \"U_ComplaintNo\",\"U_PrjCode\",\"Series\", \"DocNum\", \"U_InsCode\", \"U_Status\", \"U_Created\", \"U_Start\", \"U_OnHold\", \"U_WaitingNcmr\", \"U_Closed\", \"U_TestStatus\", \"U_PassFailDate\", \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_MnfOrder\" = n'{1}' ", (strItemCode ?? string.Empty).Replace("'", "''"), nProcessOrderDocEntry);

            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");

            // There is one flag per selected column, in SELECT order. The last flag is false,
            // which hides the DocEntry column.
            DataSelectorForm.GridVisibles = new bool[] { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false };

            // The captions follow the SELECT order from U_TransType through U_PassFailDate. No
            // caption is given for the hidden DocEntry.
            DataSelectorForm.GridCaptions = new string[] {
                                        Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
                                        Translation.GetTranslatedMessage("DORBEFEN_PRDocNo"),
                                        Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_QCTNo"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD"),
                                        Translation.GetTranslatedMessage("DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption"),
                                        Translation.GetTranslatedMessage("DORBEFEN_ProjectCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_SERIES_FIELD"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GANTTChartMORDocNumer"),


                                        Translation.GetTranslatedMessage("DORBEFEN_InsCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_STATUS_FIELD"),
                                        Translation.GetTranslatedMessage("DORBEFEN_Created"),
                                        Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST"),
                                        Translation.GetTranslatedMessage("DORBEFEN_OnHoldDate"),
                                        Translation.GetTranslatedMessage("DORBEFEN_WaitingNcmrDate"),
                                        Translation.GetTranslatedMessage("CT_ManufacturingOrderStatusCL"),
                                        Translation.GetTranslatedMessage("DORBEFEN_TestStatus"),
                                        Translation.GetTranslatedMessage("DORBEFEN_PassFailDate"),
                                    };
            DataSelectorForm.AutoCallWhenOneResult = false;
            // The action key DORBEFEN_OpenQCT tells this selector apart from the
            // DORBEFEN_CreateQCT selector opened in OnMenuClickAfter. Both use the parent form's
            // UniqueID and TypeEx.
            DataSelectorForm.OpenForm(cFormUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_OpenQCT", true);
        }

        /// <summary>
        /// As in OnMenuClickBefore, each MenuUID test is independent. The quality-control branches
        /// can leave the method early through return, and their finally blocks still run.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                var cbx = menuEvent.CurrentForm.Items.Item("preSrsCbx").Specific as ComboBox;
                // The series list is loaded again after the add action. Its default then comes
                // from DocumentsHelper rather than from PickOrderHelper.
                cbx.ValidValues.LoadSeries("DORBEFEN_PickReceipt", BoSeriesMode.sf_Add);

                var obj = 0;
                // obj is passed by ref and receives the number to show as DocNum. The return value
                // is the default series.
                int defSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_PickReceipt", ref obj);
                DBDataSource ProcessOrderData = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OPRE");
                // Both values are written to row 0 of the header data source @DORBEFEN_OPRE as
                // strings.
                ProcessOrderData.SetValue("Series", 0, defSeries.ToString());
                ProcessOrderData.SetValue("DocNum", 0, obj.ToString());
            }

            if (menuEvent.MenuUID.StartsWith("DORBEFEN_ReceiptShortage"))
            {
                var pPorder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt;

                // The receipt is loaded from the form and stored in FormDataHolder under the form
                // type key and "pickReceipt". This happens before LoadForm, so the resource is
                // already in place when the ReceiptShortage form is loaded.
                pPorder.LoadFromForm(menuEvent.CurrentForm);
                FormDataHolder.SetResource("DORBEFEN_PickReceipt", "pickReceipt", pPorder);
                FormDispatcher.Dispatch("ReceiptShortage").LoadForm();
            }

            if (menuEvent.MenuUID == "DORBEFEN_PickListAddGReceiptDocumentMOR")
            {
                try
                {
                    // The form is frozen while the document is read and the dialog is built. The
                    // finally unfreezes it even when an exception is thrown.
                    menuEvent.CurrentForm.Freeze(true);
                    var pPorder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt;
                    pPorder.LoadFromForm(menuEvent.CurrentForm);
                    // Of the output document types the receipt reports, only "11111112222" leads
                    // to CreateGoodsReceiptForProduction. Every other value is passed over.
                    foreach (var defOtDoc in (pPorder as IUIPickReceipt).GetOutputDocumentTypes())
                    {
                        if (defOtDoc == "11111112222")
                        {
                            this.CreateGoodsReceiptForProduction(menuEvent.CurrentForm, pPorder);
                        }

                    }
                }
                finally
                {
                    menuEvent.CurrentForm.Freeze(false);
                }
            }


            if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTest"))
            {
                var frmQCT = menuEvent.CurrentForm;
                string cFormUid = frmQCT.UniqueID;
                try
                {
                    var rowNr = -1;
                    // The row number is read from the text after the last '|'. For example,
                    // "...|2" gives rowNr 2, and the code then reads @DORBEFEN_PRE1 row 1. With no
                    // '|' the whole ID is parsed, TryParse fails and sets rowNr to 0.
                    int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out rowNr);

                    // Outside OK mode the method returns silently, and the outer finally still
                    // releases the form object.
                    if (frmQCT.Mode != BoFormMode.fm_OK_MODE)
                        return;

                    var dataSources = frmQCT.DataSources;
                    var dbDataSources = dataSources.DBDataSources;
                    var processOrderDS = dbDataSources.Item("@DORBEFEN_OPRE");
                    var processOrderDetailsDS = dbDataSources.Item("@DORBEFEN_PRE1");
                    try
                    {
                        // TrimEnd strips the trailing padding that data source values can carry
                        // before the code is used for lookups.
                        string cItemCode = processOrderDetailsDS.GetValue("U_ItemCode", rowNr - 1).TrimEnd();
                        int nDocEntry = int.Parse(processOrderDS.GetValue("DocEntry", 0).TrimEnd());

                        //Get Item details
                        string cItemMngType = ItemUtils.GetItemManageType("", cItemCode);

                        // An empty item code stores nothing. Any QcData left in the dictionary for
                        // this form UID from an earlier click is then used by the code below.
                        if (!string.IsNullOrEmpty(cItemCode))
                        {
                            var qualityControlData = new QualityControl.QualityControlTest.QualityControlTestTools.QcData();
                            qualityControlData.ItemCode = cItemCode;
                            qualityControlData.DocEntry = nDocEntry;

                            // The result is null for items that are neither batch ("B") nor serial
                            // ("S") managed, or that have no rows. In that case SerialNo and
                            // Batches stay unset.
                            var mngTypeItemData = GetBatchSerialData(cItemCode, cItemMngType, nDocEntry);
                            if (mngTypeItemData != null)
                            {
                                if (cItemMngType == "S")
                                    qualityControlData.SerialNo = mngTypeItemData as List<int>;
                                else if (cItemMngType == "B")
                                    qualityControlData.Batches = mngTypeItemData as List<string>;
                            }

                            //Save all quality control data to dictionary with form UID key
                            if (PickReceiptForm.QualityControlData.ContainsKey(cFormUid))
                            {
                                // The dictionary holds one entry per form UniqueID, so each click
                                // replaces the test data from the previous one.
                                PickReceiptForm.QualityControlData[cFormUid] = qualityControlData;
                            }
                            else
                            {
                                PickReceiptForm.QualityControlData.Add(cFormUid, qualityControlData);
                            }
                        }

                        // Without stored data for this form the method ends with no message.
                        if (!PickReceiptForm.QualityControlData.ContainsKey(cFormUid))
                        {
                            return;
                        }
                        var qcData = PickReceiptForm.QualityControlData[cFormUid];


                        // A null BpCode is passed as an empty string. With an empty BP, only
                        // protocols whose BP column is blank qualify.
                        if (TestProtocolExistsPickReceipt(qcData.ItemCode, qcData.BpCode ?? string.Empty))
                        {
                            DataSelectorForm.FormUid = cFormUid;
                            // The query selects protocols for the item with U_TrsMnfPickRcpt = 'Y'
                            // whose BP column is null, blank, or equal to the given BP. ISNULL
                            // (MsSql) or IFNULL (other) maps null to blank. Quotes in both values
                            // are doubled.
                            DataSelectorForm.DataTable = String.Format(ConnectionHolder.DbType == DatabaseType.MsSql ?
                          "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_TrsMnfPickRcpt= N'Y' AND (ISNULL(U_TrsMnfPickRcptBp, N'') = N'' OR U_TrsMnfPickRcptBp = N'{1}' )"
                      : "SELECT \"U_TestPrclCode\", \"U_TestPrclName\", \"U_ItemCode\", \"U_RevCode\", \"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_TrsMnfPickRcpt\" = n'Y' AND (IFNULL(\"U_TrsMnfPickRcptBp\", N'') = N'' OR \"U_TrsMnfPickRcptBp\"= N'{1}' )", (qcData.ItemCode ?? string.Empty).Replace("'", "''"), (qcData.BpCode ?? string.Empty).Replace("'", "''"));

                            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");

                            DataSelectorForm.GridCaptions = new string[] {
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")
                                    };
                            // The same static-property setup as in OpenExistingQCT is used, with
                            // five visible captions and no GridVisibles set here.
                            DataSelectorForm.AutoCallWhenOneResult = false;

                            DataSelectorForm.OpenForm(cFormUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_CreateQCT", true);
                        }
                        else
                        {
                            // The argument is a translation key for the status bar.
                            StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                        }


                    }
                    catch (System.Exception ex)
                    {
                        // Any failure is registered and shown instead of being raised out of the
                        // event, for example int.Parse on an empty DocEntry or a bad row index.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The detail source, the DB data source collection and the data sources
                        // are released in that order. The outer finally releases the form object
                        // last.
                        Memory.ReleaseComObject(processOrderDetailsDS);
                        Memory.ReleaseComObject(dbDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(frmQCT);
                }
            }


            // This branch builds QcData the same way as the create branch. It has no OK-mode check
            // and no stop when nothing is stored, and it always goes on to OpenExistingQCT.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTest"))
            {

                var frmQCT = menuEvent.CurrentForm;
                string cFormUid = frmQCT.UniqueID;
                try
                {
                    var rowNr = -1;
                    // The row is parsed from the text after the last '|' in the same way as in the
                    // create branch, and TryParse sets rowNr to 0 when that text is not a number.
                    int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out rowNr);

                    var dataSources = frmQCT.DataSources;
                    var dbDataSources = dataSources.DBDataSources;
                    var processOrderDS = dbDataSources.Item("@DORBEFEN_OPRE");
                    var processOrderDetailsDS = dbDataSources.Item("@DORBEFEN_PRE1");
                    try
                    {
                        //Get item code from column set
                        string cItemCode = processOrderDetailsDS.GetValue("U_ItemCode", rowNr - 1).TrimEnd();
                        int nDocEntry = int.Parse(processOrderDS.GetValue("DocEntry", 0).TrimEnd());

                        //Get Item details
                        string cItemMngType = ItemUtils.GetItemManageType("", cItemCode);

                        // As in the create branch, an empty item code leaves any earlier entry for
                        // this form UID unchanged.
                        if (!string.IsNullOrEmpty(cItemCode))
                        {
                            var qualityControlData = new QualityControl.QualityControlTest.QualityControlTestTools.QcData();
                            qualityControlData.ItemCode = cItemCode;
                            qualityControlData.DocEntry = nDocEntry;

                            var mngTypeItemData = GetBatchSerialData(cItemCode, cItemMngType, nDocEntry);
                            if (mngTypeItemData != null)
                            {
                                if (cItemMngType == "S")
                                    qualityControlData.SerialNo = mngTypeItemData as List<int>;
                                else if (cItemMngType == "B")
                                    qualityControlData.Batches = mngTypeItemData as List<string>;
                            }

                            //Save all quality control data to dictionary with form UID key
                            if (PickReceiptForm.QualityControlData.ContainsKey(cFormUid))
                            {
                                PickReceiptForm.QualityControlData[cFormUid] = qualityControlData;
                            }
                            else
                            {
                                PickReceiptForm.QualityControlData.Add(cFormUid, qualityControlData);
                            }
                        }

                        // OpenExistingQCT reads item code and DocEntry from row 0 of
                        // @DORBEFEN_PRE1, not from rowNr. Its exceptions reach the catch below.
                        OpenExistingQCT(ref menuEvent, BubbleEvent);
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        // After an error the method returns, and both finally blocks release their
                        // COM objects first.
                        return;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(processOrderDetailsDS);
                        Memory.ReleaseComObject(dbDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(frmQCT);
                }
            }

        }

        /// <summary>
        /// Returns null when mngType is neither "B" nor "S" (no query is run) or when the query has
        /// no records. Otherwise it returns a list holding field 0 of each record in order. For
        /// example, three batch rows give a list of three entries.
        /// </summary>
        private object GetBatchSerialData(string itemCode, string mngType, int docEntry)
        {
            try
            {
                // The batch query is used for "B" and the serial query for "S". Both are filtered
                // by item code and pick receipt DocEntry.
                var rstGetBatchInfo = mngType == "B" ? new ItemDetailsBaseQuerties().GetBatchDataPickReceipt("", itemCode, docEntry) : mngType == "S" ? new ItemDetailsBaseQuerties().GetSerialDataPickReceipt("", itemCode, docEntry) : null;

                if (rstGetBatchInfo == null)
                    return null;

                int count = rstGetBatchInfo.RecordCount;

                if (count == 0)
                {
                    return null;
                }

                //Set Bath/Serial for QCT form data 
                dynamic batchSerialData = mngType == "S" ? new List<string>() : new List<string>();
                for (int i = 0; i < count; i++)
                {
                    if (mngType == "S")
                        batchSerialData.Add(rstGetBatchInfo.Fields.Item(0).Value);
                    else
                        batchSerialData.Add(rstGetBatchInfo.Fields.Item(0).Value);

                    // MoveNext must run on every pass. Without it, the same first record would be
                    // added count times.
                    rstGetBatchInfo.MoveNext();
                }
                return batchSerialData;
            }
            catch (Exception ex)
            {
                // The exception is rethrown with the same message and the original as the inner
                // exception. The menu handlers above catch it and display it.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns true at the first required item that has a non-empty code and is batch ("B") or
        /// serial ("S") managed. Lines with an empty code are skipped. It returns false when no
        /// item matches or there are no lines.
        /// </summary>
        private bool HasItemsManagedByBatchOrSerials(Form form)
        {
            bool returnFlag = false;
            try
            {
                var pPorder = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.doPickReceipt) as IPickReceipt;
                // Freeze(true) is inside the try, so the finally unfreezes the form even if
                // LoadFromForm or a lookup throws.
                form.Freeze(true);
                pPorder.LoadFromForm(form);
                foreach (var requiredItem in pPorder.RequiredItems)
                {
                    if (!string.IsNullOrEmpty(requiredItem.U_ItemCode))
                    {
                        var itemManageType = ItemUtils.GetItemManageType(string.Empty, requiredItem.U_ItemCode);
                        if (itemManageType == "B" || itemManageType == "S")
                        {
                            returnFlag = true;
                            break;
                        }
                    }
                   
                }
                return returnFlag;
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Asks the DI API SeriesService for the default series of the given document type and
        /// returns its number as text. CreateGoodsReceiptForProduction uses that text as a combo
        /// default.
        /// </summary>
        public string getDefSeries(string docType)
        {
            var company = ConnectionHolder.Company;
            SeriesService seriesService = (SeriesService)company.GetCompanyService().GetBusinessService(ServiceTypes.SeriesService);
            DocumentTypeParams seriesParameter = (DocumentTypeParams)seriesService.GetDataInterface(SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
            seriesParameter.Document = docType;
            return seriesService.GetDefaultSeries(seriesParameter).Series.ToString();
        }
        /// <summary>
        /// Maps each series number, as text, to its name for the given document type.
        /// Dictionary.Add throws ArgumentException if a series number occurs twice.
        /// </summary>
        public Dictionary<string, string> GetDocumentSeries(string docType)
        {

            var series = new Dictionary<string, string>();
            var company = ConnectionHolder.Company;
            SAPbobsCOM.SeriesService seriesService = (SAPbobsCOM.SeriesService)company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
            SAPbobsCOM.DocumentTypeParams seriesParameter = (SAPbobsCOM.DocumentTypeParams)seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
            seriesParameter.Document = docType;
            foreach (var s in seriesService.GetDocumentSeries(seriesParameter))
            {
                SAPbobsCOM.Series ser = (s as SAPbobsCOM.Series);
                series.Add(ser.Series.ToString(), ser.Name);
            }

            return series;

        }
        /// <summary>
        /// Returns true when the protocol query returns at least one row. The using block disposes
        /// the recordset on both return paths.
        /// </summary>
        private bool TestProtocolExistsPickReceipt(string itemCode, string bpCode)
        {
            using (CTRecordset rst = new QualityControlBaseQueries().TestProtocolExistsPickReceipt("", itemCode, bpCode))
            {
                if (rst.RecordCount > 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }
        /// <summary>
        /// Builds eight dialog fields in display order and opens PickOrderMessanger with them. The
        /// fields are series combos for document types 59, 60, 59 and 30, then document date, tax
        /// date, document memo and journal memo. The action type is "11111112222", together with
        /// the receipt DocEntry, a translated title and the parent form UID.
        /// </summary>
        private void CreateGoodsReceiptForProduction(Form form, IPickReceipt porder)
        {
            var messangerDataItems = new List<PickOrderMessangerDataItem>();
            var messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocSeries");
            messangerDataItem.DefaultValue = getDefSeries("59");
            messangerDataItem.DisplyDescription = true;
            messangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            messangerDataItem.FormItemUID = "_DSeries";
            // Series combos are declared as long numbers of length 10. The date fields use dt_DATE
            // with length 0, and the memos use long text of length 254.
            messangerDataItem.UdoDataLength = 10;
            messangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;

            Dictionary<string, string> ser = GetDocumentSeries("59");
            // The combo lists the series from GetDocumentSeries, with the number as value and the
            // name as description, since DisplyDescription is true.
            messangerDataItem.ValidValues = ser;
            messangerDataItem.UserDataSourceUID = "DSerDS";
            messangerDataItems.Add(messangerDataItem);

            // A new instance is needed after each Add. Reusing the same object would change the
            // item already placed in the list.
            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflExSer");
            messangerDataItem.DefaultValue = getDefSeries("60");
            messangerDataItem.DisplyDescription = true;
            messangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            messangerDataItem.FormItemUID = "_DExtSer";
            messangerDataItem.UdoDataLength = 10;
            messangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;

            ser = GetDocumentSeries("60");

            messangerDataItem.ValidValues = ser;
            messangerDataItem.UserDataSourceUID = "BFExt";
            messangerDataItems.Add(messangerDataItem);

            messangerDataItem = new PickOrderMessangerDataItem();
            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentBckflEntSer");
            messangerDataItem.DefaultValue = getDefSeries("59");
            messangerDataItem.DisplyDescription = true;
            messangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            messangerDataItem.FormItemUID = "_DEntSer";
            messangerDataItem.UdoDataLength = 10;
            messangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;


            ser = GetDocumentSeries("59");

            messangerDataItem.ValidValues = ser;

            messangerDataItem.UserDataSourceUID = "BFEnt";
            messangerDataItems.Add(messangerDataItem);

            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlSeries");
            messangerDataItem.DefaultValue = getDefSeries("30");
            messangerDataItem.DisplyDescription = true;
            messangerDataItem.FormItemType = BoFormItemTypes.it_COMBO_BOX;
            messangerDataItem.FormItemUID = "_jSeries";
            messangerDataItem.UdoDataLength = 10;
            messangerDataItem.UDOType = BoDataType.dt_LONG_NUMBER;


            ser = GetDocumentSeries("30");

            messangerDataItem.ValidValues = ser;
            messangerDataItem.UserDataSourceUID = "jSerDS";

            messangerDataItems.Add(messangerDataItem);

            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocDate");
            // The company date is written as eight digits in year-month-day order, the form
            // expected for the dt_DATE field.
            messangerDataItem.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            messangerDataItem.DisplyDescription = false;
            messangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            messangerDataItem.FormItemUID = "_DDate";
            messangerDataItem.UdoDataLength = 0;
            messangerDataItem.UDOType = BoDataType.dt_DATE;
            messangerDataItem.UserDataSourceUID = "DDaDS";

            messangerDataItems.Add(messangerDataItem);


            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentTaxDate");
            messangerDataItem.DefaultValue = ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd");
            messangerDataItem.DisplyDescription = false;
            messangerDataItem.FormItemType = BoFormItemTypes.it_EDIT;
            messangerDataItem.FormItemUID = "_TDate";
            messangerDataItem.UdoDataLength = 0;
            messangerDataItem.UDOType = BoDataType.dt_DATE;
            messangerDataItem.UserDataSourceUID = "TDaTDS";


            messangerDataItems.Add(messangerDataItem);


            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentDocMemo");

            // For every required line with picked quantity above 0, U_BaseEntry is looked up as a
            // DocEntry in @DORBEFEN_OMOR to get its DocNum, with one query per line.
            int[] prorderDocNums = porder.RequiredItems.Where(p => p.U_PickedQty > 0).Select(p => QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocNum", "DocEntry", p.U_BaseEntry)).ToArray(); ;
            string prorderDocNumsStr = "";
            // Repeated numbers are dropped and the rest joined with commas. For example, DocNums
            // 105, 105, 112 give "105,112". With no picked lines the text stays empty.
            foreach (var d in prorderDocNums.Distinct())
            {
                prorderDocNumsStr += d + ",";
            }
            if (prorderDocNumsStr.Length > 0)
                prorderDocNumsStr = prorderDocNumsStr.Substring(0, prorderDocNumsStr.Length - 1);

            // The joined numbers fill the parameter of the translated memo text. The journal memo
            // below uses the same list.
            messangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptDocMeno", prorderDocNumsStr);

            messangerDataItem.DisplyDescription = false;
            messangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            messangerDataItem.FormItemUID = "_DMemo";
            messangerDataItem.UdoDataLength = 254;
            messangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            messangerDataItem.UserDataSourceUID = "DMemDS";

            messangerDataItems.Add(messangerDataItem);

            messangerDataItem = new PickOrderMessangerDataItem();

            messangerDataItem.Caption = Translation.GetTranslatedMessage("DORBEFEN_CreateDocumentJrnlMemo");
            messangerDataItem.DefaultValue = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptJrnlMeno", prorderDocNumsStr);
            messangerDataItem.DisplyDescription = false;
            messangerDataItem.FormItemType = BoFormItemTypes.it_EXTEDIT;
            messangerDataItem.FormItemUID = "_JMemo";
            messangerDataItem.UdoDataLength = 254;
            messangerDataItem.UDOType = BoDataType.dt_LONG_TEXT;
            messangerDataItem.UserDataSourceUID = "JMemDS";


            messangerDataItems.Add(messangerDataItem);
            // The fields are handed over in the order they were added to the list.
            PickOrderMessanger.OpenForm("11111112222", porder.DocEntry.ToString(), Translation.GetTranslatedMessage("DORBEFEN_CreateGoodsReceiptMessageWindow"), messangerDataItems, form.UniqueID);
        }


    }
}
