/*
 * Handles the context-menu clicks on the complaint form after they happen. Matrix add and delete
 * rows go to the shared matrix helper. Named menu entries start new-document setup, activity
 * creation, the activity report, opening and closing remarks, batch traceability, or QC test
 * selection. Most actions first build an empty complaint through the factory and call
 * LoadFromForm, so they work on the values currently on screen. The two batch actions read the
 * matrix row from ComplaintContextMenuInitializer.Row and remove their own menu entry when they
 * finish.
 */
#pragma warning disable CS1591, CS1573, CS0419, CS0168, CS1584, CS0129, CS1574

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.BatchTraceability;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.OpeningAndClosingRemarks;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using ComplaintDocument = CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint;
using IComplaint = CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.IComplaint;
using MatrixContextMenuManager =
    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;
using UIUDOBean = CylaLia.ProcessForce.API.Core.UIUDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    /// <summary>
    /// Only events for the DORBEFEN_Complaint form type reach this handler. All work happens after
    /// the click, in OnMenuClickAfter.
    /// </summary>
    [EnableEvent("DORBEFEN_Complaint")]
    class ComplaintContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so no click is blocked or changed before the platform handles it.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Sends the complaint's DocNum, DocEntry, item code and business partner code to the
        /// activity assigner, using the values read from the form.
        /// </summary>
        private void CreateActivity(SAPbouiCOM.Form form)
        {
            IComplaint complaint = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
            complaint.LoadFromForm(form);
            // DocNum and DocEntry are passed as strings, so a complaint that has not been saved
            // passes whatever numbers LoadFromForm produced.
            AcctivityAssigner.AssignActivity("DORBEFEN_Complaint", complaint.DocNum.ToString(),
                complaint.DocEntry.ToString(), complaint.U_ItemCode,complaint.U_BpCode);
        }

        /// <summary>
        /// Fills the static DocType and DocEntry on ActivityReportForm, then loads the report form,
        /// so the report gets this complaint's entry through those statics.
        /// </summary>
        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            ActivityReportForm.DocType = "DORBEFEN_Complaint";
            IComplaint doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
            doc.LoadFromForm(form);
            ActivityReportForm.DocEntry = doc.DocEntry.ToString();
            FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm();
        }

        /// <summary>
        /// The matrix add/delete check runs first and does not return, so the MenuUID switch below
        /// is still evaluated for the same event.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // GetContextMenuEventType is called up to twice per click, once for each branch. A
            // fresh empty complaint is passed in so the helper works against the complaint
            // document type.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                MatrixContextMenuManager.AddRow(menuEvent,
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Complaint) as IComplaint);
                // The context menu is disposed right after the row change, both for add and for
                // delete.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                     MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent,
                    UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Complaint) as IComplaint);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            switch (menuEvent.MenuUID)
            {
                // For menu 1282 the series combo is filled for add mode, and the form's header
                // data source gets the default series and its next number.
                case "1282":

                    (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries(
                        "DORBEFEN_Complaint", BoSeriesMode.sf_Add);

                    // Filled by reference in GetDefaultSeriesForDocument and then written as
                    // DocNum. The 0 here is only the starting value.
                    int selected = 0;

                    int seriesId = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty),
                        "DORBEFEN_Complaint",
                        ref selected);

                    DBDataSource dbDataSource =
                        menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OCPL");

                    // Row 0 of @DORBEFEN_OCPL is the header record, so Series and DocNum are set
                    // for the document being added.
                    dbDataSource.SetValue("Series", 0, seriesId.ToString());
                    dbDataSource.SetValue("DocNum", 0, selected.ToString());

                    // Runs after the series values are written, with false as the flag.
                    ComplaintDocument.UpdateAutoManagedAttribute(menuEvent.CurrentForm, false);
                    break;
                case "DORBEFEN_MORAddActVty":
                    CreateActivity(menuEvent.CurrentForm);
                    break;

                case "DORBEFEN_MORActRpt":
                    OpenActivityReport(menuEvent.CurrentForm);
                    break;

                case "DORBEFEN_OpClRemarks":
                    OpeningAndClosingRemarks(menuEvent.CurrentForm);
                    break;
                // Opens the batch traceability form for the batch row that was right-clicked and
                // fills in its item code, batch and system number.
                case "Cmpl_BtTr":
                    try
                    {
                        IComplaint complaint =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                        complaint.LoadFromForm(menuEvent.CurrentForm);
                        // Row is 1-based and 0 means no row. With 2 batch lines, Row 2 selects
                        // line index 1, while Row 3 or Row 0 skips everything, and no message is
                        // shown.
                        if (ComplaintContextMenuInitializer.Row <= complaint.Batches.Count &&
                            ComplaintContextMenuInitializer.Row != 0)
                        {
                            complaint.Batches.SetCurrentLine(ComplaintContextMenuInitializer.Row - 1);
                            string batch = complaint.Batches.U_Batch;
                            string itemcode = complaint.U_ItemCode;

                            // Both the batch on the chosen line and the complaint's header item
                            // code are needed. If either is empty, a translated status message is
                            // shown instead.
                            if (!string.IsNullOrEmpty(batch) && !string.IsNullOrEmpty(itemcode))
                            {
                                SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_BTCr")
                                    .LoadForm();
                                form.DataSources.UserDataSources.Item("ItemCode").ValueEx = itemcode;
                                form.DataSources.UserDataSources.Item("Batch").ValueEx = batch;
                                // The system number is looked up from the item code and batch. The
                                // empty first argument is passed as it stands.
                                form.DataSources.UserDataSources.Item("SysNumber").ValueEx =
                                    BatchTraceabilityDataRetriever.GetSystemNo("", itemcode, batch);
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage(
                                    "DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // The batch entry is removed from menu 1280 whether the form opened, a
                        // message was shown or an exception was reported, so the next right-click
                        // starts without it.
                        SAPbouiCOM.MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                        if (oMenuItem.SubMenus.Exists("Cmpl_BtTr"))
                            oMenuItem.SubMenus.RemoveEx("Cmpl_BtTr");
                    }
                    break;

                // Same row and field checks as Cmpl_BtTr, but it opens the CT_BT_Overview plugin
                // form and passes the item code and system number as named parameters.
                case "Cmpl_BtTr360":
                    try
                    {
                        IComplaint complaint =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                        complaint.LoadFromForm(menuEvent.CurrentForm);
                        if (ComplaintContextMenuInitializer.Row <= complaint.Batches.Count &&
                            ComplaintContextMenuInitializer.Row != 0)
                        {
                            complaint.Batches.SetCurrentLine(ComplaintContextMenuInitializer.Row - 1);
                            string batch = complaint.Batches.U_Batch;
                            string itemcode = complaint.U_ItemCode;

                            if (!string.IsNullOrEmpty(batch) && !string.IsNullOrEmpty(itemcode))
                            {
                                string syscode = BatchTraceabilityDataRetriever.GetSystemNo("", itemcode, batch);
                                FormOpener.OpenAppEnginePluginForm("CT_BT_Overview", new System.Collections.Generic.Dictionary<string, string>
                                {
                                    { "ItemCode", itemcode },
                                    {"SysNum",syscode}
                                });

                            }
                            else
                            {
                                StatusBarTools.DisplayMessage(
                                    "DORBEFEN_Complaint_ItemCode_Batch_Required_For_Pert");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // The batch entry is removed from menu 1280 whether the form opened, a
                        // message was shown or an exception was reported, so the next right-click
                        // starts without it.
                        SAPbouiCOM.MenuItem oMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                        if (oMenuItem.SubMenus.Exists("Cmpl_BtTr360"))
                            oMenuItem.SubMenus.RemoveEx("Cmpl_BtTr360");
                    }
                    break;
                // Starts test protocol selection for a new QC test. It only acts when the form is
                // in OK mode.
                case "DORBEFEN_CPL_CreateQCTest":
                    CreateQCTest(menuEvent.CurrentForm);
                    break;
                case "DORBEFEN_CPL_OpenQCTest":
                    this.OpenExistingQCT(menuEvent.CurrentForm);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Passes the complaint header and footer texts to the remarks form through its statics,
        /// opens the form, and records the child form's UID on the parent.
        /// </summary>
        private void OpeningAndClosingRemarks(SAPbouiCOM.Form form)
        {
            IComplaint order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
            order.LoadFromForm(form);
            // ParentFormUID is set before the child form loads, along with Header and Footer taken
            // from the loaded complaint.
            OpeningAndClosingRemarksForm.ParentFormUID = form.UniqueID;
            OpeningAndClosingRemarksForm.Header = order.U_Header;
            OpeningAndClosingRemarksForm.Footer = order.U_Footer;

            SAPbouiCOM.Form childForm =
                FormDispatcher.Dispatch("DORBEFEN_OpnAndClsRemarks").LoadForm();
            try
            {
                // Any exception from Add is ignored, so a second call on the same form goes on to
                // the lookup below, which then depends on ChildUID already existing.
                form.DataSources.UserDataSources.Add("ChildUID", BoDataType.dt_SHORT_TEXT, 120);
            }
            catch (Exception e)
            {
            }

            // The value is overwritten on every call, so it always holds the most recently opened
            // remarks form.
            form.DataSources.UserDataSources.Item("ChildUID").Value = childForm.UniqueID;
        }

        /// <summary>
        /// Internal and static, so it can be called from outside this handler. It returns quietly
        /// in any mode other than OK mode, for example while the document is unsaved or being
        /// edited.
        /// </summary>
        internal static void CreateQCTest(SAPbouiCOM.Form form)
        {
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return;
            try
            {
                IComplaint complaint =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                complaint.LoadFromForm(form);

                string businessPartner = complaint.U_BpCode;
                string itemCode = complaint.U_ItemCode;

                string uid = form.UniqueID;

                // Checks first that at least one protocol fits this item and business partner.
                // Without a match the selector is never opened and the status bar explains why.
                if (QualityControlTestTools.TestProtocolExists(itemCode,
                    "U_TrsCpl",
                    "U_TrsPurGdsRcptPoBp",
                    businessPartner))
                {
                    DataSelectorForm.FormUid = uid;

                    // Lists protocols for the item that are flagged for complaints, where the
                    // business partner field is empty or equals the complaint's partner. The MSSQL
                    // branch uses brackets and isnull; the other branch uses quoted identifiers
                    // and ifnull.
                    DataSelectorForm.DataTable = string.Format(
                        ConnectionHolder.DbType == DatabaseType.dt_MSSQL
                            ? "SELECT U_TestPrclCode, U_TestPrclName, U_ItemCode, U_RevCode, U_TemplateCode FROM [@DORBEFEN_OTCL] WHERE U_ItemCode = N'{0}' AND U_TrsCpl = N'Y' and (isnull(U_TrsPurGdsRcptPoBp,'')='' or U_TrsPurGdsRcptPoBp='{1}')"
                            : "SELECT \"U_TestPrclCode\", \"U_TestPrclName\", \"U_ItemCode\", \"U_RevCode\", \"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_TrsCpl\" = n'Y' and (ifnull(\"U_TrsPurGdsRcptPoBp\",'')='' or \"U_TrsPurGdsRcptPoBp\"='{1}')",
                        EscapeSqlLiteral(itemCode),
                        EscapeSqlLiteral(businessPartner));

                    DataSelectorForm.Title =
                        Translation.GetTranslatedMessage("DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_Title");
                    // Five captions, one for each selected column, in the same order as the
                    // SELECT.
                    DataSelectorForm.GridCaptions = new[]
                    {
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolCode"),
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TestProtocolName"),
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                        Translation.GetTranslatedMessage(
                            "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_TemplateCode")
                    };

                    // The selector is shown even when the query returns one protocol, so the user
                    // always confirms the choice.
                    DataSelectorForm.AutoCallWhenOneResult = false;

                    // The loaded complaint is stored under the form UID for the handler of the
                    // DORBEFEN_CreateQCT callback.
                    FormDataHolder.SetResource(uid, "ComplUdo", complaint);

                    // The selector gets the parent form's UID and type plus the callback name
                    // DORBEFEN_CreateQCT, which identifies the action to run when a row is picked.
                    DataSelectorForm.OpenForm(uid,
                        form.TypeEx,
                        "DORBEFEN_CreateQCT");
                }
                else
                {
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_GoodsReceiptPo_NoTestProtocolsAreAvailableForSelectedItemAndBusinessPartner");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the query setup or the selector, is logged and shown
                // rather than thrown back into the menu event.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Lists the existing QC tests for this complaint's item and complaint number so one can be
        /// opened. Like CreateQCTest, it only acts in OK mode.
        /// </summary>
        private void OpenExistingQCT(SAPbouiCOM.Form form)
        {
            try
            {
                if (form.Mode != BoFormMode.fm_OK_MODE)
                    return;

                IComplaint complaint =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Complaint);
                complaint.LoadFromForm(form);

                // The complaint number is an int and is formatted into the query as is. Only the
                // item code goes through EscapeSqlLiteral.
                int complaintNo = complaint.U_ComplaintNo;
                string itemCode = complaint.U_ItemCode;

                string uid = form.UniqueID;


                DataSelectorForm.FormUid = uid;

                DataSelectorForm.DataTable = string.Format(
                    ConnectionHolder.DbType == DatabaseType.dt_MSSQL
                        ? "SELECT  U_TransType, U_MnfOrder, U_MnfOprCode, U_QcTestNo, U_Description, U_ItemCode, U_UoM, U_RevCode, U_WhsCode, U_ComplaintNo,U_PrjCode,Series, DocNum, U_InsCode, U_Status, U_Created, U_Start, U_OnHold, U_WaitingNcmr, U_Closed, U_TestStatus, U_PassFailDate, DocEntry FROM [@DORBEFEN_OQCT] WHERE U_ItemCode = N'{0}' AND U_ComplaintNo = N'{1}' "
                        : "SELECT \"U_TransType\", \"U_MnfOrder\", \"U_MnfOprCode\", \"U_QcTestNo\", \"U_Description\", \"U_ItemCode\", \"U_UoM\", \"U_RevCode\", \"U_WhsCode\", \"U_ComplaintNo\",\"U_PrjCode\",\"Series\", \"DocNum\", \"U_InsCode\", \"U_Status\", \"U_Created\", \"U_Start\", \"U_OnHold\", \"U_WaitingNcmr\", \"U_Closed\", \"U_TestStatus\", \"U_PassFailDate\", \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE \"U_ItemCode\" = n'{0}' AND \"U_ComplaintNo\" = n'{1}' ",
                    EscapeSqlLiteral(itemCode),
                    complaintNo);

                DataSelectorForm.Title =
                    Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsDataSelector_Title");
                // 23 flags for the 23 selected columns. Only the last flag is false, which hides
                // DocEntry.
                DataSelectorForm.GridVisibles = new[]
                {
                    true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true,
                    true, true, true, true, true, false
                };
                // 22 captions, matched by position to the 22 visible columns, from U_TransType
                // through U_PassFailDate.
                DataSelectorForm.GridCaptions = new[]
                {
                    Translation.GetTranslatedMessage("DORBEFEN_TransactionType"),
                    Translation.GetTranslatedMessage("DORBEFEN_DocumentNumber"),
                    Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_QCTNo"),
                    Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD"),
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_ItemCode"),
                    Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD"),
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_GoodsReceiptPo_TestProtocolsDataSelector_RevCode"),
                    Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD"),
                    Translation.GetTranslatedMessage(
                        "DORBEFEN_PurchaseGoodsReturn_ComplaintDocNumColumnCaption"),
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
                // As in CreateQCTest, a single matching test is still listed instead of being
                // opened directly.
                DataSelectorForm.AutoCallWhenOneResult = false;

                // The callback name DORBEFEN_OpenQCT tells the selector which action handles the
                // chosen row.
                DataSelectorForm.OpenForm(uid,
                    form.TypeEx,
                    "DORBEFEN_OpenQCT");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Doubles every single quote, so O'Brien becomes O''Brien inside the N'...' literal. Null
        /// input gives null, which string.Format writes as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
