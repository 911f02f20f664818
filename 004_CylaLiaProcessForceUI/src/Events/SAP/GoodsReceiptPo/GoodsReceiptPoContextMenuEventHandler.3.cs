/*
 * Handles the Goods Receipt PO form's context menu clicks: it either opens a selector of quality
 * control tests already linked to the receipt, starts a new test from a chosen test protocol, or
 * opens a prefilled vehicle inspection form. The two QC paths read the clicked line's row number
 * from the end of the menu UID. They then store the line's item, partner, receipt and batch or
 * serial data in GoodsReceiptPoForm.QualityControlData under the form's UniqueID. Finally they
 * load query text, title and captions into DataSelectorForm's static settings before calling
 * OpenForm. The selection made in that selector is handled elsewhere through the form UID and
 * action name passed to OpenForm.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Exceptions.ExceptionsRepository;
using CylaLia.Core.Exceptions.ExceptionsRepository.DatabaseRelated;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.DocumentsFactory;
using CylaLia.ProcessForce.API.Queries.ItemDetails;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceiptPo;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceiptPo
{
    /// <summary>
    /// Registers this handler for the form type given in the attribute, which is the same type the
    /// companion initializer and data handler use.
    /// </summary>
    [EnableEvent("143")]
    internal class GoodsReceiptPoContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Routes a click by menu UID before the platform handles it; BubbleEvent is passed by
        /// value and is never changed here, so the platform's own handling still runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The QC menu UIDs carry a form UID and a row suffix after the base UID, so these two
            // cases match on the prefix rather than on the whole string.
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTest"))
            {
                OpenExistingQCT(ref menuEvent, BubbleEvent);
            }
            else if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTest"))
            {
                CreateQCTest(ref menuEvent, BubbleEvent);
            }
            //DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu
            else if (menuEvent.MenuUID == "DORBEFEN_GoodsReceiptPo_CreateVehicleInspectionMenu")
            {
                CreateVehicleInspection(menuEvent);
            }
        }

        /// <summary>
        /// Stores the line's QC context under the form's UniqueID, then opens a selector listing
        /// existing tests for the line's item on this receipt. Any exception is logged and shown
        /// to the user.
        /// </summary>
        private void OpenExistingQCT(ref PMenuEvent menuEvent, bool bubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                // The row number is the text after the last '|' in the menu UID; for a UID ending
                // in "|3", rowNum is 3, which is a one-based matrix row and reads PDN1 record 2.
                int rowNum = -1;
                int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out rowNum);
                // Tests are only listed while the form is in OK mode, meaning a document that is
                // shown and not being edited.
                if (form.Mode != BoFormMode.fm_OK_MODE)
                    return;

                // Header values (partner code, DocEntry) come from OPDN record 0, and the line's
                // item code comes from PDN1 at the zero-based index rowNum - 1.
                string businessPartnerCode = form.DataSources.DBDataSources.Item("OPDN").GetValue("CardCode", 0).TrimEnd();
                string itemCode = form.DataSources.DBDataSources.Item("PDN1").GetValue("ItemCode", rowNum - 1).TrimEnd();
                int documentEntry = int.Parse(form.DataSources.DBDataSources.Item("OPDN").GetValue("DocEntry", 0).TrimEnd());
                // The item's management type decides below whether batch numbers ("B") or serial
                // numbers ("S") are collected.
                string mgmtType = ItemUtils.GetItemManageType(string.Empty, itemCode);

                // If the partner or item code is empty, nothing is written, and any QcData stored
                // earlier for this form stays in place.
                if (!string.IsNullOrEmpty(businessPartnerCode) && !string.IsNullOrEmpty(itemCode))
                {
                    QcData data = new QcData();
                    data.ItemCode = itemCode;
                    data.BpCode = businessPartnerCode;
                    data.DocEntry = documentEntry;
                    // GetBatchSerialData returns List<int> for serial items and List<string> for
                    // batch items, so each branch casts to the list type that matches mgmtType.
                    object oData = GetBatchSerialData(itemCode, mgmtType, documentEntry);
                    if (oData != null)
                    {
                        if (mgmtType == "S")
                        {
                            data.SerialNo = oData as List<int>;
                        }
                        else if (mgmtType == "B")
                        {
                            data.Batches = oData as List<string>;
                        }
                    }
                    // Each click overwrites the stored QcData for this form, so later handlers
                    // that look the form up see only the most recently clicked line.
                    if (GoodsReceiptPoForm.QualityControlData.ContainsKey(form.UniqueID))
                    {
                        GoodsReceiptPoForm.QualityControlData[form.UniqueID] = data;
                    }
                    else
                    {
                        GoodsReceiptPoForm.QualityControlData.Add(form.UniqueID, data);
                    }
                }

                var formUid = form.UniqueID;

                DataSelectorForm.FormUid = formUid;
                // Lists tests whose U_ItemCode matches the line's item and whose U_MnfOrder equals
                // this receipt's DocEntry, with single quotes in the item code doubled; the MSSQL
                // and HANA variants differ only in identifier quoting.
                DataSelectorForm.DataTable = string.Format(
                                                            ConnectionHolder.DbType == DatabaseType.MSSQL
                                                                ? "SELECT  U_TransType, U_MnfOrder, U_MnfOprCode, U_QcTestNo, U_Description, U_ItemCode, U_UoM, U_RevCode, U_WhsCode, U_ComplaintNo,U_PrjCode,Series, DocNum, U_InsCode, U_Status, U_Created, U_Start, U_OnHold, U_WaitingNcmr, U_Closed, U_TestStatus, U_PassFailDate, DocEntry FROM [@DORBEFEN_OQCT] WHERE U_ItemCode = N'{0}' AND U_MnfOrder = N'{1}' "
                                                                : @"SELECT ""U_TransType"", ""U_MnfOrder"", ""U_MnfOprCode"", ""U_QcTestNo"", ""U_Description"", ""U_ItemCode"", ""U_UoM"", ""U_RevCode"", ""U_WhsCode"", ""U_ComplaintNo"",""U_PrjCode"",""Series"", ""DocNum"", ""U_InsCode"", ""U_Status"", ""U_Created"", ""U_Start"", ""U_OnHold"", ""U_WaitingNcmr"", ""U_Closed"", ""U_TestStatus"", ""U_PassFailDate"", ""DocEntry"" FROM ""@DORBEFEN_OQCT"" WHERE ""U_ItemCode"" = n'{0}' AND ""U_MnfOrder"" = n'{1}' ",
                                                                itemCode.Replace("'", "''"),
                                                                documentEntry);
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                // There are 23 flags for the 23 selected columns; only the last one, DocEntry, is
                // hidden, which is why GridCaptions holds just 22 entries.
                DataSelectorForm.GridVisibles = new[] { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false };
                DataSelectorForm.GridCaptions = new[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
                    Translation.GetTranslatedMessage("DORBEFEN_GRPODocNo"),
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
                    Translation.GetTranslatedMessage("DORBEFEN_PassFailDate")
                };
                // With this false, the selector is shown even when the query returns a single row.
                DataSelectorForm.AutoCallWhenOneResult = false;
                // The DataSelectorForm static settings above must all be set before OpenForm,
                // which opens the selector for this form UID under the "DORBEFEN_OpenQCT" action
                // name.
                DataSelectorForm.OpenForm($"{ formUid }", menuEvent.CurrentForm.TypeEx, "DORBEFEN_OpenQCT", true, "", 0);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

        }

        /// <summary>
        /// Returns true when the query finds at least one quality control test for the item on the
        /// receipt with this DocEntry; the recordset is disposed on return.
        /// </summary>
        private bool QCTExists(string itemCode, int docEntry)
        {
            using (var qcRecordSet = new QualityControlBaseQueries().QCTExistsGoodReceiptPO(string.Empty, itemCode, docEntry))
            {
                if (qcRecordSet.RecordCount > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Reads the receipt's DocDate and DocNum, opens the vehicle inspection form and fills its
        /// document from them, then writes the document back into the form.
        /// </summary>
        private static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            SAPbouiCOM.Form form = menuEvent.CurrentForm;
            string date = String.Empty;
            string number = String.Empty;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var formDataSourceItem = dbDataSources.Item("OPDN");
            // The header data source objects are released in the finally block even if reading a
            // value throws, while the date and number strings already read are kept.
            try
            {
                date = formDataSourceItem.GetValue("DocDate", 0);
                number = formDataSourceItem.GetValue("DocNum", 0);
            }
            finally
            {
                Memory.ReleaseComObject(new object[] { formDataSourceItem, dbDataSources, dataSources });
            }

            // The vehicle inspection form is loaded first, so that LoadFromForm can start the new
            // document from that form's current contents.
            Form createForm = FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm();
            // The document is created through the factory for the VehicleInspection object type
            // and then used through both its interface and its UIUDOBean base.
            CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection.IVehicleInspection vehicle = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspection);
            var udo = (object)vehicle as CylaLia.ProcessForce.API.Core.UIUDOBean;
            udo.LoadFromForm(createForm);
            vehicle.U_GRCode = number;
            // Links the inspection to the receipt by DocNum and object type code "20".
            vehicle.U_ObjType = "20";
            // DocDate comes from the data source in yyyyMMdd form, for example "20240115", and
            // ParseExact throws if the text has any other layout.
            vehicle.U_Created = DateTime.ParseExact(date, "yyyyMMdd", null);
            vehicle.SetDefaultSeries();
            // Pushing the filled document back to the form shows the prefilled inspection to the
            // user.
            udo.LoadToForm(createForm);
        }

        /// <summary>
        /// Collects the clicked line's QC context the same way as OpenExistingQCT, then opens a
        /// selector of test protocols that apply to that item and partner on goods receipts, or
        /// shows a status bar message when none exist.
        /// </summary>
        private void CreateQCTest(ref PMenuEvent menuEvent, bool bubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            // Unlike OpenExistingQCT, the mode check runs before the row is parsed and outside the
            // try block.
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return;
            int rowNum = -1;
            int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out rowNum);
            try
            {
                var row = CylaLia.Core.UI.Events.Helpers.RightClickMenuInfo.Instance.Row;

                string businessPartnerCode = form.DataSources.DBDataSources.Item("OPDN").GetValue("CardCode", 0).TrimEnd();
                string itemCode = form.DataSources.DBDataSources.Item("PDN1").GetValue("ItemCode", rowNum - 1).TrimEnd();
                int documentEntry = int.Parse(form.DataSources.DBDataSources.Item("OPDN").GetValue("DocEntry", 0).TrimEnd());
                int docNum = int.Parse(form.DataSources.DBDataSources.Item("OPDN").GetValue("DocNum", 0).TrimEnd());
                string mgmtType = ItemUtils.GetItemManageType(string.Empty, itemCode);
                // If partner or item is empty, no new entry is written, and the lookup below falls
                // back to whatever was stored earlier for this form.
                if (!string.IsNullOrEmpty(businessPartnerCode) && !string.IsNullOrEmpty(itemCode))
                {
                    QcData data = new QcData();
                    data.ItemCode = itemCode;
                    data.BpCode = businessPartnerCode;
                    data.DocEntry = documentEntry;
                    object oData = GetBatchSerialData(itemCode, mgmtType, documentEntry);
                    if (oData != null)
                    {
                        if (mgmtType == "S")
                        {
                            data.SerialNo = oData as List<int>;
                        }
                        else if (mgmtType == "B")
                        {
                            data.Batches = oData as List<string>;
                        }
                    }
                    if (GoodsReceiptPoForm.QualityControlData.ContainsKey(form.UniqueID))
                    {
                        GoodsReceiptPoForm.QualityControlData[form.UniqueID] = data;
                    }
                    else
                    {
                        GoodsReceiptPoForm.QualityControlData.Add(form.UniqueID, data);
                    }
                }
                var formUid = form.UniqueID;
                // With no stored QC data for this form there is nothing to build a test from, so
                // the click is ignored.
                if (!GoodsReceiptPoForm.QualityControlData.ContainsKey(formUid))
                    return;

                QcData dataToUse = GoodsReceiptPoForm.QualityControlData[formUid];


                // The protocol check uses the stored QcData values, not the local variables, so it
                // works on whatever entry is in the dictionary for this form.
                if (TestProtocolExists(dataToUse.ItemCode, dataToUse.BpCode))
                {
                    DataSelectorForm.FormUid = formUid;
                    // Selects protocols for the item that are enabled for purchase goods receipts
                    // (U_TrsPurGdsRcptPo = 'Y') and whose partner restriction is either empty or
                    // equals this partner.
                    DataSelectorForm.DataTable = string.Format(
                        ConnectionHolder.DbType == DatabaseType.MSSQL
                            ? "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_TrsPurGdsRcptPo = N'Y' and (isnull(U_TrsPurGdsRcptPoBp,'')='' or U_TrsPurGdsRcptPoBp='{1}')"
                            : @"SELECT ""U_TestPrclCode"", ""U_TestPrclName"", ""U_ItemCode"", ""U_RevCode"", ""U_TemplateCode"" FROM ""@DORBEFEN_OTCL"" WHERE ""U_ItemCode"" = n'{0}' AND ""U_TrsPurGdsRcptPo"" = n'Y' and (ifnull(""U_TrsPurGdsRcptPoBp"",'')='' or ""U_TrsPurGdsRcptPoBp""='{1}')",
                        dataToUse.ItemCode?.Replace("'", "''"), dataToUse.BpCode?.Replace("'", "''"));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                    DataSelectorForm.GridCaptions = new[]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")
                    };
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    DataSelectorForm.OpenForm(
                        formUid, menuEvent.CurrentForm.TypeEx, "DORBEFEN_CreateQCT", true, "", 0);
                }
                else
                {
                    // No selector is opened in this case; the user only sees the translated status
                    // bar message.
                    StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                }
            }
            catch (Exception ex)
            {
                // As when opening existing tests, errors here are logged and shown to the user.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }


        }
        /// <summary>
        /// Nothing is done after a menu click; all of the work happens in OnMenuClickBefore.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Returns the first column of every row from the batch or serial query for the item on
        /// this receipt. It returns null when the management type is neither "B" nor "S" or when
        /// the query finds no rows.
        /// </summary>
        private object GetBatchSerialData(string itemCode, string mngType, int docEntry)
        {
            try
            {
                CTRecordset recordset = null;
                if (mngType == "B")
                {
                    recordset = new ItemDetailsBaseQuerties().GetBatchData(string.Empty, itemCode, docEntry);
                }
                else if (mngType == "S")
                {
                    recordset = new ItemDetailsBaseQuerties().GetSerialData(string.Empty, itemCode, docEntry);
                }
                // For a management type other than "B" or "S", no query runs and null is returned.
                if (recordset == null)
                    return null;

                int count = recordset.RecordCount;
                if (count == 0)
                    return null;

                // The list is declared dynamic so that a single Add call in the loop accepts the
                // field value for either List<int> or List<string>; the value is converted at
                // runtime.
                dynamic ReturnList;
                if (mngType == "S")
                {
                    ReturnList = new List<int>();
                }
                else
                {
                    ReturnList = new List<string>();
                }

                // RecordCount is read once, and MoveNext advances the cursor after each row is
                // read, so exactly count rows are collected.
                for (int i = 0; i < count; i++)
                {
                    if (mngType == "S")
                    {
                        ReturnList.Add(recordset.Fields.Item(0).Value);
                    }
                    else
                    {
                        ReturnList.Add(recordset.Fields.Item(0).Value);
                    }
                    recordset.MoveNext();
                }

                return ReturnList;
            }
            catch (Exception ex)
            {
                // Any failure is thrown again as a new Exception with the same message and the
                // original as its inner exception.
                throw new Exception(ex.Message, ex);
            }
        }
        /// <summary>
        /// Returns true when at least one test protocol matches the item and partner; the recordset
        /// is disposed on return.
        /// </summary>
        private bool TestProtocolExists(string itemCode, string bpCode)
        {
            using (var qcRecordSet = new QualityControlBaseQueries().TestProtocolExists(string.Empty, itemCode, bpCode))
            {
                if (qcRecordSet.RecordCount > 0)
                    return true;
                return false;
            }
        }
    }
}
