/*
 * Handles UI events of the additional batch details form: choose-from-list filters and picks, link
 * buttons, attachment rows, tab switching, resizing and replies from the data selector. Most
 * handlers create a new IAdditionalBatchDetails through UdoFactoryClass and read the form into it
 * with LoadFromForm. They then change a header field or the current line of Properties or
 * Attachments and write it back with LoadToForm, mostly between Freeze(true) and Freeze(false).
 * Matrix rows arrive 1-based while document lines are 0-based, so Row - 1 is what reaches
 * SetCurrentLine. Two flows span two events: the revision list opens a DataSelectorForm in
 * OnChooseFromListBefore and gets its answer in OnDataSelectionAfter, and the attachment path cell
 * passes the static IsFileDialogDisplayed flag from OnDoubleClickBefore to OnDoubleClickAfter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    using SAPbouiCOM;
    using static CylaLia.ProcessForce.UI.Events.Helpers.DocumentSeriesTools;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;


    /// <summary>
    /// Bound to form type DORBEFEN_AdtBtch, which HandleEvent also checks for each item event. In
    /// the Before handlers, SetBubbleEvent(false) cancels the standard behaviour of the event being
    /// handled.
    /// </summary>
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        // The properties rectangle's resizer, made when the form loads.
        private RectangleResizer rectangleResizer;

        /// <summary>
        /// Modify form for match with actuall resolution. 
        /// </summary> 
        public AdditionalBatchDetailsEventHandler()
        {
            // Starts true so the first OnFormResizeAfter skips the properties rectangle resize.
            // rectangleResizer is only assigned in OnFormLoadAfter, and this keeps the first
            // resize from using it. The flag is cleared at the end of every OnFormResizeAfter.
            this.isFormResizedForInitialization = true;
            // Starts empty; the constructor registers no item UIDs for validation.
            ItemsToValidate = new List<string>();
            InitializeFormResizeInfo();
            // Consulted first in OnFormResizeAfter, where its DisableEventAfterResize flag can
            // skip the whole resize handling.
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is built from the process's current directory. If the add-on
            // runs with another working directory, the path points elsewhere.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml");
        }
        #region LookUps
        /// <summary>
        /// Collects the codes of the test protocol templates returned by the retest query for this
        /// item and revision at the company date. The result is an empty list when the query
        /// returns no rows.
        /// </summary>
        private List<string> GetTestProtocols(string itemCode, string revCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OTCL";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ItemCode", "U_RevCode", "U_TrsInvBtchReTest");
            var result = new List<string>();
            string revision = revCode;
            // With no revision on the document, the item's default revision is used instead. It is
            // read from column 0 of the first row GetDefaultRevision returns.
            if (string.IsNullOrEmpty(revCode))
            {
                using (var revRs = Query.ItemDetailsQueries.GetDefaultRevision(string.Empty, itemCode))
                {
                    revision = Convert.ToString(revRs.Fields.Item(0).Value);
                }
            }
            using (var rs = Query.QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetest("", ConnectionHolder.GetCompanyDate(""), itemCode,
                revision))
            {
                // Reads every row until EoF and takes the Code field of each one; the recordset is
                // disposed when the using block ends.
                while (!rs.EoF)
                {
                    result.Add(rs.Fields.Item("Code").Value);
                    rs.MoveNext();
                }
                return result;
            }
        }
        /// <summary>
        /// Turns the protocol codes into Code = value conditions joined by OR inside one outer
        /// bracket. For codes A, B and C the result is ((Code=A) OR (Code=B) OR (Code=C)); for a
        /// single code A it is ((Code=A)).
        /// </summary>
        private Conditions GetTestProtocolConditions(string itemCode, string revCode)
        {
            var lookUp = GetTestProtocols(itemCode, revCode);
            // An empty list gives a Conditions object with Count 0. OnChooseFromListBefore treats
            // that as "no matching protocols".
            if (lookUp.Count == 0)
            {
                return new Conditions();
            }
            var result = new Conditions();
            for (int i = 0; i < lookUp.Count; i++)
            {
                Condition cnd = result.Add();
                // Every condition gets its own pair of brackets. The first one opens one more
                // bracket, the one that wraps the whole OR chain.
                cnd.BracketOpenNum = 1;
                if (i == 0)
                {
                    cnd.BracketOpenNum += 1;
                }
                cnd.Alias = "Code";
                cnd.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                cnd.CondVal = lookUp[i];
                // Every condition closes its own bracket, and only the last one closes the outer
                // bracket as well.
                cnd.BracketCloseNum = 1;
                if (i == lookUp.Count - 1)
                {
                    cnd.BracketCloseNum += 1;
                }
                else
                {
                    // Each condition except the last is linked to the next one with OR, so the
                    // final condition has no relationship.
                    cnd.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return result;
        }
        #endregion
        #region Override
        /// <summary>
        /// Narrows or replaces a choose-from-list before it opens, based on the current document.
        /// Cases not listed here let the list open unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            switch (cfl.ChooseFromListUID)
            {
                case "CFL_CreateQualityControlTest":
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            // A new document read from the form supplies the item code and
                            // revision that select which protocols may be picked.
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form);
                            var cflcst = form.ChooseFromLists.Item("CFL_CreateQualityControlTest");
                            var conditions = GetTestProtocolConditions(_doc.U_ItemCode, _doc.U_Revision);
                            // With no matching protocols the user sees an error and the list is
                            // cancelled. The empty conditions are still applied afterwards.
                            if (conditions.Count == 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ABDT_NoMatchingTestProtocolsInfo");
                                SetBubbleEvent(false);
                            }
                            cflcst.SetConditions(conditions);
                        }
                        finally
                        {
                            form.Freeze(false);

                        }
                        break;
                    }
                case "CFL_WordCode":
                case "CFL_WordCode2":
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            var adbDoc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            adbDoc.LoadFromForm(form);
                            adbDoc.Properties.SetCurrentLine(itemEvent.Row - 1);
                            var prpCode = adbDoc.Properties.U_PrpCode;
                            // A property line with no property code has no word list to offer, so
                            // the list does not open.
                            if (string.IsNullOrEmpty(prpCode))
                            {
                                SetBubbleEvent(false);
                                return;
                            }
                            // Only the word codes defined for the line's property can be chosen.
                            // CFL_WordCode and CFL_WordCode2 both use this filter, in the list
                            // that raised the event.
                            var conditons = ChooseFromListConditionTools.AddOrConditions(
                                API.Tools.ItemUtils.ItemDetails.GetListOfWordCodesForProperty(string.Empty, prpCode).ToArray(), "U_WordCode"
                                );
                            form.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID).SetConditions(conditons);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                // The revision is picked from a custom DataSelectorForm instead of a standard
                // list. Its answer comes back in OnDataSelectionAfter with Type "CFL_RevCode".
                case "CFL_RevCode":
                    {
                        var items = itemEvent.CurrentForm.Items;
                        var item = items.Item("idtItCTbx");
                        var text_itemCode = (item.Specific as EditText);
                        try
                        {
                            // Lists revisions whose parent item is the item code typed on the
                            // form. Single quotes in the code are doubled so the value stays
                            // inside the quoted SQL literal, for example O'Brien becomes O''Brien.
                            string queryString = $"SELECT \"U_Code\", \"U_Description\" FROM \"@DORBEFEN_IDT1\" WHERE \"U_ParentItemCode\" = '{(text_itemCode.Value ?? string.Empty).Replace("'", "''")}'";

                            // DataSelectorForm is configured through static members, so every
                            // setting below must be made before OpenForm. AutoCallWhenOneResult
                            // false makes the user confirm even a single row.
                            DataSelectorForm.AutoCallWhenOneResult = false;
                            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RevisionsList");
                            DataSelectorForm.DataTable = queryString;
                            DataSelectorForm.MultipleSelection = false;
                            DataSelectorForm.InfoMessage = string.Empty;
                            DataSelectorForm.FormUid = itemEvent.FormUID;
                            DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCTest_ComplaintsRevisionCode"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_IDT_Description") };
                            DataSelectorForm.OpenForm("CFL_RevCode", itemEvent, true);
                            // Cancels the standard list so that only the data selector appears.
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            // Releases the EditText, item and items COM wrappers whether or not
                            // opening the selector succeeded.
                            Memory.ReleaseComObject(text_itemCode);
                            Memory.ReleaseComObject(item);
                            Memory.ReleaseComObject(items);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Handles combo changes after the new value is set; only QCSCbx is handled.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "QCSCbx":
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            // Reads the form into a new document and writes that document straight
                            // back. The form then shows what the document holds after the new
                            // selection.
                            _doc.LoadFromForm(form, true);
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes the values picked in a choose-from-list into the document and back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            // SelectedObjects is null when the list closes without a pick, and then nothing
            // changes.
            if (cfl.SelectedObjects == null) return;
            var form = itemEvent.CurrentForm;
            // Any pick counts as an edit: a form in OK mode moves to Update mode so the change can
            // be saved.
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            switch (cfl.ChooseFromListUID)
            {
                case "DORBEFEN_CountryCode":
                    {
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form, true);
                            // Sets the origin from the Code column of the first picked row.
                            _doc.U_Origin = cfl.SelectedObjects.GetValue("Code", 0).ToString();
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                case "CFL_AttBPCode":
                    {
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form, true);
                            // Fills the business partner code and name on the attachment line
                            // matching the clicked matrix row.
                            _doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            _doc.Attachments.U_BPCode = cfl.SelectedObjects.GetValue("CardCode", 0).ToString();
                            _doc.Attachments.U_BPName = cfl.SelectedObjects.GetValue("CardName", 0).ToString();
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                // Allows several properties in one pick. The first one is written to the clicked
                // row's line.
                case "CFL_PrpCode":
                    {
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form, true);
                            // Only the first pass positions the current line. After each pick,
                            // Properties.Add() is called, and later passes write to whichever line
                            // Add left current.
                            for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                            {
                                if (i == 0)
                                {
                                    _doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                                }
                                // The name, unit of measure and dates go to the DS_ fields of the
                                // concrete AdditionalBatchDetailsProperties class, which
                                // IAdditionalBatchDetails does not expose. Dates are stored as
                                // yyyyMMdd text, or as an empty string when the picked value is
                                // null.
                                _doc.Properties.U_PrpCode = cfl.SelectedObjects.GetValue("U_PrpCode", i);
                                (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_PrpName = cfl.SelectedObjects.GetValue("U_PrpName", i);
                                (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_PrpUoM = cfl.SelectedObjects.GetValue("U_UoM", i);
                                (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_PrpAddDate = cfl.SelectedObjects.GetValue("CreateDate", i) != null ? cfl.SelectedObjects.GetValue("CreateDate", i).ToString("yyyyMMdd") : "";
                                (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_PrpUpdateDate = cfl.SelectedObjects.GetValue("UpdateDate", i) != null ? cfl.SelectedObjects.GetValue("UpdateDate", i).ToString("yyyyMMdd") : "";
                                // Runs once per picked row, after that row's values are written,
                                // so N picks call Add N times.
                                _doc.Properties.Add();
                            }
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                // CFL_WordCode fills the line's U_WordCode and word name; CFL_WordCode2 below
                // fills U_ActualWordValue and the active word name from the same columns.
                case "CFL_WordCode":

                    {
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form, true);
                            _doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                            _doc.Properties.U_WordCode = cfl.SelectedObjects.GetValue("U_WordCode", 0);
                            (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_WordName = cfl.SelectedObjects.GetValue("U_WordName", 0);
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                case "CFL_WordCode2":

                    {
                        try
                        {
                            form.Freeze(true);
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(form, true);
                            _doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                            _doc.Properties.U_ActualWordValue = cfl.SelectedObjects.GetValue("U_WordCode", 0);
                            (_doc.Properties as API.Documents.AdditionalBatchDetails.AdditionalBatchDetailsProperties).DS_ActiveWordName = cfl.SelectedObjects.GetValue("U_WordName", 0);
                            _doc.LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    }
                // Opens a new quality control test form prefilled from this batch and the protocol
                // picked in the list.
                case "CFL_CreateQualityControlTest":
                    {
                        // Only the first picked row is used; its U_TestPrclCode becomes the test's
                        // protocol number.
                        var dto = cfl.SelectedObjects.GetValue("U_TestPrclCode", 0).ToString();
                        var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                        _doc.LoadFromForm(itemEvent.CurrentForm, true);

                        // The form is loaded first and filled while frozen. It only becomes
                        // visible in the finally block.
                        var testForm = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
                        try
                        {
                            // Index 6 of TrsTypCmb is selected before the test document is read,
                            // so the document is loaded with that transaction type already set.
                            testForm.Freeze(true);
                            (testForm.Items.Item("TrsTypCmb").Specific as ComboBox).Select(6, BoSearchKey.psk_Index);

                            // aux and doc refer to the same test document. It gets the protocol,
                            // transaction type BT and this batch's U_DistNumber as batch, then is
                            // written to the test form.
                            var aux = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2);
                            aux.LoadFromForm(testForm, true);
                            var doc = aux;
                            doc.U_TestProtocolNo = dto;
                            aux.U_TransType = "BT";
                            aux.Batches.U_Batch = _doc.U_DistNumber;
                            aux.LoadToForm(testForm);

                            (testForm.Items.Item("MnfSerCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_ManufacOrd", BoSeriesMode.sf_View);
                        }
                        catch (Exception ex)
                        {
                            // A failure while filling is shown to the user. The test form is still
                            // unfrozen and shown in the finally block.
                            ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        }
                        finally
                        {
                            testForm.Freeze(false);
                            // The test form is shown even when filling failed.
                            testForm.VisibleEx = true;
                            try
                            {
                                // Selects the document series whose value equals the default
                                // series for DORBEFEN_QCTest. If no value matches, the combo is
                                // left as it is, and any COM error here is ignored.
                                var cbox_series = (testForm.Items.Item("SeriesCmb").Specific as ComboBox);
                                var validValues_series = cbox_series.ValidValues;
                                var defaultSeriesName = GetDefaultSeries("DORBEFEN_QCTest").ToString();
                                for (int s = 0, sc = validValues_series.Count; s < sc; s++)
                                {
                                    if (validValues_series.Item(s).Value == defaultSeriesName)
                                    {
                                        cbox_series.Select(s, BoSearchKey.psk_Index);
                                        break;
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                        break;
                    }
            }

            return;
        }

        /// <summary>
        /// Replaces the standard link-arrow behaviour for several matrices and grids by opening the
        /// related document or master data form. It reads the key from the document or from the
        /// row's data table.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Property links open the property master data form for the clicked line's property
            // code. The finally block cancels the standard link even if opening fails.
            if (itemEvent.ItemUID == "idtPrpMtx")
            {
                if (itemEvent.ColUID == "prpCodCol")
                {
                    try
                    {
                        var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                        _doc.LoadFromForm(itemEvent.CurrentForm);
                        _doc.Properties.SetCurrentLine(itemEvent.Row - 1);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_33", API.Tools.ItemUtils.ItemDetails.GetItemDetailPropertyCode("", _doc.Properties.U_PrpCode));
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            // For the QC grid, GetDataTableRowIndex turns the visible grid row into the data table
            // row. Each column opens its document from a hidden key column: DocEntry, CompDE,
            // U_NcmrNo, U_InsCode (trimmed) or QCPDocEntr.
            if (itemEvent.ItemUID == "morOrdrs")
            {
                Grid grid = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific);
                DataTable dataTable = grid.DataTable;
                try
                {
                // Only the listed columns cancel the standard link; links in other columns keep
                // their default behaviour.
                switch (itemEvent.ColUID)
                {
                    case "DocNum":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_OQCT", dataTable.GetValue("DocEntry", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.QualityControlTest);
                        SetBubbleEvent(false);
                        break;
                    case "CompDN":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_CPL", dataTable.GetValue("CompDE", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.Complaint);
                        SetBubbleEvent(false);
                        break;
                    case "U_NcmrDN":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_ONTR", dataTable.GetValue("U_NcmrNo", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.NonconformityRI);
                        SetBubbleEvent(false);
                        break;
                    case "U_InsCode":
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_46", dataTable.GetValue("U_InsCode", grid.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim(), ObjectTypes.Inspection);
                        SetBubbleEvent(false);
                        break;
                    case "QCPDocNum":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_QCPool", dataTable.GetValue("QCPDocEntr", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.QualityPool);
                        // After the quality pool form opens, menu 1304 is activated.
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        SetBubbleEvent(false);
                        break;
                            
                }
                }
                finally
                {
                    // The finally block releases the data table and grid, whichever column was
                    // pressed.
                    Memory.ReleaseComObject(dataTable, grid);
                }
            }
            if (itemEvent.ItemUID == "CmplsMtx")
            {
                // This case does not cancel the event. It only picks which document type the
                // column's LinkedButton opens, and the standard link then opens it.
                if (itemEvent.ColUID == "TransId")
                {
                    var form = itemEvent.CurrentForm;
                    var items = form.Items;
                    var item = items.Item("CmplsMtx");
                    var matrix = (item.Specific as Matrix);
                    var columns = matrix.Columns;
                    var column = columns.Item("TransId");
                    try
                    {

                        // TransType comes from the CmplsData data table at the 0-based row. An
                        // empty type returns at once, the finally block still releases the COM
                        // objects, and the link is left unchanged.
                        string transType = GetComplaintRelatedValue(form, itemEvent.Row - 1, "TransType");
                        if (string.IsNullOrEmpty(transType)) return;
                        var VLinked = (column.ExtendedObject as LinkedButton);

                        // Two-letter codes map to purchasing (P*) and sales (S*) document types. A
                        // code not listed leaves the link's previous target in place.
                        switch (transType)
                        {
                            case "PG":
                                VLinked.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                                break;

                            case "PP":
                                VLinked.LinkedObject = BoLinkedObject.lf_PurchaseOrder;
                                break;

                            case "PI":
                                VLinked.LinkedObject = BoLinkedObject.lf_PurchaseInvoice;
                                break;

                            case "PR":
                                VLinked.LinkedObject = BoLinkedObject.lf_GoodsReturns;
                                break;

                            case "SS":
                                VLinked.LinkedObject = BoLinkedObject.lf_Order;
                                break;

                            case "SD":
                                VLinked.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                                break;

                            case "SI":
                                VLinked.LinkedObject = BoLinkedObject.lf_Invoice;
                                break;

                            case "SR":
                                VLinked.LinkedObject = BoLinkedObject.lf_DeliveryNotesReturns;
                                break;
                        }
                    }

                    finally
                    {
                        // Releases every wrapper taken above, including the form itself.
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(form);

                    }
                }
                else if (itemEvent.ColUID == "CmplId")
                {
                    // The complaint link always cancels the standard link. A complaint form opens
                    // only when the row has a complaint id.
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        var complntlId = GetComplaintRelatedValue(form, itemEvent.Row - 1, "CmplId");
                        if (!string.IsNullOrEmpty(complntlId))
                            API.UI.FormOpener.OpenDocumentForm("DORBEFEN_CPL", complntlId, ObjectTypes.Complaint);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                        SetBubbleEvent(false);
                    }
                }
            }


            // Return-document links open the standard form for the row's document type instead of
            // the default link.
            if (itemEvent.ItemUID == "idtRetMtx")
            {
                if (itemEvent.ColUID == "retDceCol")
                {
                    // Cancels before any lookup, so a lookup failure still leaves the standard
                    // link suppressed.
                    SetBubbleEvent(false);
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("RetData");
                    try
                    {
                        int columnsCount = dataTable.Columns.Count;
                        // Column names go through MakeNameCompatible before lookup. Dct gives the
                        // document descriptor passed to getDocInfo, and Dce gives the numeric key
                        // the opened form uses.
                        string Docu = Convert.ToString(dataTable.GetValue(CylaLia.Core.UI.Tools.UITools.MakeNameCompatible("Dct"), itemEvent.Row - 1));
                        int id = Convert.ToInt32(dataTable.GetValue(CylaLia.Core.UI.Tools.UITools.MakeNameCompatible("Dce"), itemEvent.Row - 1));
                        // getDocInfo turns the descriptor into a docType. The switch then picks
                        // the standard form for returns, credit notes, purchase returns or
                        // purchase credit notes.
                        var docInfo = global::CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.DocInfo.getDocInfo(Docu);

                        switch (docInfo.docType)
                        {
                            case BoObjectTypes.oReturns:
                                application.OpenForm(BoFormObjectEnum.fo_DeliveryNotesReturns, "", id.ToString());
                                break;
                            case BoObjectTypes.oCreditNotes:
                                application.OpenForm(BoFormObjectEnum.fo_InvoiceCreditMemo, "", id.ToString());
                                break;
                            case BoObjectTypes.oPurchaseReturns:
                                application.OpenForm(BoFormObjectEnum.fo_GoodsReturns, "", id.ToString());
                                break;
                            case BoObjectTypes.oPurchaseCreditNotes:
                                application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoiceCreditMemo, "", id.ToString());
                                break;
                            // Correction invoices and their reversals open nothing and show no
                            // error.
                            case BoObjectTypes.oCorrectionInvoice:
                            case BoObjectTypes.oCorrectionInvoiceReversal:
                            case BoObjectTypes.oCorrectionPurchaseInvoice:
                            case BoObjectTypes.oCorrectionPurchaseInvoiceReversal:
                                break;
                            default:
                                // Unknown types throw, and the catch below shows that error, so
                                // nothing opens.
                                throw new Exception("Invalid document type.");
                        }
                    }
                    catch (System.Exception exc)
                    {
                        // Shows the message of any failure, including the invalid document type
                        // thrown above.
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(form);
                    }
                }
            }

            // The inventory column link opens the item details master data of the batch's item.
            if (itemEvent.ItemUID == "idtInvMtx")
            {
                if (itemEvent.ColUID == "invRvcCol")
                {
                    // Cancels the standard link first. The InvData data table is fetched only so
                    // that the finally block can release it.
                    SetBubbleEvent(false);
                    var form = itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataTables = dataSources.DataTables;
                    var dataTable = dataTables.Item("InvData");
                    try
                    {

                        var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                        _doc.LoadFromForm(form);
                        // Looks up the item details code for the document's item and opens
                        // DORBEFEN_1 with it.
                        string code = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, _doc.U_ItemCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", code);
                    }
                    catch (System.Exception exc)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataTable);

                        Memory.ReleaseComObject(dataTables);

                        Memory.ReleaseComObject(dataSources);

                        Memory.ReleaseComObject(form);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one cell of the CmplsData data table as a string, with rowNo 0-based. The caller
        /// keeps ownership of form; only the data source wrappers taken here are released.
        /// </summary>
        private string GetComplaintRelatedValue(Form form, int rowNo, string columnId)
        {
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("CmplsData");
            try
            {

                return Convert.ToString(dataTable.GetValue(columnId, rowNo));
            }

            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);

            }
        }

        /// <summary>
        /// Uses the Load user data source as a countdown of matrix loads to skip.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                // Each load while the count is above zero is cancelled and the count is
                // decremented. For example, "2" cancels the next two loads and lets the third one
                // run.
                if (loadCount > 0)
                {
                    SetBubbleEvent(false);
                    // A missing or non-numeric Load value throws, the empty catch swallows it, and
                    // the load goes ahead.
                    form.DataSources.UserDataSources.Item("Load").Value = (--loadCount).ToString();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles link buttons and attachment buttons before their standard action. Only some
        /// branches cancel that action.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Revision link: opens the item details master data for the document's item and
            // cancels the standard action.
            if (itemEvent.ItemUID == "RevCLnk")
            {
                var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                _doc.LoadFromForm(form);
                string code = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode(string.Empty, _doc.U_ItemCode);
                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", code);
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID.Equals("idtItCLnk"))
            {
                var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                _doc.LoadFromForm(form);
                // Item link: opens the item's bill of materials for the current revision when
                // GetBomCode finds one.
                var bomCode = API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, _doc.U_ItemCode, _doc.U_Revision);
                if (!string.IsNullOrEmpty(bomCode))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode);
                }
                else
                {
                    // With no BOM code, menu 3073 is activated. The item code is typed into item 5
                    // of the form that opens and item 1 is pressed.
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    var form2 = ConnectionHolder.Application.Forms.ActiveForm;
                    (form2.Items.Item("5").Specific as EditText).Value = _doc.U_ItemCode;
                    form2.Items.Item("1").Click();
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "SysLnk")
            {
                // Reads the saved header values from the @DORBEFEN_OABT data source, not from the
                // edit fields.
                var DBDS = (form.DataSources.DBDataSources.Item("@DORBEFEN_OABT"));
                string _dbItmCode = DBDS.GetValue("U_ItemCode", 0).Trim();
                string _dbRevCode = DBDS.GetValue("U_Revision", 0).Trim();
                string _dbDistNum = DBDS.GetValue("U_DistNumber", 0).Trim();
                // Stores the revision in FormDataHolder under additionalBatchDetails/revision
                // before the next form opens, so that it is already in place when that form
                // starts.
                FormDataHolder.SetResource("additionalBatchDetails", "revision", _dbRevCode);
                ConnectionHolder.Application.Menus.Item("12290").Activate();
                var newForm = ConnectionHolder.Application.Forms.ActiveForm;
                // Only fills the opened form when its type is 65053. Otherwise the handler returns
                // without cancelling the press.
                if (newForm.Type != 65053)
                {
                    return;
                }
                try
                {
                    newForm.Freeze(true);
                    ((EditText)newForm.Items.Item("40").Specific).Value = _dbItmCode;
                    ((EditText)newForm.Items.Item("62").Specific).Value = _dbDistNum;
                    // Fills items 40 and 62 with item code and batch number, then presses item 37.
                    // The finally block unfreezes the form and cancels the original press.
                    newForm.Items.Item("37").Click();
                }
                finally
                {
                    newForm.Freeze(false);
                    SetBubbleEvent(false);

                }

            }
            // Points the base document LinkedButton at U_BaseType and does not cancel the press.
            // The standard link then opens that type.
            if (itemEvent.ItemUID == "BECLnk")
            {
                var DBDS = (form.DataSources.DBDataSources.Item("@DORBEFEN_OABT"));
                var VLinked = ((LinkedButton)form.Items.Item(itemEvent.ItemUID).Specific);
                string _dbBsTyp = DBDS.GetValue("U_BaseType", 0).Trim();
                if (!string.IsNullOrEmpty(_dbBsTyp))
                {
                    // U_BaseType must be numeric and is cast straight to BoLinkedObject, so its
                    // number is used as the enum value. An empty base type leaves the link as it
                    // was.
                    int _dbBsTypInt = Convert.ToInt32(_dbBsTyp);
                    VLinked.LinkedObjectType = _dbBsTyp;
                    VLinked.LinkedObject = (BoLinkedObject)_dbBsTypInt;
                }

            }
            // Opens the manufacturing order form for U_MnfDocEntry; the press is not cancelled.
            if (itemEvent.ItemUID == "MECLnk")
            {
                var DBDS = (form.DataSources.DBDataSources.Item("@DORBEFEN_OABT"));
                API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", DBDS.GetValue("U_MnfDocEntry", 0), ObjectTypes.ManufacturingOrder);
            }
            // The browse button focuses and double-clicks column 5 in the matrix row whose number
            // equals the attachment count. That raises the same double-click events as a user
            // double-click on that cell.
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                var _form = itemEvent.CurrentForm;
                var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                _doc.LoadFromForm(_form);
                var mtx = _form.Items.Item("attMtx").Specific as Matrix;
                mtx.SetCellFocus(_doc.Attachments.Count, 5);
                mtx.Columns.Item(5).Cells.Item(_doc.Attachments.Count).Click(BoCellClickType.ct_Double);
            }
            else if (itemEvent.ItemUID == "AttDspBtn")
            {
                var _form = itemEvent.CurrentForm;
                var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                _doc.LoadFromForm(_form);
                // GetSelectedRow gives a 1-based row or -1. index - 1 must lie below
                // Attachments.Count; with 2 attachments, rows 1 and 2 pass and row 3 does not.
                int index = GetSelectedRow(_form, "attMtx");
                if (index != -1 && index - 1 < _doc.Attachments.Count)
                {
                    _doc.Attachments.SetCurrentLine(index - 1);
                    if (!string.IsNullOrEmpty(_doc.Attachments.U_FullPath))
                    {
                        var mtx = _form.Items.Item("attMtx").Specific as Matrix;
                        // A plain click on column 5 of the selected row is only sent when that
                        // attachment already has a path.
                        mtx.Columns.Item(5).Cells.Item(index).Click();
                    }
                }
            }
            else if (itemEvent.ItemUID == "AttDelBtn")
            {
                var _form = itemEvent.CurrentForm;
                try
                {
                    _form.Freeze(true);
                    var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                    _doc.LoadFromForm(_form);
                    int index = GetSelectedRow(_form, "attMtx");
                    if (index != -1 && index - 1 < _doc.Attachments.Count)
                    {
                        _doc.Attachments.SetCurrentLine(index - 1);
                        if (!string.IsNullOrEmpty(_doc.Attachments.U_FullPath))
                        {
                            // Only an attachment that has a path is removed; the form is then
                            // refreshed from the document.
                            _doc.Attachments.DelRowAtPos(index - 1);
                            _doc.LoadToForm(_form);
                        }
                    }
                    // Update mode is set after every delete-button press, even when nothing was
                    // removed.
                    _form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    _form.Freeze(false);
                }
            }

        }
        /// <summary>
        /// Before a double-click on the attachment path cell: rows outside the attachment lines are
        /// ignored.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attMtx")
            {
                if (itemEvent.ColUID == "fpathCol")
                {
                    var _form = itemEvent.CurrentForm;
                    try
                    {
                        _form.Freeze(true);
                        var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                        _doc.LoadFromForm(_form);
                        if (itemEvent.Row < 1 || itemEvent.Row - 1 >= _doc.Attachments.Count)
                        {
                            return;
                        }
                        _doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // A line that already has a path only refreshes the form and does not set
                        // the file dialog flag.
                        if (!string.IsNullOrEmpty(_doc.Attachments.U_FullPath))
                        {
                            _doc.LoadToForm(_form);
                            return;
                        }
                        // Tells OnDoubleClickAfter that the file dialog was shown for this
                        // double-click. The flag is static and is shared by every open form of
                        // this type.
                        AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                }
            }
        }
        /// <summary>
        /// After a double-click on the attachment path cell: uses the flag set in
        /// OnDoubleClickBefore to decide whether the line's path counts as edited.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attMtx")
            {
                if (itemEvent.ColUID == "fpathCol")
                {
                    var _form = itemEvent.CurrentForm;
                    try
                    {
                        _form.Freeze(true);
                        var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                        _doc.LoadFromForm(_form);
                        if (itemEvent.Row < 1 || itemEvent.Row - 1 >= _doc.Attachments.Count)
                        {
                            return;
                        }
                        // Clears the flag first, so one dialog affects only one After event.
                        if (AddtitionalBatchDetailsForm.IsFileDialogDisplayed)
                        {
                            AddtitionalBatchDetailsForm.IsFileDialogDisplayed = false;
                            _doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(_doc.Attachments.U_FullPath))
                            {
                                // The path is written as empty and then back to its old value, so
                                // the line's path is set again through the document. In OK mode
                                // the form switches to Update mode to allow saving.
                                string oldPath = _doc.Attachments.U_FullPath;
                                _doc.Attachments.U_FullPath = "";
                                _doc.Attachments.U_FullPath = oldPath;
                                if (_form.Mode == BoFormMode.fm_OK_MODE)
                                    _form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else
                        {
                            // Without the dialog flag, only the current line moves to the clicked
                            // row before the form is refreshed.
                            _doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        }
                        _doc.LoadToForm(_form);
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                }
            }

        }
        /// <summary>
        /// Returns the first selected 1-based row of the matrix, or -1 when none is selected. With
        /// rows 2 and 4 selected the result is 2.
        /// </summary>
        private int GetSelectedRow(Form form, string matrixUid)
        {
            var mtx = (Matrix)form.Items.Item(matrixUid).Specific;
            int result = -1;
            for (int i = 1; i <= mtx.RowCount; i++)
            {
                if (mtx.IsRowSelected(i))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Reads the whole form into a new document only to return its item code.
        /// </summary>
        private static string GetItemCodeValue(Form form)
        {
            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
            _doc.LoadFromForm(form);
            return _doc.U_ItemCode;
        }
        /// <summary>
        /// A press on any of the seven tab items switches the visible pane.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtBatTab" || itemEvent.ItemUID == "idtGrpTab" || itemEvent.ItemUID == "idtQCTab" || itemEvent.ItemUID == "idtATTab" || itemEvent.ItemUID == "idtCMPTab" || itemEvent.ItemUID == "idtRetTab" || itemEvent.ItemUID == "idtInvTab")
            {
                SwitchPanel(ref itemEvent);
            }
        }

        /// <summary>
        /// Builds the properties rectangle resizer from the default height and width in the form
        /// XML for this form UID.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml",FormUID);
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\AdditionalBatchDetails\DORBEFEN_AdditionalBatchDetailsForm.xml",FormUID);
                // A zero height or width, or any exception, falls back to a 330 by 520 resizer.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Makes the next OnFormResizeAfter skip the rectangle resize, since that resize
            // belongs to the form being set up.
            isFormResizedForInitialization = true;
        }
        /// <summary>
        /// Keeps the layout in step with the form size. The rectangle resize is skipped for the
        /// first resize after construction or load.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            Form form = (itemEvent.CurrentForm);
            // The restore/adjust helper sees every resize that gets past the disable check, before
            // any layout work here.
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            if (!itemEvent.BeforeAction)
            {
                // The idtPrpRct rectangle follows the form only on After events, and not on the
                // initialization resize.
                if (!isFormResizedForInitialization)
                {
                    Form frm = (itemEvent.CurrentForm);
                    rectangleResizer.Resize(frm,"idtPrpRct");
                }
            }

            // The XML-based layout resize runs only while the form is visible.
            if(form.Visible)
                formresizer.Resize(ref form);
            // Cleared on every pass, so only one resize is skipped after each load.
            isFormResizedForInitialization = false;
        }
        #endregion
        /// <summary>
        /// Shows the pane that belongs to the pressed tab. It also points form.Settings.MatrixUID
        /// at that tab's matrix, where there is one, so form settings act on it. Panes: batch 1,
        /// properties 2, QC 3, attachments 4, complaints 5, returns 6, inventory 7.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

            Form form = itemEvent.CurrentForm;
            try
            {

                switch (itemEvent.ItemUID)
                {

                    case "idtBatTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                // The batch tab changes only the pane level and leaves the
                                // MatrixUID setting as it was.
                                form.PaneLevel = 1;
                            }
                            finally
                            {
                                form.Freeze(false);

                            }
                            break;
                        }
                    case "idtGrpTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                form.Settings.MatrixUID = "idtPrpMtx";
                                form.PaneLevel = 2;
                            }
                            finally
                            {
                                form.Freeze(false);

                            }
                            break;
                        }
                    case "idtQCTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                form.Settings.MatrixUID = "morOrdrs";
                                form.PaneLevel = 3;
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                    case "idtCMPTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                form.Settings.MatrixUID = "CmplsMtx";
                                form.PaneLevel = 5;
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                    case "idtATTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                form.Settings.MatrixUID = "attMtx";
                                form.PaneLevel = 4;
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                    case "idtRetTab":
                        {
                            form.Freeze(true);
                            IAdditionalBatchDetails _docRevDline = null;
                            IAdditionalBatchDetails _docIdt = null;
                            try
                            {
                                // Switches to the returns matrix and pane 6. The finally block
                                // also releases the two document variables and unfreezes the form.
                                form.Settings.MatrixUID = "idtRetMtx";
                                form.PaneLevel = 6;
                            }
                            finally
                            {
                                Memory.ReleaseComObject(_docIdt);

                                Memory.ReleaseComObject(_docRevDline);


                                form.Freeze(false);
                            }
                            break;
                        }
                    case "idtInvTab":
                        {
                            form.Freeze(true);
                            try
                            {
                                form.Settings.MatrixUID = "idtInvMtx";
                                form.PaneLevel = 7;
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                // Any error while switching is shown on the status bar as a long error message.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Receives data selector results for this form type. Type tells which request they answer:
        /// the revision pick, or the creation or opening of a QC test or pool.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            if (evargs.Values != null)
            {
                // Ignores empty results, results when the holder has no form UID, and results
                // aimed at a form of another type.
                if (evargs.Values.Count == 0 || string.IsNullOrEmpty(global::CylaLia.Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid) || ConnectionHolder.Application.Forms.Item(FormUID).TypeEx != "DORBEFEN_AdtBtch")
                {
                    return;
                }
                SAPbouiCOM.Form _form;
                // Gets the form again inside a try; if it can no longer be found, the handler
                // returns quietly.
                try
                {
                    _form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {

                    return;
                }
                try
                {
                    _form.Freeze(true);

                    switch (evargs.Type)
                    {
                        case "CFL_RevCode":
                            var _doc = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails);
                            _doc.LoadFromForm(_form, true);
                            // Only the first selected row is used. Its U_Code and U_Description
                            // become the revision and revision description.
                            _doc.U_Revision = evargs.Values.First().Value["U_Code"].ToString();
                            _doc.U_RevisionDesc = evargs.Values.First().Value["U_Description"].ToString();
                            _doc.LoadToForm(_form);
                            
                            // Changing the revision counts as an edit, so a form in OK mode moves
                            // to Update mode.
                            if(_form.Mode == BoFormMode.fm_OK_MODE)
                            {
                                _form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        case "DORBEFEN_CreateQCT":
                            // Creating a QC test or pool is delegated to QualityControlTestTools,
                            // along with the QualityControlData held statically on the form class.
                            CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, AddtitionalBatchDetailsForm.QualityControlData);
                            break;
                        case "DORBEFEN_OpenQCT":
                            CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools.OpenQCTestOrPool(evargs);
                            break;

                    }
                }
                finally
                {
                    _form.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_AdtBtch reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_AdtBtch";
        }
    }
}
