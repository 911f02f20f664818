/*
 * Handles item events on the complaint form, which is the only state carried between events.
 * Almost every handler builds a fresh complaint document, fills it with LoadFromForm, changes
 * fields or lines, and writes it back with LoadToForm, often inside Freeze(true)/Freeze(false).
 * Link buttons and matrix links open related records. Choose-from-list "before" handlers either
 * narrow a list's Conditions from database lookups keyed by item, transaction type and source
 * document, or open the shared DataSelector form. For DataSelector lookups, the before handler
 * records dataSelectorType and OnDataSelectionAfter reads it, applies the chosen row and resets
 * it. Form and item COM objects taken from the form are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Complaint;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using ComplaintDocument = CylaLia.ProcessForce.API.Documents.QualityControl.Complaint.Complaint;
using Conditions = SAPbouiCOM.Conditions;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    internal partial class ComplaintEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the size baseline used by CalculateMatrixWidth, lists the controls whose changes
        /// trigger the defaulting in OnValidateAfter, and prepares the two resize helpers that
        /// OnFormResizeAfter relies on.
        /// </summary>
        public ComplaintEventHandler()
        {
            isInitResizing = true;
            // Default and current sizes start equal at 750 x 490, so a later resize is measured
            // against this baseline until CalculateMatrixWidth moves the current values.
            defaultFormHeight = 490;
            defaultFormWidth = 750;
            currentFormHeight = 490;
            currentFormWidth = 750;

            // An empty dataSelectorType matches none of the branches in OnDataSelectionAfter, so a
            // selection that arrives with no lookup pending changes nothing.
            dataSelectorType = "";

            // OnValidateAfter acts only when the validated item's UID is in this list, the item
            // changed and the form is not in find mode. A control missing from the list gets no
            // default values when it changes.
            validatingControls = new List<string>();
            validatingControls.Add("CplNoTbx");
            validatingControls.Add("BpCodTbx");
            validatingControls.Add("StatusCmb");
            validatingControls.Add("ItmCodTbx");
            validatingControls.Add("cplRsnMtx");
            validatingControls.Add("cplBnMtx");
            validatingControls.Add("cplSnMtx");
            validatingControls.Add("cplAttMtx");

            // Must run before the first resize event, because OnFormResizeAfter calls
            // formresizer.Resize whenever the form is visible.
            InitializeFormResizeInfo();
            // OnFormResizeAfter uses this helper both to decide whether to skip a resize and to
            // adjust the form before the layout is recalculated.
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Dispatches on the pressed item's UID: attachment browse, display and delete buttons, and
        /// link buttons that open the related item, employee or source document. Each branch takes
        /// the form from the event and releases it in its own finally block.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on the attachment matrix are blocked unless isDisplayAttachment is true. The
            // display-button branch below sets that flag only around its own programmatic click.
            // This check is separate from the if/else chain, so it runs for every item UID.
            if (itemEvent.ItemUID == "cplAttMtx" && !isDisplayAttachment)
            {
                SetBubbleEvent(false);
            }

            // Browse fakes a double click on column 5 of the row whose 1-based number equals the
            // attachment count. For example, with 3 attachment lines it targets row 3. That click
            // raises the matrix's double-click events, which the handlers further down act on.
            if (itemEvent.ItemUID == "attBrwBtn")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // Every handler in this class uses this pattern: CreateDocument with
                    // ObjectTypes.Complaint gives an unbound complaint object, and LoadFromForm
                    // copies the form's current data sources into it, so the handler works on what
                    // is on screen rather than what is saved.
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    var matrixAttachments = form.Items.Item("cplAttMtx")
                        .Specific as Matrix;

                    // Any failure while focusing or clicking the cell is swallowed, so the press
                    // ends quietly. The finally block still releases the matrix.
                    try
                    {
                        isDisplayAttachment = false;
                        matrixAttachments.SetCellFocus(complaintDocument.Attachments.Count, 5);
                        matrixAttachments.Columns.Item(5)
                            .Cells.Item(complaintDocument.Attachments.Count)
                            .Click(BoCellClickType.ct_Double);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(matrixAttachments);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "attDspBtn")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    // GetSelectedRow returns a 1-based row, or -1 when no row is selected. The
                    // check below turns it into a 0-based line index and requires it to exist. For
                    // example, with 2 attachments and row 3 selected, 2 < 2 fails and nothing
                    // happens.
                    var currentRow = GetSelectedRow(form, "cplAttMtx");

                    if (currentRow != -1 && currentRow - 1 < complaintDocument.Attachments.Count)
                    {
                        complaintDocument.Attachments.SetCurrentLine(currentRow - 1);

                        if (!string.IsNullOrEmpty(complaintDocument.Attachments.U_FullPath))
                        {
                            var matrixAttachments = form.Items
                                .Item("cplAttMtx").Specific as Matrix;

                            try
                            {
                                // The flag is raised so that the guard at the top of this method
                                // lets the resulting matrix press through. It is lowered again in
                                // finally even if the click throws.
                                isDisplayAttachment = true;
                                matrixAttachments.Columns.Item(5)
                                    .Cells.Item(currentRow).Click();
                            }
                            finally
                            {
                                isDisplayAttachment = false;
                                Memory.ReleaseComObject(matrixAttachments);
                            }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "attDelBtn")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // The form is frozen so the reload after a deletion does not redraw row by
                    // row. The finally block unfreezes it even when loading or deleting fails.
                    form.Freeze(true);

                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    var currentRow = GetSelectedRow(form, "cplAttMtx");

                    // Same 1-based to 0-based row conversion and bounds check as the display
                    // branch. With no selection (-1), nothing is deleted.
                    if (currentRow != -1 && currentRow - 1 < complaintDocument.Attachments.Count)
                    {
                        complaintDocument.Attachments.SetCurrentLine(currentRow - 1);

                        if (!string.IsNullOrEmpty(complaintDocument.Attachments.U_Path))
                        {
                            complaintDocument.Attachments.DelRowAtPos(currentRow - 1);
                            complaintDocument.LoadToForm(form);
                        }
                    }

                    // The form is switched to update mode even when no line was deleted, for
                    // example when no row is selected or the line has no path.
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "RevLnk")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    // The default link action is cancelled before any lookup, so it never runs for
                    // this link, whatever the lookup finds.
                    SetBubbleEvent(false);

                    if (!string.IsNullOrEmpty(complaintDocument.U_ItemCode))
                    {
                        var itemDetails = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemDetails) as IItemDetails;

                        if (itemDetails.GetByItemCode(complaintDocument.U_ItemCode)
                            && !string.IsNullOrEmpty(itemDetails.Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1",
                                itemDetails.Code, ObjectTypes.ItemDetails, false);
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "OrgLnk")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    SetBubbleEvent(false);

                    if (complaintDocument.U_Originator > 0)
                    {
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee,
                            "", Convert.ToString(complaintDocument.U_Originator));
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "OwnLnk")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    SetBubbleEvent(false);

                    if (complaintDocument.U_Owner > 0)
                    {
                        ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Employee,
                            "", Convert.ToString(complaintDocument.U_Owner));
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "DocNoLnk")
            {
                var form = itemEvent.CurrentForm;
                var linkedButtonUdf = form.Items.Item("DocNoLnk")
                    .Specific as LinkedButton;

                try
                {
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    document.LoadFromForm(form);

                    // A null U_DocNo is excluded by IsNullOrEmpty. "0" or a negative value is
                    // excluded by the numeric test, and in both cases the default link action is
                    // left in place.
                    if (!string.IsNullOrEmpty(document.U_DocNo) && Convert.ToInt32(document.U_DocNo) > 0)
                    {
                        // U_TransType picks the form that shows the source document. Unknown codes
                        // open nothing, yet the default link action is still cancelled below. "PR"
                        // opens the goods-return form, "SR" the returns form. "MN" and "MO" both
                        // open the manufacturing-order form.
                        switch (document.U_TransType)
                        {
                            case "PG":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceiptPO,
                                    "", document.U_DocNo);
                                break;
                            case "PP":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseOrder,
                                    "", document.U_DocNo);
                                break;
                            case "PI":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoice,
                                    "", document.U_DocNo);
                                break;
                            case "PR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReturns,
                                    "", document.U_DocNo);
                                break;
                            case "SS":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Order,
                                    "", document.U_DocNo);
                                break;
                            case "SD":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_DeliveryNotes,
                                    "", document.U_DocNo);
                                break;
                            case "SI":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Invoice,
                                    "", document.U_DocNo);
                                break;
                            case "SR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_DeliveryNotesReturns,
                                    "", document.U_DocNo);
                                break;
                            case "MN":
                            case "MO":
                                FormOpener.OpenDocumentForm("DORBEFEN_6",
                                    document.U_DocNo, ObjectTypes.ManufacturingOrder);
                                break;
                            case "GR":
                                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceipt,
                                    "", document.U_DocNo);
                                break;
                        }

                        // The default action is cancelled for every positive document number,
                        // including transaction types that matched no case above.
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(linkedButtonUdf);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Runs before a double click on the attachment path column. If the clicked line already
        /// has a full path, the form is refreshed from the document. Otherwise
        /// IsFileDialogDisplayed is raised so that OnDoubleClickAfter treats the line as newly
        /// filled.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplAttMtx"
                && itemEvent.ColUID == "fpathCol")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    complaintDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(complaintDocument.Attachments.U_FullPath))
                    {
                        complaintDocument.LoadToForm(form);
                    }
                    else
                    {
                        // This static flag is the only link between the before and after
                        // double-click handlers. OnDoubleClickAfter lowers it again.
                        ComplaintForm.IsFileDialogDisplayed = true;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Handles link arrows inside the reasons, batches and serial-number matrices. Each branch
        /// loads the document and moves the matching line collection to the clicked row (Row - 1)
        /// before reading that line's values.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplRsnMtx")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    complaintDocument.Reasons.SetCurrentLine(itemEvent.Row - 1);

                    // For reasons, only the reason-code column opens anything. Its default action
                    // is cancelled even when the code is empty or no reason record matches.
                    if (itemEvent.ColUID == "RsnCodCol")
                    {
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(complaintDocument.Reasons.U_RsnCode))
                        {
                            // Finds the Code of the @DORBEFEN_OCRS row whose U_RsnCode equals the
                            // line's reason code. That Code is the key the reason master form is
                            // opened with. An empty result opens nothing.
                            var listOfReasonsCode = QueryManager.ExecuteSimpleQuery<string>(
                                "", "@DORBEFEN_OCRS", "Code", "U_RsnCode"
                                , complaintDocument.Reasons.U_RsnCode);

                            if (!string.IsNullOrEmpty(listOfReasonsCode))
                            {
                                FormOpener.OpenMasterDataForm(
                                    "DORBEFEN_CRS"
                                    , listOfReasonsCode
                                    , ObjectTypes.ComplaintReason
                                    , false);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "cplBnMtx")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    // The batch link works like the reason link. Only batchCol is handled, and the
                    // default action is cancelled whenever that column is clicked.
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    complaintDocument.Batches.SetCurrentLine(itemEvent.Row - 1);

                    if (itemEvent.ColUID == "batchCol")
                    {
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(complaintDocument.Batches.U_Batch))
                        {
                            // The batch alone is not the form key: item code plus batch are
                            // resolved to an additional-batch-details code, and that code opens
                            // the master data form. An empty result opens nothing.
                            var additionalBatchDetails =
                                API.Documents.QualityControl.QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty
                                    , complaintDocument.U_ItemCode, complaintDocument.Batches.U_Batch);
                            if (!string.IsNullOrEmpty(additionalBatchDetails))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85"
                                    , additionalBatchDetails
                                    , ObjectTypes.AdditionalBatchDetails
                                    , false);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            else if (itemEvent.ItemUID == "cplSnMtx")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);
                    complaintDocument.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);

                    // The serial details form is keyed by OSRN.AbsEntry, which is found by
                    // matching both ItemCode and SysNumber, because a system number alone is tied
                    // to its item.
                    var osrnAbsEntry = QueryManager.ExecuteSimpleQuery<int>("", "OSRN", "AbsEntry",
                        new[] {"ItemCode", "SysNumber"},
                        new object[] {complaintDocument.U_ItemCode, complaintDocument.SerialNumbers.U_SysNumber});

                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_SerialNumberDetails, "",
                        osrnAbsEntry.ToString());

                    // Here the default action is cancelled after the form is opened. An exception
                    // above skips this call and, with no catch, propagates after the form is
                    // released.
                    SetBubbleEvent(false);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// The "Load" user data source is a countdown of matrix-load events to suppress. While it
        /// is above zero, each load event is cancelled and the value is decremented. For example,
        /// "2" suppresses the next two loads and leaves "0".
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // A missing data source or non-numeric text throws here, and the empty catch lets
                // the load go ahead unchanged.
                var matrixLoadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (matrixLoadCounter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (matrixLoadCounter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Before a choose-from-list opens, this handler either sets the list's Conditions for the
        /// current complaint or replaces the list with the DataSelector form. Every branch runs
        /// inside the outer try, so unexpected errors are registered rather than thrown to the UI.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;

                // A revision lookup is shown through DataSelector rather than the
                // choose-from-list, listing the revisions defined for the complaint's item.
                if (chooseFromListEvent.ChooseFromListUID == "CFL_TrsRevCode")
                {
                    var form = itemEvent.CurrentForm;
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);

                    // DataSelectorForm is configured through static members, so FormUid,
                    // DataTable, Title and GridCaptions must all be set before LoadForm, and the
                    // DataSelector form reads whatever was set last.
                    DataSelectorForm.FormUid = FormUID;
                    // SQL Server and HANA differ only in identifier quoting and the N/n literal
                    // prefix. Rows come from @DORBEFEN_IDT1 for the parent item, limited to Codes
                    // that @DORBEFEN_OIDT holds for the same item. The item code is quote-escaped
                    // before it is placed in both literals.
                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.SqlServer
                            ? "SELECT U_Code, U_Description, U_Status, U_ValidFrom, U_ValidTo FROM [@DORBEFEN_IDT1] WHERE U_ParentItemCode = N'{0}' AND Code IN (SELECT Code FROM [@DORBEFEN_OIDT] WHERE U_ItemCode = N'{0}')"
                            : "SELECT \"U_Code\", \"U_Description\", \"U_Status\", \"U_ValidFrom\", \"U_ValidTo\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = n'{0}' AND \"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_OIDT\" WHERE \"U_ItemCode\" = n'{0}')"
                        , EscapeSqlValue(complaintDocument.U_ItemCode));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage(
                        "DORBEFEN_TestProtocol_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new[]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_CodeColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_DescriptionColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_StatusColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidFromColumn"),
                        Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_ValidToColumn")
                    };
                    // The column names in the SELECT become the keys of the row dictionaries later
                    // passed to OnDataSelectionAfter, which reads "U_Code" from them.
                    FormDispatcher.Dispatch("DataSelector").LoadForm();

                    // Records which lookup is pending, so OnDataSelectionAfter routes the
                    // selection to U_RevCode. Bubbling is then stopped so the standard list does
                    // not also open.
                    dataSelectorType = "revision";
                    SetBubbleEvent(false);
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_HdrBpCode")
                {
                    var form = itemEvent.CurrentForm;
                    form.ChooseFromLists.Item("CFL_HdrBpCode")
                        .SetConditions(GetBpCodeConditions(form));
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_HdrBpContactCode")
                {
                    var form = itemEvent.CurrentForm;
                    form.ChooseFromLists.Item("CFL_HdrBpContactCode")
                        .SetConditions(GetContactPersonConditions(form));
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_TrsBatch")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form);
                        // The management type is read before the empty-item-code test below, so it
                        // is also looked up with an empty item code.
                        var itemManaginType = ItemUtils.GetItemManageType("", complaintDocument.U_ItemCode);

                        // Codes "S" and "N" both reject batches for this item, using the message
                        // key for serial-managed items.
                        if (itemManaginType == "S"
                            || itemManaginType == "N")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoBatchesForSerialNoManagedItem");
                            SetBubbleEvent(false);

                            return;
                        }
                        else if (string.IsNullOrEmpty(complaintDocument.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCodeCannotBeEmpty");
                            SetBubbleEvent(false);

                            return;
                        }
                        else
                        {
                            try
                            {
                                // Convert.ToInt32 of a null string gives 0, so a missing document
                                // number fails this test. Text that isn't a number throws, and the
                                // catch shows the same message.
                                if (Convert.ToInt32(complaintDocument.U_DocNo) <= 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                    SetBubbleEvent(false);

                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                SetBubbleEvent(false);

                                return;
                            }
                        }

                        if (string.IsNullOrEmpty(complaintDocument.U_TransType))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_TransTypeIsNotDefined");
                            SetBubbleEvent(false);

                            return;
                        }

                        // "PP" is refused with a message saying batches aren't available for
                        // purchase orders.
                        if (complaintDocument.U_TransType == "PP")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoBatchesForPurchaseOrder");
                            SetBubbleEvent(false);

                            return;
                        }

                        // The list's conditions are first replaced with an empty Conditions object
                        // and then with the computed set, so no filter from an earlier opening
                        // remains.
                        var cflBatches = form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID);
                        cflBatches.SetConditions((Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions));
                        cflBatches.SetConditions(GetBatchCflConditions(form, complaintDocument.U_ItemCode,
                            Convert.ToInt32(complaintDocument.U_DocNo), complaintDocument.U_TransType));
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_TrsSerialNo"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SerialBI"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SerialIS"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SerialSS")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form);
                        var itemManaginType = ItemUtils.GetItemManageType("", complaintDocument.U_ItemCode);

                        if (itemManaginType == "B"
                            || itemManaginType == "N")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoSerialsForBatchManagedItem");
                            SetBubbleEvent(false);

                            return;
                        }
                        else if (string.IsNullOrEmpty(complaintDocument.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_ItemCodeCannotBeEmpty");
                            SetBubbleEvent(false);

                            return;
                        }
                        else
                        {
                            try
                            {
                                if (Convert.ToInt32(complaintDocument.U_DocNo) <= 0)
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                    SetBubbleEvent(false);

                                    return;
                                }
                            }
                            catch (Exception)
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_Complaint_DocNoIsNotDefined");
                                SetBubbleEvent(false);

                                return;
                            }
                        }

                        if (string.IsNullOrEmpty(complaintDocument.U_TransType))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_TransTypeIsNotDefined");
                            SetBubbleEvent(false);

                            return;
                        }

                        // As in the batch branch, "PP" shows the purchase-order message and the
                        // list does not open.
                        if (complaintDocument.U_TransType == "PP")
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_Complaint_NoSerialsForPurchaseOrder");
                            SetBubbleEvent(false);

                            return;
                        }

                        // The list that raised the event is re-filtered, so whichever of the four
                        // serial lists opened gets the conditions from GetSerialNoCflConditions.
                        var cflSerialNumbers = form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID);
                        cflSerialNumbers.SetConditions((Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions));
                        cflSerialNumbers.SetConditions(GetSerialNoCflConditions(form, complaintDocument.U_ItemCode,
                            Convert.ToInt32(complaintDocument.U_DocNo), complaintDocument.U_TransType));
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_TrsDocNo"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_PurchasingGoodsReceiptPo"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_PurchasingPurchaseOrder"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_PurchasingApInvoice"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_PurchasingGoodsReturn"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SalesSalesOrder"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SalesDelivery"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SalesArInvoice"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_SalesReturn"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_ManufacturingOrder"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_PurchasingGoodsReceipt")
                {
                    // Every source-document list shares this handler. It checks the required
                    // header fields, re-points DocNoTbx to the list for the chosen transaction
                    // type, and filters that list to matching DocEntry values.
                    var form = itemEvent.CurrentForm;
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);

                    // Manufacturing-order types "MN" and "MO" need no business partner. All other
                    // types require the partner as well as the item and transaction type.
                    string[] mandatoryFields = complaintDocument.U_TransType == "MN" || complaintDocument.U_TransType == "MO"
                        ? new[] {"U_ItemCode", "U_TransType"}
                        : new[] {"U_BpCode", "U_ItemCode", "U_TransType"};

                    // Reads the listed fields from the @DORBEFEN_OCPL data source and stops with
                    // an error message when one of them is empty.
                    if (UITools.GetDBDataSourcesValue(itemEvent.CurrentForm, "@DORBEFEN_OCPL", mandatoryFields)
                        .Find(s => string.IsNullOrEmpty(s)) != null)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ComplaintCflReqFieldsMissing");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The edit text's ChooseFromListUID is switched at run time, so one field can
                    // browse a different document table for each transaction type.
                    var editTextDocNo =
                        form.Items.Item("DocNoTbx").Specific as EditText;

                    // Each type binds its own list, always by DocEntry. An unknown type leaves the
                    // edit text bound to whatever list it had before.
                    switch (complaintDocument.U_TransType)
                    {
                        case "PG":
                            editTextDocNo.ChooseFromListUID = "CFL_PurchasingGoodsReceiptPo";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PP":
                            editTextDocNo.ChooseFromListUID = "CFL_PurchasingPurchaseOrder";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PI":
                            editTextDocNo.ChooseFromListUID = "CFL_PurchasingApInvoice";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "PR":
                            editTextDocNo.ChooseFromListUID = "CFL_PurchasingGoodsReturn";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SS":
                            editTextDocNo.ChooseFromListUID = "CFL_SalesSalesOrder";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SD":
                            editTextDocNo.ChooseFromListUID = "CFL_SalesDelivery";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SI":
                            editTextDocNo.ChooseFromListUID = "CFL_SalesArInvoice";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "SR":
                            editTextDocNo.ChooseFromListUID = "CFL_SalesReturn";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "MN":
                        case "MO":
                            editTextDocNo.ChooseFromListUID = "CFL_ManufacturingOrder";
                            editTextDocNo.ChooseFromListAlias = "DocEntry";
                            break;
                        case "GR":
                            // Goods receipts "GR" have no list binding. Instead, DataSelector
                            // lists goods-receipt lines for the item and the complaint's revision
                            // code, with both values quote-escaped.
                            DataSelectorForm.FormUid = FormUID;
                            // DocEntry and DocNum come from the OIGN header joined to the IGN1
                            // lines. The dictionary keys "DocEntry" and "DocNum" are what
                            // OnDataSelectionAfter reads back.
                            DataSelectorForm.DataTable =
                                "SELECT T1.\"DocEntry\", " +
                                "T1.\"DocNum\", " +
                                "T0.\"Dscription\", " +
                                "T0.\"U_Revision\" " +
                                "FROM \"IGN1\" T0 " +
                                "INNER JOIN \"OIGN\" T1 on T0.\"DocEntry\" = T1.\"DocEntry\" " +
                                string.Format("WHERE T0.\"ItemCode\" = '{0}' AND T0.\"U_Revision\" = '{1}'",
                                    EscapeSqlValue(complaintDocument.U_ItemCode),
                                    EscapeSqlValue(complaintDocument.U_RevCode));

                            DataSelectorForm.Title = Translation.GetTranslatedMessage(
                                "DORBEFEN_ListOfGoodsReceipts");
                            DataSelectorForm.GridCaptions = new[]
                            {
                                Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD"),
                                Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_NO_FIELD"),
                                Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemName"),
                                Translation.GetTranslatedMessage("DORBEFEN_TranslRevision")
                            };
                            // DocEntry is fetched but hidden in the grid. DocNum, item description
                            // and revision are shown.
                            DataSelectorForm.GridVisibles = new[]
                            {
                                false,
                                true,
                                true,
                                true
                            };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();

                            // This value is compared case-insensitively in OnDataSelectionAfter to
                            // fill U_DocNo and DS_DocNum.
                            dataSelectorType = "CFL_PurchasingGoodsReceipt";

                            SetBubbleEvent(false);
                            break;
                    }

                    // Conditions go to whichever list the edit text is bound to after the switch.
                    // They allow only DocEntry values from GetDocumentNo, or DocEntry 0 when none
                    // match.
                    var cFlDocumentNumber = form.ChooseFromLists.Item(editTextDocNo.ChooseFromListUID);
                    cFlDocumentNumber.SetConditions(ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions) as Conditions);
                    cFlDocumentNumber.SetConditions(GetDocumentNoCflConditions(form));
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_TrsRsnCode")
                {
                    // Reason codes are filtered to those flagged "Y" for the current complaint
                    // type. See GetReasonCodeConditions.
                    var form = itemEvent.CurrentForm;
                    form.ChooseFromLists.Item("CFL_TrsRsnCode")
                        .SetConditions(GetReasonCodeConditions(form));
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Originator"
                         || chooseFromListEvent.ChooseFromListUID == "CFL_Owner")
                {
                    // Employees are picked through DataSelector. The typed text is matched as a
                    // prefix of "first last" or "last first".
                    var form = itemEvent.CurrentForm;
                    DataSelectorForm.FormUid = FormUID;
                    string queryTable = string.Empty;

                    // HANA concatenates with || and the other database uses +. Otherwise the two
                    // queries are the same. For typed text T, the pattern is 'T%', with quotes in
                    // T doubled by EscapeSqlValue.
                    if (ConnectionHolder.DbType == DatabaseType.HANA)
                    {
                        queryTable =
                            "SELECT \"firstName\",  \"lastName\", \"empID\"" +
                            "FROM \"OHEM\" " +
                            "WHERE (\"firstName\" || ' ' || \"lastName\") like '{0}%' " +
                            "OR (\"lastName\" || ' ' || \"firstName\") like '{0}%'";
                    }
                    else
                    {
                        queryTable =
                            "SELECT \"firstName\",  \"lastName\", \"empID\"" +
                            "FROM \"OHEM\" " +
                            "WHERE (\"firstName\" + ' ' + \"lastName\") like '{0}%' " +
                            "OR (\"lastName\" + ' ' + \"firstName\") like '{0}%'";
                    }

                    // The search text comes from the field the list belongs to: OrgTbx for the
                    // originator, OwnTbx for the owner.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_Originator")
                    {
                        string value = (form.Items.Item("OrgTbx").Specific as EditText).Value;
                        queryTable = string.Format(queryTable, EscapeSqlValue(value));
                    }
                    else
                    {
                        string value = (form.Items.Item("OwnTbx").Specific as EditText).Value;
                        queryTable = string.Format(queryTable, EscapeSqlValue(value));
                    }

                    DataSelectorForm.DataTable = queryTable;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage(
                        "DORBEFEN_ListOfEmployees");
                    DataSelectorForm.GridCaptions = new[]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_FirstName"),
                        Translation.GetTranslatedMessage("DORBEFEN_LastName"),
                        Translation.GetTranslatedMessage("DORBEFEN_EmployeeNumber")
                    };
                    // A single selection is enforced, because OnDataSelectionAfter applies the
                    // employee only when exactly one row comes back.
                    DataSelectorForm.MultipleSelection = false;

                    FormDispatcher.Dispatch("DataSelector").LoadForm();

                    // The list UID itself becomes the routing key, matching the "CFL_Originator"
                    // and "CFL_Owner" branches of OnDataSelectionAfter.
                    dataSelectorType = chooseFromListEvent.ChooseFromListUID;

                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Runs after a press. Tab presses change the visible pane first, then the quality-test
        /// checkbox and the quality-test link are handled.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchFolder takes the form from the event itself and acts only on tab UIDs, so this
            // call does nothing for other items.
            SwitchFolder(itemEvent);

            var form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "QltTstCbx")
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);

                    // Any value other than "Y", including empty, clears the linked QC test and
                    // disables its field. Checking the box only re-enables the field.
                    if (complaintDocument.U_QualityTest != "Y")
                    {
                        try
                        {
                            form.Freeze(true);
                            complaintDocument.U_QcTest = "";
                            complaintDocument.LoadToForm(form);
                            form.Items.Item("QcTestTbx").Enabled = false;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    else
                    {
                        form.Items.Item("QcTestTbx").Enabled = true;
                    }
                }
                else if (itemEvent.ItemUID == "QcTestLnk")
                {
                    try
                    {
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form);
                        // The link's default action is cancelled even when no QC test entry is
                        // set.
                        SetBubbleEvent(false);

                        if (!string.IsNullOrEmpty(complaintDocument.U_QcTest))
                        {
                            FormOpener.OpenDocumentForm(
                                "DORBEFEN_OQCT"
                                , complaintDocument.U_QcTest
                                , ObjectTypes.QualityControlTest);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles results from DataSelector lookups whose master form is the complaint form. One
        /// result type creates a new QC test from a chosen test protocol, and the other opens an
        /// existing QC test.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "DORBEFEN_Complaint"
                && evargs.Values != null)
            {
                var values = evargs.Values;

                // An empty selection returns before the DataSelector statics are disposed. Only
                // the create path below disposes them.
                if (values.Count == 0)
                {
                    return;
                }

                // The create path opens a new QC test form and copies the complaint's header
                // values into it.
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    Form form = null;

                    try
                    {
                        // Only the first selected row is used. Its "U_TestPrclCode" column becomes
                        // the test protocol number.
                        if (values.Count > 0 && values[values.Keys[0]].Count > 0)
                        {
                            var qctProtocolCode = (string) values[values.Keys[0]]["U_TestPrclCode"];
                            form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                            form.Freeze(true);

                            var qcTestDocument =
                                UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.QualityControlTest) as IQualityControlTest2;
                            // LoadFromForm with true reads the freshly loaded, empty QC test form.
                            // Its fields are then overwritten and written back with
                            // LoadToFormAfterLoad.
                            qcTestDocument.LoadFromForm(form, true);

                            // The complaint document is not read from the form. It is taken from
                            // FormDataHolder under "ComplUdo" for this form UID, so that resource
                            // must have been stored before the selection arrives, or the cast or
                            // the property reads fail.
                            var complaintDocument =
                                (IComplaint) FormDataHolder.GetResource(FormUID, "ComplUdo");

                            qcTestDocument.U_TestProtocolNo = qctProtocolCode;
                            qcTestDocument.U_TransType = complaintDocument.U_TransType;
                            qcTestDocument.U_RevCode = complaintDocument.U_RevCode;
                            qcTestDocument.U_WhsCode = complaintDocument.U_WhsCode;
                            qcTestDocument.U_PrjCode = complaintDocument.U_PrjCode;
                            // The creation date is the company date, not the local clock. Every
                            // new test starts with status "CR".
                            qcTestDocument.U_Created = ConnectionHolder.GetCompanyDate("");
                            qcTestDocument.U_Status = "CR";
                            qcTestDocument.U_BpCode = complaintDocument.U_BpCode;
                            qcTestDocument.U_ComplaintNo = complaintDocument.U_ComplaintNo;
                            qcTestDocument.DS_ComplaintNo = complaintDocument.U_ComplaintNo.ToString();
                            qcTestDocument.DS_ComplaintDocEntry = complaintDocument.DocEntry.ToString();
                            qcTestDocument.DS_ComplaintDocNo = complaintDocument.DocNum.ToString();
                            qcTestDocument.SetDefaultSeries();

                            // The complaint's source document entry is copied to U_MnfOrder when
                            // it parses as an integer. Text that isn't a number leaves U_MnfOrder
                            // as it was.
                            if (!string.IsNullOrEmpty(complaintDocument.U_DocNo))
                            {
                                try
                                {
                                    qcTestDocument.U_MnfOrder = Convert.ToInt32(complaintDocument.U_DocNo);
                                }
                                catch
                                {
                                    // ignored
                                }
                            }

                            qcTestDocument.LoadToFormAfterLoad(form);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        // DataSelector state is disposed and the new form unfrozen whether the
                        // copy succeeded or not. The null check covers a failure before the form
                        // was loaded.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();

                        if (form != null)
                        {
                            form.Freeze(false);
                        }
                    }
                }

                // This is a separate if, not an else. It opens the first selected row's DocEntry
                // as a QC test document.
                if (evargs.Type == "DORBEFEN_OpenQCT" && values.Count > 0)
                {
                    FormOpener.OpenDocumentForm(
                        "DORBEFEN_OQCT"
                        , values.First().Value["DocEntry"].ToString()
                        , ObjectTypes.QualityControlTest);
                }
            }
        }

        /// <summary>
        /// Reacts to combo changes: complaint type, status, transaction type, the "you can also"
        /// button combo, and the numbering series.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Complaint-type changes clear the business partner, its name and contact name,
                // because a partner picked for one type may not fit another.
                if (itemEvent.ItemUID == "CplTypCmb"
                    && itemEvent.ItemChanged)
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;

                    try
                    {
                        // Loading with true, as in the other change handlers here, reads the
                        // form's current values before they are edited and written back.
                        complaintDocument.LoadFromForm(form, true);

                        switch (complaintDocument.U_ComplaintType)
                        {
                            // Customer "C" and supplier "S" complaints keep partner entry enabled.
                            // GetBpCodeConditions then limits the list to the matching card type.
                            case "C":
                            case "S":
                                complaintDocument.U_BpCode = "";
                                complaintDocument.DS_BpName = "";
                                complaintDocument.DS_BpContactName = "";
                                form.Items.Item("BpCodTbx").Enabled = true;
                                form.Items.Item("BpCPerTbx").Enabled = true;
                                break;

                            // Internal complaints "I" have no partner, so both partner fields are
                            // disabled. Any other type code leaves the partner values and field
                            // states as they were.
                            case "I":
                                complaintDocument.U_BpCode = "";
                                complaintDocument.DS_BpName = "";
                                complaintDocument.DS_BpContactName = "";
                                form.Items.Item("BpCodTbx").Enabled = false;
                                form.Items.Item("BpCPerTbx").Enabled = false;
                                break;
                        }

                        complaintDocument.LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                }
                else if (itemEvent.ItemUID == "StatusCmb")
                {
                    // A status change updates the form's auto-managed attribute without loading
                    // the document.
                    ComplaintDocument.UpdateAutoManagedAttribute(form, true);
                }
                else if (itemEvent.ItemUID == "TrsTypCmb"
                         && itemEvent.ItemChanged)
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;

                    try
                    {
                        form.Freeze(true);
                        complaintDocument.LoadFromForm(form, true);

                        // Changing the transaction type clears the source-document entry and its
                        // displayed number, because the old entry belonged to another document
                        // table.
                        complaintDocument.U_DocNo = "";
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs").Value = "";
                        complaintDocument.LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "YoCnAlBtn"
                         && itemEvent.ItemChanged)
                {
                    var buttonCombo = form.Items.Item("YoCnAlBtn")
                        .Specific as ButtonCombo;

                    try
                    {
                        // Only the "QC" entry triggers creation of a QC test from this form.
                        if (buttonCombo.Selected.Value.Trim() == "QC")
                        {
                            ComplaintContextMenuEventHandler.CreateQCTest(form);
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        // The caption is restored in finally, so the combo goes back to its label
                        // after any choice, even one that fails.
                        buttonCombo.Caption = Translation.GetTranslatedMessage(
                            "DORBEFEN_Complaint_YouCanAlso");
                    }
                }
                else if (itemEvent.ItemUID == "SeriesCmb"
                         && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    // Outside find mode, choosing a series shows that series' next document number
                    // in SeriesTbx.
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;

                    try
                    {
                        form.Freeze(true);
                        complaintDocument.LoadFromForm(form);
                        var nextDocNumber = DocumentSeriesTools.GetNextDocumentNumber(
                            "DORBEFEN_Complaint", complaintDocument.Series);

                        (form.Items.Item("SeriesTbx")
                            .Specific as EditText).Value = nextDocNumber.ToString();
                    }
                    catch (Exception exc)
                    {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Completes the attachment double click begun in OnDoubleClickBefore, then writes the
        /// document back to the form in every case.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cplAttMtx"
                && itemEvent.ColUID == "fpathCol")
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                    complaintDocument.LoadFromForm(form);

                    // The flag means the clicked line had no full path before the double click. It
                    // is cleared at once so that a later double click starts fresh.
                    if (ComplaintForm.IsFileDialogDisplayed)
                    {
                        ComplaintForm.IsFileDialogDisplayed = false;
                        complaintDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(complaintDocument.Attachments.U_FullPath))
                        {
                            // The path is written as empty and then as the same value again, so
                            // the final assignment changes the line from empty to the path instead
                            // of writing an identical value.
                            string fullPath = complaintDocument.Attachments.U_FullPath;

                            complaintDocument.Attachments.U_FullPath = "";
                            complaintDocument.Attachments.U_FullPath = fullPath;

                            // Only OK mode is moved to update mode, so the new attachment can be
                            // saved. Add mode stays as it is.
                            if (form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    else
                    {
                        // When the line already had a path, the handler only positions on it
                        // before the form is reloaded.
                        complaintDocument.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }

                    complaintDocument.LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// After one of the listed controls is changed and validated, empty complaint type, status
        /// and transaction type are filled with defaults, and the document is written back.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // Find mode is excluded because defaults there would turn into search criteria.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)
                                          && form.Mode != BoFormMode.fm_FIND_MODE)
                {
                    var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;

                    try
                    {
                        form.Freeze(true);
                        complaintDocument.LoadFromForm(form, true);

                        // The defaults are "C" for complaint type, "CR" for status and "PG" for
                        // transaction type. Each is applied only when its field is empty, so
                        // values the user entered are kept.
                        if (String.IsNullOrEmpty(complaintDocument.U_ComplaintType))
                        {
                            complaintDocument.U_ComplaintType = "C";
                        }

                        if (String.IsNullOrEmpty(complaintDocument.U_Status))
                        {
                            complaintDocument.U_Status = "CR";
                        }

                        if (String.IsNullOrEmpty(complaintDocument.U_TransType))
                        {
                            complaintDocument.U_TransType = "PG";
                        }

                        complaintDocument.LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        // A failed refresh both shows a status-bar error with the exception text
                        // and registers the error.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError",
                            exc.Message);
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies choose-from-list selections into the complaint. Most branches read only row 0 of
        /// SelectedObjects, while the batch and serial branches loop over every selected row. All
        /// of them write back with LoadToForm and switch to update mode unless the form is in add
        /// mode.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;

                // A closed list with no selection arrives with SelectedObjects null or empty and
                // is ignored.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_HdrBpCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // SelectedObjects is used through dynamic, so GetValue returns the column
                        // value without a compile-time type, and a wrong column name fails only at
                        // run time.
                        complaintDocument.U_BpCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("CardCode", 0);
                        complaintDocument.DS_BpName =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("CardName", 0);
                        // SetDefaultSeries runs after each header change here, before the document
                        // is written back to the form.
                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        // Add mode is kept, because switching a new document to update mode would
                        // ask for a record that doesn't exist yet.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HdrBpContactCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The contact list returns CntctCode and Name. They go to the contact code
                        // and the stored contact name.
                        complaintDocument.U_BpContactCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("CntctCode", 0);
                        complaintDocument.U_ConPerNam =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("Name", 0);
                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HdrWhsCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The warehouse code is taken from column WhsCode of the first selected
                        // row.
                        complaintDocument.U_WhsCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("WhsCode", 0);
                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_HdrPrjCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        complaintDocument.U_PrjCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("PrjCode", 0);
                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_TrsItemCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The item code and its name are both taken from the first selected item.
                        complaintDocument.U_ItemCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("ItemCode", 0);
                        complaintDocument.DS_ItemName =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("ItemName", 0);
                        // A new item clears the source-document entry and its displayed number,
                        // because that document was chosen for the old item.
                        complaintDocument.U_DocNo = "";
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs").Value = "";
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_TrsRsnCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The reason is written to the matrix row the list was opened from (Row -
                        // 1), together with the reason table Code and the reason name.
                        complaintDocument.Reasons.SetCurrentLine(itemEvent.Row - 1);
                        complaintDocument.Reasons.U_RsnCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("U_RsnCode", 0);
                        complaintDocument.Reasons.DS_ReasonTableCode =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("Code", 0);
                        complaintDocument.Reasons.DS_RsnName =
                            ((dynamic) cflEvent.SelectedObjects).GetValue("U_RsnName", 0);
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_TrsBatch")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // Batches start at the row the list was opened from. Each selected
                        // DistNumber is then written to the current line and followed by Add. For
                        // example, 3 selected batches give 3 writes and 3 Add calls.
                        complaintDocument.Batches.SetCurrentLine(itemEvent.Row - 1);

                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            complaintDocument.Batches.U_Batch =
                                ((dynamic) cflEvent.SelectedObjects).GetValue("DistNumber", i);
                            complaintDocument.Batches.Add();
                        }

                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_TrsSerialNo"
                             || cflEvent.ChooseFromListUID == "CFL_SerialIS"
                             || cflEvent.ChooseFromListUID == "CFL_SerialBI"
                             || cflEvent.ChooseFromListUID == "CFL_SerialSS")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The four serial lists share one mapping. System serial, batch, internal
                        // serial and manufacturer serial are taken from each selected row, and Add
                        // is called after each row.
                        complaintDocument.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);

                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            complaintDocument.SerialNumbers.U_SysNumber =
                                ((dynamic) cflEvent.SelectedObjects).GetValue("SysSerial", i);
                            complaintDocument.SerialNumbers.DS_BatchNumber =
                                ((dynamic) cflEvent.SelectedObjects).GetValue("BatchId", i);
                            complaintDocument.SerialNumbers.DS_InternalSerialNumber =
                                ((dynamic) cflEvent.SelectedObjects).GetValue("IntrSerial", i);
                            complaintDocument.SerialNumbers.DS_ManufacturerSerialNumber =
                                ((dynamic) cflEvent.SelectedObjects).GetValue("SuppSerial", i);
                            complaintDocument.SerialNumbers.Add();
                        }

                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_PurchasingGoodsReceiptPo"
                             || cflEvent.ChooseFromListUID == "CFL_PurchasingPurchaseOrder"
                             || cflEvent.ChooseFromListUID == "CFL_PurchasingApInvoice"
                             || cflEvent.ChooseFromListUID == "CFL_PurchasingGoodsReturn"
                             || cflEvent.ChooseFromListUID == "CFL_SalesSalesOrder"
                             || cflEvent.ChooseFromListUID == "CFL_SalesDelivery"
                             || cflEvent.ChooseFromListUID == "CFL_SalesArInvoice"
                             || cflEvent.ChooseFromListUID == "CFL_SalesReturn"
                             || cflEvent.ChooseFromListUID == "CFL_ManufacturingOrder"
                             || cflEvent.ChooseFromListUID == "CFL_PurchasingGoodsReceipt")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        // The displayed number (DocNum) goes to the DocNumDs user data source
                        // before the document is loaded. U_DocNo keeps the DocEntry, which is what
                        // the link button and the batch and serial filters use.
                        var documentNumberUdf = itemEvent.CurrentForm.DataSources.UserDataSources.Item("DocNumDs");

                        documentNumberUdf.Value = ((dynamic) cflEvent.SelectedObjects)
                            .GetValue("DocNum", 0).ToString();
                        complaintDocument.LoadFromForm(form, true);
                        complaintDocument.U_DocNo = ((dynamic) cflEvent.SelectedObjects)
                            .GetValue("DocEntry", 0).ToString();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_ActWhsCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The action warehouse is stored separately from the header warehouse set
                        // by CFL_HdrWhsCode.
                        complaintDocument.U_ActionWhsCode = ((dynamic) cflEvent.SelectedObjects)
                            .GetValue("WhsCode", 0);
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (cflEvent.ChooseFromListUID == "CFL_ActQcTest")
                    {
                        var form = itemEvent.CurrentForm;
                        var complaintDocument =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);

                        // The chosen QC test's DocEntry is stored as text in U_QcTest. The
                        // QcTestLnk handler opens it from there.
                        complaintDocument.U_QcTest = ((dynamic) cflEvent.SelectedObjects)
                            .GetValue("DocEntry", 0).ToString();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// When ChildUID holds a form UID, activating the complaint form selects that child form
        /// instead and stops bubbling. Any exception here is ignored, so activation goes ahead.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string childUdoFormUid =
                    itemEvent.CurrentForm.DataSources.UserDataSources
                        .Item("ChildUID").ValueEx;

                if (!string.IsNullOrEmpty(childUdoFormUid))
                {
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.Forms.Item(childUdoFormUid).Select();
                }
            }
            catch
            {
                // ignored
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Recalculates the layout after a resize. The generic resizer runs first, then a fixed set
        /// of items is placed relative to each other.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // While the helper reports the after-resize handling as disabled, the whole layout
                // pass is skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // The XML-driven resizer runs only on visible forms. The manual placement below
                // runs either way.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }

                var formItemsCollection = form.Items;

                var itemItmCodeLbl = formItemsCollection.Item("ItmCodLbl");
                var itemItmCodeLnk =
                    formItemsCollection.Item("ItmCodLnk");
                var itemItmCodeTbx =
                    formItemsCollection.Item("ItmCodTbx");
                var itemRsnMtx = formItemsCollection.Item("cplRsnMtx");
                var itemItmNamTbx =
                    formItemsCollection.Item("ItmNamTbx");
                var itemRevLbl = formItemsCollection.Item("RevLbl");
                var itemRevTbx =
                    formItemsCollection.Item("RevTbx");
                var itemTrsTyplbl = formItemsCollection.Item("TrsTypLbl");
                var itemTrsTypCmb =
                    formItemsCollection.Item("TrsTypCmb");
                var itemDocNoLbl =
                    formItemsCollection.Item("DocNoLbl");
                var itemDocNoLnk =
                    formItemsCollection.Item("DocNoLnk");
                var itemDocNoTbx =
                    formItemsCollection.Item("DocNoTbx");

                var itemReqDatTbx =
                    formItemsCollection.Item("ReqDatTbx");
                var itemDelDatTbx =
                    formItemsCollection.Item("DelDatTbx");
                var itemReqDatLbl = formItemsCollection.Item("ReqDatLbl");
                var itemDelDatLbl = formItemsCollection.Item("DelDatLbl");

                try
                {
                    // The reasons matrix starts under the item code label and reaches 70 units,
                    // scaled by UpdateByFontSize for the font size, past the right edge of the
                    // item code text box.
                    itemRsnMtx.Left = itemItmCodeLbl.Left;
                    itemRsnMtx.Width = itemItmCodeTbx.Left + itemItmCodeTbx.Width + Core.UI.Tools.FormTools.UpdateByFontSize(70, 10) - itemRsnMtx.Left;

                    // The row gap is the space between the item code box and the item name box
                    // below it. For example, tops 20 and 36 with height 14 give 36 - 20 - 14 = 2.
                    var verticalDistance = itemItmNamTbx.Top - itemItmCodeTbx.Top - itemItmNamTbx.Height;

                    itemTrsTyplbl.Left = itemRevLbl.Left;
                    itemTrsTyplbl.Width = itemRevLbl.Width;
                    // Transaction type sits one row step below revision. With revision top 50,
                    // height 14 and gap 2, its top is 66.
                    itemTrsTyplbl.Top = itemRevLbl.Top + itemRevLbl.Height + verticalDistance;

                    itemTrsTypCmb.Left = itemRevTbx.Left;
                    itemTrsTypCmb.Width = itemRevTbx.Width;
                    itemTrsTypCmb.Top = itemRevTbx.Top + itemRevTbx.Height + verticalDistance;

                    itemDocNoLbl.Left = itemRevLbl.Left;
                    itemDocNoLbl.Width = itemRevLbl.Width;
                    // Document number sits two row steps below revision. With the same numbers its
                    // top is 50 + (14 + 2) * 2 = 82.
                    itemDocNoLbl.Top = itemRevLbl.Top + (itemRevLbl.Height + verticalDistance) * 2;

                    itemDocNoTbx.Left = itemRevTbx.Left;
                    itemDocNoTbx.Width = itemRevTbx.Width;
                    itemDocNoTbx.Top = itemRevTbx.Top + (itemRevTbx.Height + verticalDistance) * 2;

                    itemDocNoLnk.Left = itemItmCodeLnk.Left;
                    // The document link is aligned with the item code link and placed one unit
                    // above the document number box.
                    itemDocNoLnk.Top = itemDocNoTbx.Top - 1;

                    // The delivery date rows are placed one row step under the request date rows.
                    itemDelDatTbx.Top = itemReqDatTbx.Top + itemReqDatTbx.Height + verticalDistance;
                    itemDelDatLbl.Top = itemReqDatLbl.Top + itemReqDatLbl.Height + verticalDistance;
                }
                catch
                {
                    // Any failure while placing items leaves the layout partly applied and ends
                    // the method. The finally blocks still release every item and the form.
                    return;
                }
                finally
                {
                    // Every item fetched above is released here, along with the items collection,
                    // whether placement succeeded or not.
                    Memory.ReleaseComObject(itemItmCodeTbx);
                    Memory.ReleaseComObject(itemItmCodeLbl);
                    Memory.ReleaseComObject(itemItmCodeLnk);
                    Memory.ReleaseComObject(itemDocNoLnk);
                    Memory.ReleaseComObject(itemRevLbl);
                    Memory.ReleaseComObject(itemRevTbx);
                    Memory.ReleaseComObject(itemTrsTyplbl);
                    Memory.ReleaseComObject(itemTrsTypCmb);
                    Memory.ReleaseComObject(itemDocNoLbl);
                    Memory.ReleaseComObject(itemDocNoTbx);
                    Memory.ReleaseComObject(itemItmNamTbx);
                    Memory.ReleaseComObject(itemRsnMtx);
                    Memory.ReleaseComObject(itemReqDatTbx);
                    Memory.ReleaseComObject(itemDelDatTbx);
                    Memory.ReleaseComObject(itemReqDatLbl);
                    Memory.ReleaseComObject(itemDelDatLbl);
                    Memory.ReleaseComObject(formItemsCollection);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Applies a DataSelector choice to the complaint form, routed by dataSelectorType from the
        /// before handler. The finally block disposes the selector and resets the routing state, so
        /// a later selection is not applied twice.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Acts only when a selector is registered in DataSelectorHolder and the target form's
            // type is the complaint form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_Complaint")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);

                try
                {
                    form.Freeze(true);

                    // The keys read from each row dictionary are the column names of the query
                    // that filled the selector, for example "U_Code" for revisions.
                    if (dataSelectorType == "revision")
                    {
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                            complaintDocument.LoadFromForm(form, true);
                            // Only the first selected row is used for the revision.
                            complaintDocument.U_RevCode = ((string)data[data.Keys[0]]["U_Code"]);
                            complaintDocument.LoadToForm(form);
                        }
                    }
                    else if (dataSelectorType == "batch")
                    {
                        // Batch and serial selections need dataSelectorRow to be a 1-based row
                        // greater than 0. Row 2 targets line index 1.
                        if (dataSelectorRow > 0 && data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                            complaintDocument.LoadFromForm(form, true);
                            complaintDocument.Batches.SetCurrentLine(dataSelectorRow - 1);
                            complaintDocument.Batches.U_Batch = ((string)data[data.Keys[0]]["DistNumber"]);
                            complaintDocument.LoadToForm(form);
                        }
                    }
                    else if (dataSelectorType == "serial")
                    {
                        if (dataSelectorRow > 0 && data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                            complaintDocument.LoadFromForm(form, true);
                            complaintDocument.SerialNumbers.SetCurrentLine(dataSelectorRow - 1);

                            // Every selected row is added. Each SysNumber must be a boxed int, or
                            // the cast throws and the catch registers the error.
                            for (int i = 0; i < data.Count; i++)
                            {
                                complaintDocument.SerialNumbers.U_SysNumber = ((int)data[data.Keys[i]]["SysNumber"]);
                                complaintDocument.SerialNumbers.Add();
                            }

                            complaintDocument.LoadToForm(form);
                        }
                    }
                    else if (dataSelectorType == "CFL_Originator" && data.Count == 1)
                    {
                        // Employee selections apply only when exactly one row came back, matching
                        // the single-selection setting in the before handler.
                        var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        var dict = data[data.Keys[0]];
                        complaintDocument.LoadFromForm(form, true);
                        // empID is cast to int for U_Originator and also stored as text for
                        // display. The names come from the firstName and lastName columns.
                        complaintDocument.U_Originator = (int)dict["empID"];
                        complaintDocument.DS_OriginatorId = dict["empID"].ToString();
                        complaintDocument.DS_OriginatorFirstName = (string)dict["firstName"];
                        complaintDocument.DS_OriginatorLastName = (string)dict["lastName"];
                        // The stored originator name is first name, one space, last name.
                        complaintDocument.U_OriginNam =
                            complaintDocument.DS_OriginatorFirstName + " " + complaintDocument.DS_OriginatorLastName;
                        
                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (dataSelectorType == "CFL_Owner" && data.Count == 1)
                    {
                        var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        complaintDocument.LoadFromForm(form, true);
                        var dict = data[data.Keys[0]];

                        complaintDocument.U_Owner = (int)dict["empID"];
                        complaintDocument.DS_OwnerId = dict["empID"].ToString();
                        complaintDocument.DS_OwnerFirstName = (string)dict["firstName"];
                        complaintDocument.DS_OwnerLastName = (string)dict["lastName"];
                        complaintDocument.U_OwnerNam =
                            complaintDocument.DS_OwnerFirstName + " " + complaintDocument.DS_OwnerLastName;

                        complaintDocument.SetDefaultSeries();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else if (dataSelectorType.Equals("CFL_PurchasingGoodsReceipt", StringComparison.InvariantCultureIgnoreCase)
                        && data.Count == 1)
                    {
                        // The goods-receipt selection stores DocEntry in U_DocNo and DocNum in
                        // DS_DocNum, the same split used for the other source-document lists.
                        var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                        var dict = data[data.Keys[0]];
                        complaintDocument.LoadFromForm(form, true);
                        complaintDocument.U_DocNo = dict["DocEntry"].ToString();
                        complaintDocument.DS_DocNum = dict["DocNum"].ToString();
                        complaintDocument.LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is unfrozen and the selector state disposed even on error.
                    // Resetting dataSelectorType and dataSelectorRow keeps a stray later selection
                    // from being applied.
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    dataSelectorType = "";
                    dataSelectorRow = 0;
                }
            }
        }

        /// <summary>
        /// Routes only events from forms whose type is the complaint form to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Complaint";
        }

        /// <summary>
        /// Returns a matrix width from the form's size and records the clamped size as the new
        /// current size. Width and height are first raised to the defaults, so a 600-wide form
        /// counts as 750.
        /// </summary>
        public int CalculateMatrixWidth(Form form)
        {
            // 565 is the result for a form below the default width. The later branches overwrite
            // it.
            var tooSmallWith = 565;
            newFormHeight = form.Height;
            newFormWidth = form.Width;
            var prevFormHeight = form.Height;
            var prevFormWidth = form.Width;

            // Both dimensions are clamped up to the defaults here, so the "below default" tests
            // further down see clamped values.
            if (newFormHeight < defaultFormHeight)
            {
                newFormHeight = defaultFormHeight;
            }

            if (newFormWidth < defaultFormWidth)
            {
                newFormWidth = defaultFormWidth;
            }

            // This value is overwritten by the width update below, which sets the final result.
            if (newFormWidth > currentFormWidth)
            {
                tooSmallWith += newFormWidth - currentFormWidth - 35;
            }
            else
            {
                tooSmallWith -= currentFormWidth - newFormWidth - 35;
            }

            // update the main form height
            if (newFormHeight < defaultFormHeight)
            {
                currentFormHeight = prevFormHeight;
            }
            else
            {
                currentFormHeight = newFormHeight;
            }

            // update the main form width
            if (newFormWidth < defaultFormWidth)
            {
                currentFormWidth = prevFormWidth;
                tooSmallWith = 565;
            }
            else
            {
                currentFormWidth = newFormWidth;
                // Because of the clamp, this branch sets the result. For example, a 900-wide form
                // gives current width 900 and returns 865, and a 600-wide form gives 750 and
                // returns 715.
                tooSmallWith = newFormWidth - 35;
            }

            // The working size is zeroed so it carries nothing into the next call.
            newFormHeight = 0;
            newFormWidth = 0;

            return tooSmallWith;
        }

        /// <summary>
        /// Maps tab item UIDs to pane levels 1 to 4 and 21. The form's settings dialog is pointed
        /// at the reasons or attachments matrix on their tabs and disabled on the others.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                // Each branch freezes the form while the settings and pane level change, so the
                // tab switch is drawn once.
                if (itemEvent.ItemUID == "cplTrsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    // Form settings act on a single matrix, so the settings target follows the
                    // visible tab.
                    form.Settings.MatrixUID = "cplRsnMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplActTab")
                {
                    form.Freeze(true);
                    // The actions and notes tabs have no matrix, so form settings are turned off
                    // there.
                    form.Settings.Enabled = false;
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplNotTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cplAttTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cplAttMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == ComplaintForm.Controls.Attachments.tabDash)
                {
                    // The attachments dashboard tab uses pane level 21 and also turns form
                    // settings off.
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 21;
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Builds a single condition that a per-type flag column equals "Y". A failure is rethrown
        /// with the original exception as the inner exception.
        /// </summary>
        private Conditions GetReasonCodeConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                var singleCondition = conditions.Add();
                singleCondition.BracketOpenNum = 1;

                // "C" filters on U_Customer and "S" on U_Supplier. Any other value, including "I"
                // or empty, falls through to U_Internal.
                if (complaintDocument.U_ComplaintType == "C")
                {
                    singleCondition.Alias = "U_Customer";
                }
                else if (complaintDocument.U_ComplaintType == "S")
                {
                    singleCondition.Alias = "U_Supplier";
                }
                else
                {
                    singleCondition.Alias = "U_Internal";
                }

                singleCondition.Operation = BoConditionOperation.co_EQUAL;
                singleCondition.CondVal = "Y";
                singleCondition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Complaint Reasons has failed.", exc);
            }
        }

        /// <summary>
        /// Limits the business partner list by CardType. Complaint type "C" gives "C", and every
        /// other type, including empty, gives "S".
        /// </summary>
        private Conditions GetBpCodeConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                var singleCondition = conditions.Add();
                singleCondition.BracketOpenNum = 1;
                singleCondition.Alias = "CardType";
                singleCondition.Operation = BoConditionOperation.co_EQUAL;

                if (complaintDocument.U_ComplaintType == "C")
                {
                    singleCondition.CondVal = "C";
                }
                else
                {
                    singleCondition.CondVal = "S";
                }

                singleCondition.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Business Partners has failed.", exc);
            }
        }

        /// <summary>
        /// Builds one CardCode condition from the complaint's business partner for the
        /// contact-person list.
        /// </summary>
        private Conditions GetContactPersonConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                var singleFilter = conditions.Add();
                singleFilter.BracketOpenNum = 1;
                singleFilter.Alias = "CardCode";
                singleFilter.Operation = BoConditionOperation.co_EQUAL;
                singleFilter.CondVal = complaintDocument.U_BpCode;
                singleFilter.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Contact Persons has failed.", exc);
            }
        }

        /// <summary>
        /// Builds one ItemCode condition from the complaint's item, with errors rethrown under a
        /// batch-specific message.
        /// </summary>
        private Conditions GetBatchConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                var singleFilter = conditions.Add();
                singleFilter.BracketOpenNum = 1;
                singleFilter.Alias = "ItemCode";
                singleFilter.Operation = BoConditionOperation.co_EQUAL;
                singleFilter.CondVal = complaintDocument.U_ItemCode;
                singleFilter.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Batches has failed.", exc);
            }
        }

        /// <summary>
        /// Same ItemCode condition, with errors rethrown under a serial-number message.
        /// </summary>
        private Conditions GetSerialNumberConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                var singleFilter = conditions.Add();
                singleFilter.BracketOpenNum = 1;
                singleFilter.Alias = "ItemCode";
                singleFilter.Operation = BoConditionOperation.co_EQUAL;
                singleFilter.CondVal = complaintDocument.U_ItemCode;
                singleFilter.BracketCloseNum = 1;

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Serial Numbers has failed.", exc);
            }
        }

        /// <summary>
        /// Moves a form item to the given left and top coordinates.
        /// </summary>
        private void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            var item = form.Items.Item(itemUid);
            item.Left = left;
            item.Top = top;
        }

        /// <summary>
        /// Returns the first selected row as a 1-based number, or -1 when no row is selected or the
        /// matrix is empty.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            var matrix = form.Items.Item(matrixUid).Specific as Matrix;
            int selectedRow = -1;

            for (int row = 1; row <= matrix.RowCount; row++)
            {
                if (matrix.IsRowSelected(row))
                {
                    selectedRow = row;
                    break;
                }
            }

            return selectedRow;
        }

        /// <summary>
        /// Limits the serial list to the system serial numbers linked to the complaint's item and
        /// source document. The transaction type is mapped to a document type by
        /// ComplaintTools.GetSapDocumentType.
        /// </summary>
        private Conditions GetSerialNoCflConditions(Form form, string itemCode, int docId, string transType)
        {
            List<string> listedSysSerialNumbers =
                GetMatchingSerialNo(itemCode, docId, ComplaintTools.GetSapDocumentType(transType));

            var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

            // With no matches, the filter is "((ItemCode = item) AND (SuppSerial = ''))". The
            // bracket counts 2/1 and 1/2 balance.
            if (listedSysSerialNumbers.Count == 0)
            {
                var singleCondition = conditions.Add();
                singleCondition.BracketOpenNum = 2;
                singleCondition.Alias = "ItemCode";
                singleCondition.Operation = BoConditionOperation.co_EQUAL;
                singleCondition.CondVal = itemCode;
                singleCondition.BracketCloseNum = 1;
                singleCondition.Relationship = BoConditionRelationship.cr_AND;

                SAPbouiCOM.Condition singleCondition2 = conditions.Add();
                singleCondition2.BracketOpenNum = 1;
                singleCondition2.Alias = "SuppSerial";
                singleCondition2.Operation = BoConditionOperation.co_EQUAL;
                singleCondition2.CondVal = "";
                singleCondition2.BracketCloseNum = 2;

                return conditions;
            }

            // Each serial adds "(SysSerial = s) AND (ItemCode = item)", joined by OR. Serials A
            // and B give "(((SysSerial=A) AND (ItemCode=x)) OR ((SysSerial=B) AND (ItemCode=x)))".
            int i = 0;
            bool isFirstPass = true;
            int countWhile = listedSysSerialNumbers.Count - 1;

            foreach (var listedSysSerialNumber in listedSysSerialNumbers)
            {
                SAPbouiCOM.Condition singleCondition = conditions.Add();

                // Only the first pair opens a third bracket, and only the last pair closes it,
                // wrapping the whole OR chain.
                if (isFirstPass)
                {
                    singleCondition.BracketOpenNum = 3;
                    isFirstPass = false;
                }
                else
                {
                    singleCondition.BracketOpenNum = 2;
                }

                singleCondition.Alias = "SysSerial";
                singleCondition.Operation = BoConditionOperation.co_EQUAL;
                singleCondition.CondVal = listedSysSerialNumber;
                singleCondition.BracketCloseNum = 1;
                singleCondition.Relationship = BoConditionRelationship.cr_AND;


                SAPbouiCOM.Condition singleCondition2 = conditions.Add();
                singleCondition2.BracketOpenNum = 1;
                singleCondition2.Alias = "ItemCode";
                singleCondition2.Operation = BoConditionOperation.co_EQUAL;
                singleCondition2.CondVal = itemCode;

                // The last pair has no OR after it and closes three brackets. Earlier pairs set OR
                // and close two, leaving the outer bracket open.
                if (i == countWhile)
                {
                    singleCondition2.BracketCloseNum = 3;
                }
                else
                {
                    singleCondition2.Relationship = BoConditionRelationship.cr_OR;
                    singleCondition2.BracketCloseNum = 2;
                }

                i++;
            }

            return conditions;
        }

        /// <summary>
        /// Returns the SysNumber values, as strings, of the serials that match the item and source
        /// document. An empty list means no matches.
        /// </summary>
        private List<string> GetMatchingSerialNo(string itemCode, int docId, int docType)
        {
            var listOfMtachingSerialNo = new List<string>(1);

            // A document type of -1 selects the manufacturing-order query, which takes no document
            // type. Any other type uses the general query.
            if (docType == -1)
            {
                using (var recordset =
                    new QualityControlBaseQueries().GetComplaintMatchingSerialNoForManufacturingOrder(
                        "", itemCode, docId))
                {
                    int recordCount = recordset.RecordCount;

                    if (recordCount == 0)
                    {
                        return listOfMtachingSerialNo;
                    }

                    for (var i = 0; i < recordCount; i++)
                    {
                        // Each row's SysNumber is converted with ToString and the cursor is moved
                        // to the next row. The using block disposes the recordset on every return.
                        listOfMtachingSerialNo.Add(recordset.Fields.Item("SysNumber").Value.ToString());
                        recordset.MoveNext();
                    }

                    return listOfMtachingSerialNo;
                }
            }

            using (var recordset =
                new QualityControlBaseQueries().GetComplaintMatchingSerialNo(
                    "", itemCode, docId, docType))
            {
                int recordCount = recordset.RecordCount;

                if (recordCount == 0)
                {
                    return listOfMtachingSerialNo;
                }

                for (var i = 0; i < recordCount; i++)
                {
                    listOfMtachingSerialNo.Add(recordset.Fields.Item("SysNumber").Value.ToString());
                    recordset.MoveNext();
                }

                return listOfMtachingSerialNo;
            }
        }

        /// <summary>
        /// Builds the batch list filter the same way as the serial filter, with DistNumber in place
        /// of SysSerial, from the batches matched to the item and source document.
        /// </summary>
        private Conditions GetBatchCflConditions(Form form, string itemCode, int docId, string transType)
        {
            var listedBatchNo = GetMatchingBatches(itemCode, docId, ComplaintTools.GetSapDocumentType(transType));

            var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

            // With no matches, the filter is "((ItemCode = item) AND (DistNumber = ''))".
            if (listedBatchNo.Count == 0)
            {
                var singleCondition = conditions.Add();
                singleCondition.BracketOpenNum = 2;
                singleCondition.Alias = "ItemCode";
                singleCondition.Operation = BoConditionOperation.co_EQUAL;
                singleCondition.CondVal = itemCode;
                singleCondition.BracketCloseNum = 1;
                singleCondition.Relationship = BoConditionRelationship.cr_AND;

                SAPbouiCOM.Condition singleCondition2 = conditions.Add();
                singleCondition2.BracketOpenNum = 1;
                singleCondition2.Alias = "DistNumber";
                singleCondition2.Operation = BoConditionOperation.co_EQUAL;
                singleCondition2.CondVal = "";
                singleCondition2.BracketCloseNum = 2;

                return conditions;
            }

            int i = 0;
            bool isFirstPass = true;
            int countWhile = listedBatchNo.Count - 1;

            // Batches A and B give "(((DistNumber=A) AND (ItemCode=x)) OR ((DistNumber=B) AND
            // (ItemCode=x)))". The bracket counts are the same as in the serial builder.
            foreach (var batch in listedBatchNo)
            {
                SAPbouiCOM.Condition singleCondition = conditions.Add();

                if (isFirstPass)
                {
                    singleCondition.BracketOpenNum = 3;
                    isFirstPass = false;
                }
                else
                {
                    singleCondition.BracketOpenNum = 2;
                }

                singleCondition.Alias = "DistNumber";
                singleCondition.Operation = BoConditionOperation.co_EQUAL;
                singleCondition.CondVal = batch;
                singleCondition.BracketCloseNum = 1;
                singleCondition.Relationship = BoConditionRelationship.cr_AND;


                SAPbouiCOM.Condition singleCondition2 = conditions.Add();
                singleCondition2.BracketOpenNum = 1;
                singleCondition2.Alias = "ItemCode";
                singleCondition2.Operation = BoConditionOperation.co_EQUAL;
                singleCondition2.CondVal = itemCode;

                if (i == countWhile)
                {
                    singleCondition2.BracketCloseNum = 3;
                }
                else
                {
                    singleCondition2.Relationship = BoConditionRelationship.cr_OR;
                    singleCondition2.BracketCloseNum = 2;
                }

                i++;
            }

            return conditions;
        }

        /// <summary>
        /// Returns the DistNumber values of the batches that match the item and source document. A
        /// document type of -1 selects the manufacturing-order query.
        /// </summary>
        private List<string> GetMatchingBatches(string itemCode, int docId, int docType)
        {
            var listOfMtachingBatches = new List<string>(1);

            // Both query paths return early with an empty list when there are no rows, and
            // otherwise read DistNumber from each row in turn.
            if (docType == -1)
            {
                using (var recordset =
                    new QualityControlBaseQueries().GetComplaintMatchingBatchNoForManufacturingOrder(
                        "", itemCode, docId))
                {
                    int recordCount = recordset.RecordCount;

                    if (recordCount == 0)
                    {
                        return listOfMtachingBatches;
                    }

                    for (int i = 0; i < recordCount; i++)
                    {
                        listOfMtachingBatches.Add(recordset.Fields.Item("DistNumber").Value.ToString());
                        recordset.MoveNext();
                    }

                    return listOfMtachingBatches;
                }
            }

            using (var recordset =
                new QualityControlBaseQueries().GetComplaintMatchingBatchNo(
                    "", itemCode, docId, docType))
            {
                int recordCount = recordset.RecordCount;

                if (recordCount == 0)
                {
                    return listOfMtachingBatches;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    listOfMtachingBatches.Add(recordset.Fields.Item("DistNumber").Value.ToString());
                    recordset.MoveNext();
                }

                return listOfMtachingBatches;
            }
        }

        /// <summary>
        /// Limits a source-document list to the DocEntry values returned by GetDocumentNo for the
        /// complaint's transaction type, partner and item.
        /// </summary>
        private Conditions GetDocumentNoCflConditions(Form form)
        {
            try
            {
                var complaintDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Complaint) as IComplaint;
                complaintDocument.LoadFromForm(form);

                var listOfDocEntries =
                    GetDocumentNo(complaintDocument.U_TransType, complaintDocument.U_BpCode, complaintDocument.U_ItemCode);
                var conditions = (Conditions) ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

                // With no matching documents, the list is limited to DocEntry 0.
                if (listOfDocEntries.Count == 0)
                {
                    SAPbouiCOM.Condition singleCondition = conditions.Add();
                    singleCondition.BracketOpenNum = 1;
                    singleCondition.Alias = "DocEntry";
                    singleCondition.Operation = BoConditionOperation.co_EQUAL;
                    singleCondition.CondVal = "0";
                    singleCondition.BracketCloseNum = 1;

                    return conditions;
                }

                // Entries 5 and 9 give "((DocEntry=5) OR (DocEntry=9))". A single entry gets both
                // extra brackets on the same condition: "((DocEntry=5))".
                for (var i = 0; i < listOfDocEntries.Count; i++)
                {
                    SAPbouiCOM.Condition singleCondition = conditions.Add();
                    singleCondition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        singleCondition.BracketOpenNum += 1;
                    }

                    singleCondition.Alias = "DocEntry";
                    singleCondition.Operation = BoConditionOperation.co_EQUAL;
                    singleCondition.CondVal = listOfDocEntries[i].ToString();
                    singleCondition.BracketCloseNum = 1;

                    // The last condition closes the outer bracket. Every earlier one links to the
                    // next with OR.
                    if (i == listOfDocEntries.Count - 1)
                    {
                        singleCondition.BracketCloseNum += 1;
                    }
                    else
                    {
                        singleCondition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Document No. has failed.", exc);
            }
        }

        /// <summary>
        /// Returns a query template selecting distinct DocEntry values for the transaction type and
        /// database type. In business-partner queries, {0} is the partner code and {1} the item
        /// code.
        /// </summary>
        private string GetDocumentNoQuery(string transType)
        {
            if (ConnectionHolder.DbType == DatabaseType.SqlServer)
            {
                switch (transType)
                {
                    // Each trading type joins a document header table to its line table on
                    // DocEntry and keeps documents for the partner that contain the item.
                    case "PG":
                        return "SELECT DISTINCT OPDN.DocEntry FROM OPDN INNER JOIN PDN1 ON OPDN.DocEntry = PDN1.DocEntry " +
                            "WHERE OPDN.CardCode = N'{0}' AND PDN1.ItemCode = N'{1}'";
                    case "PP":
                        return "SELECT DISTINCT OPOR.DocEntry FROM OPOR INNER JOIN POR1 ON OPOR.DocEntry = POR1.DocEntry " +
                            "WHERE OPOR.CardCode = N'{0}' AND POR1.ItemCode = N'{1}'";
                    case "PI":
                        return "SELECT DISTINCT OPCH.DocEntry FROM OPCH INNER JOIN PCH1 ON OPCH.DocEntry = PCH1.DocEntry " +
                            "WHERE OPCH.CardCode = N'{0}' AND PCH1.ItemCode = N'{1}'";
                    case "PR":
                        return "SELECT DISTINCT ORPD.DocEntry FROM ORPD INNER JOIN RPD1 ON ORPD.DocEntry = RPD1.DocEntry " +
                            "WHERE ORPD.CardCode = N'{0}' AND RPD1.ItemCode = N'{1}'";
                    case "SS":
                        return "SELECT DISTINCT ORDR.DocEntry FROM ORDR INNER JOIN RDR1 ON ORDR.DocEntry = RDR1.DocEntry " +
                            "WHERE ORDR.CardCode = N'{0}' AND RDR1.ItemCode = N'{1}'";
                    case "SD":
                        return "SELECT DISTINCT ODLN.DocEntry FROM ODLN INNER JOIN DLN1 ON ODLN.DocEntry = DLN1.DocEntry " +
                            "WHERE ODLN.CardCode = N'{0}' AND DLN1.ItemCode = N'{1}'";
                    case "SI":
                        return "SELECT DISTINCT OINV.DocEntry FROM OINV INNER JOIN INV1 ON OINV.DocEntry = INV1.DocEntry " +
                            "WHERE OINV.CardCode = N'{0}' AND INV1.ItemCode = N'{1}'";
                    case "SR":
                        return "SELECT DISTINCT ORDN.DocEntry FROM ORDN INNER JOIN RDN1 ON ORDN.DocEntry = RDN1.DocEntry " +
                            "WHERE ORDN.CardCode = N'{0}' AND RDN1.ItemCode = N'{1}'";
                    case "MN":
                    case "MO":
                        // Manufacturing orders use only {0}, which is the item code here, because
                        // they have no business partner.
                        return @"SELECT DISTINCT DocEntry FROM [@DORBEFEN_OMOR] WHERE U_ItemCode = N'{0}'";
                    default:
                        return "";
                }
            }
            else if (ConnectionHolder.DbType == DatabaseType.HANA)
            {
                switch (transType)
                {
                    case "PG":
                        return "SELECT DISTINCT OPDN.\"DocEntry\" FROM OPDN INNER JOIN PDN1 ON OPDN.\"DocEntry\" = PDN1.\"DocEntry\" " +
                            "WHERE OPDN.\"CardCode\" = n'{0}' AND PDN1.\"ItemCode\" = n'{1}'";
                    case "PP":
                        return "SELECT DISTINCT OPOR.\"DocEntry\" FROM OPOR INNER JOIN POR1 ON OPOR.\"DocEntry\" = POR1.\"DocEntry\" " + 
                            "WHERE OPOR.\"CardCode\" = n'{0}' AND POR1.\"ItemCode\" = n'{1}'";
                    case "PI":
                        return "SELECT DISTINCT OPCH.\"DocEntry\" FROM OPCH INNER JOIN PCH1 ON OPCH.\"DocEntry\" = PCH1.\"DocEntry\" " +
                            "WHERE OPCH.\"CardCode\" = n'{0}' AND PCH1.\"ItemCode\" = n'{1}'";
                    case "PR":
                        return "SELECT DISTINCT ORPD.\"DocEntry\" FROM ORPD INNER JOIN RPD1 ON ORPD.\"DocEntry\" = RPD1.\"DocEntry\" " +
                            "WHERE ORPD.\"CardCode\" = n'{0}' AND RPD1.\"ItemCode\" = n'{1}'";
                    case "SS":
                        return "SELECT DISTINCT ORDR.\"DocEntry\" FROM ORDR INNER JOIN RDR1 ON ORDR.\"DocEntry\" = RDR1.\"DocEntry\" " +
                            "WHERE ORDR.\"CardCode\" = n'{0}' AND RDR1.\"ItemCode\" = n'{1}'";
                    case "SD":
                        return "SELECT DISTINCT ODLN.\"DocEntry\" FROM ODLN INNER JOIN DLN1 ON ODLN.\"DocEntry\" = DLN1.\"DocEntry\" " +
                            "WHERE ODLN.\"CardCode\" = n'{0}' AND DLN1.\"ItemCode\" = n'{1}'";
                    case "SI":
                        return "SELECT DISTINCT OINV.\"DocEntry\" FROM OINV INNER JOIN INV1 ON OINV.\"DocEntry\" = INV1.\"DocEntry\" " +
                            "WHERE OINV.\"CardCode\" = n'{0}' AND INV1.\"ItemCode\" = n'{1}'";
                    case "SR":
                        return "SELECT DISTINCT ORDN.\"DocEntry\" FROM ORDN INNER JOIN RDN1 ON ORDN.\"DocEntry\" = RDN1.\"DocEntry\" " +
                            "WHERE ORDN.\"CardCode\" = n'{0}' AND RDN1.\"ItemCode\" = n'{1}'";
                    case "MN":
                    case "MO":
                        return "SELECT DISTINCT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_ItemCode\" = n'{0}'";
                    default:
                        return "";
                }
            }

            // Unknown transaction types, and database types other than SQL Server or HANA, give an
            // empty template. GetDocumentNo turns that into an empty list.
            return "";
        }

        /// <summary>
        /// Runs the query for the transaction type and returns its DocEntry values as integers. It
        /// returns an empty list when required inputs are missing, when no query applies, or when
        /// there are no rows.
        /// </summary>
        private List<int> GetDocumentNo(string transType, string bpCode, string itemCode)
        {
            // Outside "MN" and "MO" a business partner is required. An item code is always
            // required.
            if ((transType != "MN"
                && transType != "MO"
                && string.IsNullOrEmpty(bpCode)) || string.IsNullOrEmpty(itemCode))
            {
                return new List<int>();
            }

            string query = GetDocumentNoQuery(transType);

            if (string.IsNullOrEmpty(query))
            {
                return new List<int>();
            }

            try
            {
                using (var recordset = QueryManager.CreateRecordset(""))
                {
                    // The argument count follows the template: the item code alone for
                    // manufacturing orders, otherwise the partner and then the item, each
                    // quote-escaped.
                    if (transType == "MN" ||
                        transType == "MO")
                    {
                        recordset.DoQuery(string.Format(query, EscapeSqlValue(itemCode)));
                    }
                    else
                    {
                        recordset.DoQuery(string.Format(query, EscapeSqlValue(bpCode), EscapeSqlValue(itemCode)));
                    }

                    var recordCount = recordset.RecordCount;

                    if (recordCount == 0)
                    {
                        return new List<int>();
                    }

                    var listOfDocNumbers = new List<int>();

                    // The first column of each row is read and the cursor moved forward. The
                    // recordset is disposed by the using block.
                    for (var i = 0; i < recordCount; i++)
                    {
                        listOfDocNumbers.Add(recordset.Fields.Item(0).Value);
                        recordset.MoveNext();
                    }

                    return listOfDocNumbers;
                }
            }
            catch (Exception exc)
            {
                // A failure is rethrown with the same message and the original exception as the
                // inner exception.
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Returns true when the test-protocol query returns at least one row for the item.
        /// </summary>
        private bool TestProtocolExistsComplaint(string itemCode)
        {
            using (var recordset =
                new QualityControlBaseQueries()
                    .TestProtocolExistsComplaint("", itemCode))
            {
                if (recordset.RecordCount > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Loads the resize layout from a path built on Environment.CurrentDirectory, so the file
        /// is looked up relative to the process's current working directory.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            formresizer = new FormResizeInfo(Environment.CurrentDirectory
                + "\\UI\\Forms\\Custom\\QualityControl\\Complaint\\DORBEFEN_ComplaintForm.xml");
        }

        /// <summary>
        /// Doubles single quotes for values placed inside quoted SQL literals, and turns null into
        /// an empty string. For example, A'B becomes A''B.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
