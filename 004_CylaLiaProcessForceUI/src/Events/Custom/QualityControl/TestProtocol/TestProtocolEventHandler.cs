/*
 * Handles the "before" phase of item-press and double-click events on the test protocol form:
 * attachment matrix actions, and link buttons that open the master data form of a related item,
 * template, group or operation. Each link case builds an empty test protocol document, fills it
 * from the open form and cancels the event's default handling. It then looks up the related
 * record's Code and opens that form only when a code is found. The constructor fixes the form's
 * starting size, grid sort order and the list of validated controls. Both handlers take the form
 * from the event and release that COM reference in their finally blocks.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.DI.Database.Joining;
using CylaLia.ProcessForce.UI.CommonLogic;
using CylaLia.Core.DI.Database.JoiningUI;
using CylaLia.Core.DI.Database.Conditions;
using CylaLia.Core.DI.Database.Joining.Options;
using CylaLia.Core.DI.Database.UI;
using CylaLia.Core.UI.Events.ModifiedFields;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.RightClick;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Default and current sizes are set to the same 510 by 725, so the form starts at its
        /// default size.
        /// </summary>
        public TestProtocolEventHandler():
            base()
        {
            defaultFormHeight = 510;
            defaultFormWidth = 725;

            currentFormHeight = 510;
            currentFormWidth = 725;

            // Both the test property and item property grids start sorted ascending.
            TestPropertiesSortType = BoGridSortType.gst_Ascending;
            ItemPropertiesSortType = BoGridSortType.gst_Ascending;

            // Collects the item ids the base class keeps in validatingControls: header text boxes,
            // the five matrices and DORBEFEN_TCL9.
            validatingControls = new List<string>(1);
            validatingControls.Add("tprCodTbx");
            validatingControls.Add("tprItCTbx");
            validatingControls.Add("tprRvCTbx");
            validatingControls.Add("tprWhCTbx");
            validatingControls.Add("tprBinCTbx");
            validatingControls.Add("tprPrjTbx");
            validatingControls.Add("tprTCdTbx");
            validatingControls.Add("trsBPCTbx");
            validatingControls.Add("trsMBPTbx");
            validatingControls.Add("tprPrpMtx");
            validatingControls.Add("tprIPrMtx");
            validatingControls.Add("tprRscMtx");
            validatingControls.Add("tprItmMtx");
            validatingControls.Add("tprAttMtx");
            validatingControls.Add("DORBEFEN_TCL9");
            // Runs once the size fields above already hold 510 by 725.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Branches on the pressed item's id, and any id without a case passes through untouched.
        /// An exception from any case is reported through ExceptionHandler instead of propagating,
        /// and the finally block still releases the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            Form form = null;

            try
            {
                form = itemEvent.CurrentForm;

                switch (itemEvent.ItemUID)
                {
                    case "tprAttMtx":
                        // Default handling is cancelled only when the helper reports a click on
                        // the attPthCol or fpathCol column of the attachment matrix.
                        if (Attachments.AttachmentsMatrixPathColumnsClicked("tprAttMtx", new List<string> { "attPthCol", "fpathCol" }, itemEvent))
                        {
                            this.SetBubbleEvent(false);
                        }
                        break;
                    // The browse, display and delete buttons all act on the tprAttMtx matrix under
                    // the QCProtocol object type; browse and display also name the fpathCol
                    // column.
                    case "attBrwBtn":
                        Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "tprAttMtx", "fpathCol", ObjectTypes.QCProtocol);
                        break;
                    case "attDspBtn":
                        Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "tprAttMtx", "fpathCol", ObjectTypes.QCProtocol);
                        break;
                    case "attDelBtn":
                        Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "tprAttMtx", ObjectTypes.QCProtocol);
                        break;
                    case "tprRvCLnk":
                        // The item code comes from a document loaded from the form, so the value
                        // on screen is used rather than a stored record.
                        ITestProtocol QCTemp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QCProtocol) as ITestProtocol;
                        (QCTemp as UIUDOBean).LoadFromForm(form);
                        // Default handling is cancelled before the lookup, so it stays cancelled
                        // even when the item code is empty and nothing opens.
                        this.SetBubbleEvent(false);
                        if (String.IsNullOrEmpty(QCTemp.U_ItemCode))
                            break;
                        IItemDetails item = (IItemDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Item);
                        // The item form opens only when GetByItemCode returns true and the loaded
                        // item has a non-empty Code.
                        if (item.GetByItemCode(QCTemp.U_ItemCode) && !String.IsNullOrEmpty(item.Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, ObjectTypes.Item, false);
                        }
                        break;
                    case "tprTCdLnk":
                        ITestProtocol QCTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QCProtocol) as ITestProtocol;
                        (QCTemplate as UIUDOBean).LoadFromForm(form);
                        this.SetBubbleEvent(false);
                        // Queries @DORBEFEN_OTPT for the Code whose U_TemplateCode equals the
                        // protocol's template code; an empty result ends the case with no form
                        // opened.
                        string templateObjectCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTPT", "Code", "U_TemplateCode", QCTemplate.U_TemplateCode);
                        if (String.IsNullOrEmpty(templateObjectCode))
                            break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_60", templateObjectCode, ObjectTypes.QCPrototype, false);
                        break;
                    case "tprGrNLnk":
                        ITestProtocol QCObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QCProtocol) as ITestProtocol;
                        (QCObject as UIUDOBean).LoadFromForm(form);
                        this.SetBubbleEvent(false);
                        // Same lookup pattern against @DORBEFEN_OTCG, matching U_GrpCode, before
                        // opening the group form.
                        string groupObjectCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCG", "Code", "U_GrpCode", QCObject.U_GrpCode);
                        if (String.IsNullOrEmpty(groupObjectCode))
                            break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", groupObjectCode, ObjectTypes.QCGroup, false);
                        break;
                    case "trsOprLnk":
                        ITestProtocol QCObjectOpr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QCProtocol) as ITestProtocol;
                        (QCObjectOpr as UIUDOBean).LoadFromForm(form);
                        this.SetBubbleEvent(false);
                        // The protocol's U_TrsOprCode is matched against the U_OprCode column of
                        // @DORBEFEN_OOPR.
                        string oprObjectCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OOPR", "Code", "U_OprCode", QCObjectOpr.U_TrsOprCode);
                        if (!String.IsNullOrEmpty(oprObjectCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_14", oprObjectCode, ObjectTypes.Operation, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on a caught error alike.
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Unlike the item-press handler this has no catch, so an exception from the attachment
        /// helper propagates to the caller after the finally block releases the form.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;

            try
            {
                form = itemEvent.CurrentForm;

                switch (itemEvent.ItemUID)
                {
                    case "tprAttMtx":
                        bool fileDialogDisplayed;
                        bool bubbleEvent;
                        // The helper reports, through two out values, whether it showed a file
                        // dialog and whether default handling should stop.
                        Attachments.AttachmentsMatrixOnDoubleClickBefore("tprAttMtx", "fpathCol", new List<string> { "attPthCol", "attFNmCol", "attADtCol" }, ObjectTypes.QCProtocol, itemEvent, out fileDialogDisplayed, out bubbleEvent);
                        // Stored on the TestProtocolForm type itself, so the flag is shared by
                        // every test protocol form rather than kept per form.
                        TestProtocolForm.IsFileDialogDisplayed = fileDialogDisplayed;
                        // A true bubbleEvent from the helper leads here to SetBubbleEvent(false),
                        // which cancels default handling; false leaves it running.
                        if (bubbleEvent)
                        {
                            this.SetBubbleEvent(false);
                        }
                        break;
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }
}
