/*
 * Reacts to menu clicks on the complaint form after they run. Matrix add and delete entries go to
 * MatrixContextMenuManager, and each known menu UID is routed to a handler. Most handlers create a
 * complaint document through UdoFactoryClass, fill it from the open form with LoadFromForm, and
 * then read fields from it to open another form, a plugin view or a data selector. Values reach
 * the opened forms through static properties set just before LoadForm or OpenForm is called, and
 * through FormDataHolder. The batch row to trace comes from the shared
 * ComplaintContextMenuInitializer.Row, and the temporary batch submenus are removed from menu 1280
 * after each use.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.DI.Tools.SerieSelection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.DataConverter.ViewRetrievers;
    using CylaLia.ProcessForce.Tools.BatchTraceability;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.SAP.Activity;
    using CylaLia.ProcessForce.UI.Events.SAP.Item;
    using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
    using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;
    using CylaLia.ProcessForce.UI.Forms.Custom.RemarkDialog;
    using CylaLia.ProcessForce.UI.Forms.SAP.QualityControl.Complaint;
    using PostSharp.Patterns.Diagnostics;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using ComplaintDocument = CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint;

    [EnableEvent("DORBEFEN_Complaint")]
    internal class ComplaintContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// No work is done before the click; every action is handled in OnMenuClickAfter.
        /// </summary>
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Loads the complaint from the form and passes its DocNum, DocEntry, item code and
        /// business partner code, as strings where needed, to AcctivityAssigner under the
        /// DORBEFEN_Complaint type.
        /// </summary>
        private void CreateActivity(SAPbouiCOM.Form form)
        {
            // The factory result is cast through dynamic to IComplaint and to UIUDOBean, so the
            // same object can be filled by LoadFromForm and then read through the complaint
            // interface.
            var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);

            var complaintUdo = (IComplaint)udoDocument;
            ((UIUDOBean)complaintUdo).LoadFromForm(form);

            AcctivityAssigner.AssignActivity("DORBEFEN_Complaint", complaintUdo.DocNum.ToString(), complaintUdo.DocEntry.ToString(), complaintUdo.U_ItemCode, complaintUdo.U_BpCode);
        }

        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            // The activity report form takes its document type and DocEntry from static
            // properties, so both are assigned before LoadForm is called below.
            ActivityReportForm.DocType = "DORBEFEN_Complaint";
            var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);

            var complaintUdo = (IComplaint)udoDocument;
            ((UIUDOBean)complaintUdo).LoadFromForm(form);

            ActivityReportForm.DocEntry = complaintUdo.DocEntry.ToString();
            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The matrix add and delete checks do not return, so the switch below still runs for
            // the same menu UID afterwards.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A newly created complaint object is handed to the manager with the click event,
                // and the context menu for this event is disposed of once the row is added.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint) as IComplaint);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint) as IComplaint);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // The switch runs on every click, including those already handled as matrix add or
            // delete above; UIDs not listed here do nothing.
            string menuId = menuEvent.MenuUID;

            switch (menuId)
            {
                // For menu 1282 the series combo is reloaded with the complaint series in add
                // mode, and the default series and its next number are written to row 0 of the
                // @DORBEFEN_OCPL data source.
                case "1282":
                    (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_Complaint", SAPbouiCOM.BoSeriesMode.sf_Add);
                    // docNum starts at 0 and is filled through the ref parameter, so 0 is what
                    // reaches the form if the helper leaves it unchanged.
                    int docNum = 0;
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_Complaint", ref docNum, null);
                    SAPbouiCOM.DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");
                    dataSource.SetValue("Series", 0, series.ToString());
                    dataSource.SetValue("DocNum", 0, docNum.ToString());
                    ComplaintDocument.UpdateAutoManagedAttribute(menuEvent.CurrentForm, false);

                    break;
                case "DORBEFEN_MORAddActVty":
                    this.CreateActivity(menuEvent.CurrentForm);
                    break;
                case "DORBEFEN_MORActRpt":
                    this.OpenActivityReport(menuEvent.CurrentForm);
                    break;
                case "DORBEFEN_OpClRemarks":
                    this.OpeningAndClosingRemarks(menuEvent.CurrentForm);
                    break;

                // Opens the batch traceability form for the batch on the chosen row of the
                // complaint's Batches lines.
                case "Cmpl_BtTr":
                    try
                    {
                        var form = menuEvent.CurrentForm;
                        var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                        var udoComplaint = (IComplaint)udoDocument;
                        ((UIUDOBean)udoComplaint).LoadFromForm(form);
                        // Row is treated as 1-based and 0 means no row was picked; it must also be
                        // at most Batches.Count, so the last row can be traced. With three
                        // batch lines, Row 1, 2 or 3 passes, while Row 0 or 4 is skipped.
                        if (ComplaintContextMenuInitializer.Row <= udoComplaint.Batches.Count && ComplaintContextMenuInitializer.Row != 0)
                        {
                            // SetCurrentLine takes a 0-based index, so Row 2 selects the second
                            // batch line before U_Batch is read.
                            udoComplaint.Batches.SetCurrentLine(ComplaintContextMenuInitializer.Row - 1);
                            string batch = udoComplaint.Batches.U_Batch;
                            string itemCode = udoComplaint.U_ItemCode;

                            // The lookup needs both values; if the batch or the item code is null
                            // or empty, only a status bar message is shown and no form opens.
                            if (!string.IsNullOrEmpty(batch) && !string.IsNullOrEmpty(itemCode))
                            {
                                // The form is loaded first and its ItemCode, Batch and SysNumber
                                // user data sources are filled afterwards; SysNumber is looked up
                                // from the item code and batch.
                                var loadedForm = FormDispatcher.Dispatch("DORBEFEN_BTCr").LoadForm();
                                loadedForm.DataSources.UserDataSources.Item("ItemCode").ValueEx = itemCode;
                                loadedForm.DataSources.UserDataSources.Item("Batch").ValueEx = batch;

                                loadedForm.DataSources.UserDataSources.Item("SysNumber").ValueEx =
                                    BatchTraceabilityDataRetriever.GetSystemNo("", itemCode, batch);
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error while loading or opening is logged and shown, and the finally
                        // block below still removes the submenu.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logSAP: true, ex: ex);
                    }
                    finally
                    {
                        // The finally block always removes the temporary submenu from menu 1280,
                        // whether or not the form opened or an exception was raised. This keeps
                        // the entry from staying in the right-click menu for the next click.
                        var menu = ConnectionHolder.Application.Menus.Item("1280");
                        if (menu.SubMenus.Exists("Cmpl_BtTr"))
                        {
                            menu.SubMenus.RemoveEx("Cmpl_BtTr");
                        }
                    }

                    break;
                // Takes the same steps as the traceability entry, but opens the CT_BT_Overview
                // plugin form and passes the item code and the batch's system number as parameters
                // instead of filling a loaded form.
                case "Cmpl_BtTr360":
                    try
                    {
                        var form = menuEvent.CurrentForm;
                        var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                        var udoComplaint = (IComplaint)udoDocument;
                        ((UIUDOBean)udoComplaint).LoadFromForm(form);
                        // Same row rule as the traceability entry above: Row is 1-based, and 0 or
                        // a value past Batches.Count is ignored.
                        if (ComplaintContextMenuInitializer.Row <= udoComplaint.Batches.Count && ComplaintContextMenuInitializer.Row != 0)
                        {
                            udoComplaint.Batches.SetCurrentLine(ComplaintContextMenuInitializer.Row - 1);
                            string batch = udoComplaint.Batches.U_Batch;
                            string itemCode = udoComplaint.U_ItemCode;

                            if (!string.IsNullOrEmpty(batch) && !string.IsNullOrEmpty(itemCode))
                            {
                                var sysNum = BatchTraceabilityDataRetriever.GetSystemNo("", itemCode, batch);
                                FormOpener.OpenAppEnginePluginForm("CT_BT_Overview", new Dictionary<string, string> { { "ItemCode", itemCode }, { "SysNum", sysNum } });
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and shown, and the finally block still runs.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logSAP: true, ex: ex);
                    }
                    finally
                    {
                        // As for Cmpl_BtTr, the Cmpl_BtTr360 entry is removed from menu 1280
                        // whatever the outcome, and Exists is checked first so RemoveEx is called
                        // only for an entry that is there.
                        var menu = ConnectionHolder.Application.Menus.Item("1280");
                        if (menu.SubMenus.Exists("Cmpl_BtTr360"))
                        {
                            menu.SubMenus.RemoveEx("Cmpl_BtTr360");
                        }
                    }

                    break;
                case "DORBEFEN_CPL_CreateQCTest":
                    CreateQCTest(menuEvent.CurrentForm);
                    break;
                case "DORBEFEN_CPL_OpenQCTest":
                    this.OpenExistingQCT(menuEvent.CurrentForm);
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick a test protocol for the complaint's item and business partner,
        /// opening the data selector with DORBEFEN_CreateQCT as its target.
        /// </summary>
        [Log]
        internal static void CreateQCTest(SAPbouiCOM.Form form)
        {
            // The method works only in OK mode, where the form shows a saved complaint with no
            // pending edits; in add, find or update mode it returns at once.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                return;

            try
            {
                var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);

                var ComplaintUdo = (IComplaint)udoDocument;
                ((UIUDOBean)ComplaintUdo).LoadFromForm(form);

                // U_BpCode is the value used to filter on U_TrsPurGdsRcptPoBp, both in the
                // protocol check and in the selector query.
                var recceivingPoNo = ComplaintUdo.U_BpCode;
                var itemCode = ComplaintUdo.U_ItemCode;
                var parentFormUID = form.UniqueID;
                // The selector opens only when TestProtocolExists reports a match for the item
                // code, the U_TrsCpl column and the business partner column with its value.
                if (CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
                    .QualityControlTestTools.TestProtocolExists(itemCode, "", "", "U_TrsCpl", "U_TrsPurGdsRcptPoBp",
                        recceivingPoNo))
                {
                    DataSelectorForm.FormUid = parentFormUID;
                    // The query is chosen by DbType: MS SQL uses brackets and isnull, the other
                    // form uses double quotes and ifnull. It lists protocols for the item with
                    // U_TrsCpl = 'Y' whose business partner field is empty or equals the
                    // complaint's. Both values pass through EscapeSqlValue, so an item code AB'1
                    // is written as AB''1 inside the literal.
                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MsSql ? "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_TrsCpl = N'Y' and (isnull(U_TrsPurGdsRcptPoBp,'')='' or U_TrsPurGdsRcptPoBp='{1}')" : "SELECT \"U_TestPrclCode\", \"U_TestPrclName\", \"U_ItemCode\", \"U_RevCode\", \"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_TrsCpl\" = n'Y' and (ifnull(\"U_TrsPurGdsRcptPoBp\",'')='' or \"U_TrsPurGdsRcptPoBp\"='{1}')", EscapeSqlValue(itemCode), EscapeSqlValue(recceivingPoNo));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                    // The five captions follow the five selected columns in order: code, name,
                    // item code, revision and template.
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"), Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"), Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"), Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"), Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode") };
                    DataSelectorForm.AutoCallWhenOneResult = false;
                    // The loaded complaint is stored under the parent form's UID before the
                    // selector opens, so the DORBEFEN_CreateQCT callback can read it.
                    FormDataHolder.SetResource(parentFormUID, "ComplUdo", ComplaintUdo);
                    DataSelectorForm.OpenForm(parentFormUID, form.TypeEx, "DORBEFEN_CreateQCT", true);
                }
                else
                {
                    // When no protocol matches, only a status message is shown and nothing is
                    // stored in FormDataHolder.
                    StatusBarTools.DisplayMessage("DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                    return;
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors from loading the complaint, the protocol check or opening the selector
                // are logged and shown.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logSAP: true, ex: ex);
            }
        }

        /// <summary>
        /// Lists the QC tests that match this complaint's number and item code in a data selector
        /// with DORBEFEN_OpenQCT as its target; like CreateQCTest it does nothing unless the form
        /// is in OK mode.
        /// </summary>
        private void OpenExistingQCT(SAPbouiCOM.Form form)
        {
            try
            {
                // The mode check is inside the try, so the return happens before any complaint is
                // loaded.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    return;
                var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                var ComplaintUdo = (IComplaint)udoDocument;
                ((UIUDOBean)ComplaintUdo).LoadFromForm(form);

                var complaintNo = ComplaintUdo.U_ComplaintNo;
                var itemCode = ComplaintUdo.U_ItemCode;

                string parentFormUID = form.UniqueID;
                DataSelectorForm.FormUid = parentFormUID;
                // The query selects 23 columns from @DORBEFEN_OQCT in a fixed order, which
                // GridVisibles and GridCaptions below follow position by position; DocEntry comes
                // last.
                DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MsSql ? "SELECT " +
 " U_TransType, U_MnfOrder, U_MnfOprCode, U_QcTestNo, U_Description, U_ItemCode, U_UoM, U_RevCode, U_WhsCode, U_ComplaintNo" +
 ",U_PrjCode,Series, DocNum, U_InsCode, U_Status, U_Created, U_Start, U_OnHold, U_WaitingNcmr, U_Closed, U_TestStatus, U_PassFailDate, DocEntry FROM [@DORBEFEN_OQCT] WHERE " +
 "U_ItemCode = N'{0}' AND U_ComplaintNo = N'{1}' " : "SELECT " +
 "\"U_TransType\", \"U_MnfOrder\", \"U_MnfOprCode\", \"U_QcTestNo\", \"U_Description\", \"U_ItemCode\", \"U_UoM\", \"U_RevCode\", \"U_WhsCode\", \"U_ComplaintNo\"" +
 ",\"U_PrjCode\",\"Series\", \"DocNum\", \"U_InsCode\", \"U_Status\", \"U_Created\", \"U_Start\", \"U_OnHold\", \"U_WaitingNcmr\", \"U_Closed\", \"U_TestStatus\", \"U_PassFailDate\", \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE " +
 "\"U_ItemCode\" = n'{0}' AND \"U_ComplaintNo\" = n'{1}' ", EscapeSqlValue(itemCode), EscapeSqlValue(Convert.ToString(complaintNo)));
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDataSelector_Title");
                // There are 23 flags, one per selected column; only the last is false, which hides
                // DocEntry in the grid.
                DataSelectorForm.GridVisibles = new bool[] { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false };
                // The 22 captions cover the 22 visible columns in query order, from U_TransType to
                // U_PassFailDate; the hidden DocEntry column has none.
                DataSelectorForm.GridCaptions = new string[] {
    Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
    Translation.GetTranslatedMessage("DORBEFEN_DocumentNumber"),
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
                DataSelectorForm.AutoCallWhenOneResult = false;
                // The selector is given the parent form's UID and type along with the target name;
                // unlike CreateQCTest, no complaint is stored in FormDataHolder first.
                DataSelectorForm.OpenForm(parentFormUID, form.TypeEx, "DORBEFEN_OpenQCT", true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, logSAP: true, ex: ex);
            }
        }

        /// <summary>
        /// Passes the complaint's U_Header and U_Footer and the parent form UID to the remarks form
        /// through its static properties, loads that form, and records its UniqueID on the
        /// complaint form.
        /// </summary>
        private void OpeningAndClosingRemarks(SAPbouiCOM.Form form)
        {
            var udoDocument = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);

            var ComplaintUdo = (IComplaint)udoDocument;
            ((UIUDOBean)ComplaintUdo).LoadFromForm(form);
            // These static values are set first, so they are already in place when LoadForm runs
            // below.
            OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
            OpeningAndClosingRemarksForm.Header = ComplaintUdo.U_Header;
            OpeningAndClosingRemarksForm.Footer = ComplaintUdo.U_Footer;


            SAPbouiCOM.Form loadedForm = FormDispatcher.Dispatch("DORBEFEN_OpnAndClsRemarks").LoadForm();

            try
            {
                // An error from Add, such as when ChildUID was added on an earlier open of the
                // remarks form, is ignored, and the Item call below then sets the value.
                form.DataSources.UserDataSources.Add("ChildUID", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 120);
            }
            catch (Exception)
            {

            }

            // ChildUID always ends up holding the UID of the remarks form opened last, overwriting
            // any earlier value.
            form.DataSources.UserDataSources.Item("ChildUID").Value = loadedForm.UniqueID;
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside a quoted SQL literal; for example A'B
        /// becomes A''B. A null value stays null, and string.Format then writes it as an empty
        /// string.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
