/*
 * Handles before-events on the test protocol form: item presses on the attachment buttons and on
 * the link arrows, and double-clicks in the attachment matrix. Each branch builds a fresh test
 * protocol document and fills it with LoadFromForm, so it always reads the values currently on
 * screen rather than saved data. The attachment buttons and the matrix share the
 * isDisplayAttachment flag: the browse and display buttons set it and then simulate a click on the
 * matrix, and the press gate at the start of OnItemPressedBefore reads it. Both handlers release
 * the form's COM reference in their finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_TestPrcl"; all item and double-click events on
    /// the test protocol form are routed here.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Sets the form's default and current size, the sort order of the two property grids, and
        /// the list of item UIDs that the base class works with. The list is only read outside this
        /// file.
        /// </summary>
        public TestProtocolEventHandler()
            : base()
        {
            // Default and current sizes start equal, at height 510 and width 725, so the form
            // begins at its default size.
            defaultFormHeight = 510;
            defaultFormWidth = 725;
            currentFormHeight = 510;
            currentFormWidth = 725;

            // Both the test property grid and the item property grid start sorted ascending.
            TestPropertiesSortType = BoGridSortType.gst_Ascending;
            ItemPropertiesSortType = BoGridSortType.gst_Ascending;

            validatingControls = new System.Collections.Generic.List<string>(1);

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

            InitializeFormResizeInfo();

            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Handles item presses before the application acts on them. Setting bubble to false stops
        /// the application's own handling of that press. Errors are caught and registered rather
        /// than thrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                // A press on the attachment matrix is blocked unless the display button has just
                // set isDisplayAttachment to true. That way only the simulated click from
                // attDspBtn gets through. The flag is not reset in this method.
                if (itemEvent.ItemUID == "tprAttMtx" && !isDisplayAttachment)
                {
                    SetBubbleEvent(false);
                }

                switch (itemEvent.ItemUID)
                {
                    case "attBrwBtn":
                        // Browse clears the flag, so the simulated focus and clicks on the matrix
                        // do not pass the press gate above. It then double-clicks column 5 on the
                        // row whose number equals the attachment count; with 3 attachments that is
                        // row 3. The double-click arrives at OnDoubleClickBefore.
                        ITestProtocol attBrwDocTestProtocol = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.testProtocol);
                        (attBrwDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        Matrix attachmentsMtx = form.Items.Item("tprAttMtx").Specific as Matrix;
                        this.isDisplayAttachment = false;
                        attachmentsMtx.SetCellFocus(attBrwDocTestProtocol.Attachments.Count, 5);
                        attachmentsMtx.Columns.Item(5).Cells.Item(attBrwDocTestProtocol.Attachments.Count).Click(BoCellClickType.ct_Double);
                        break;
                    case "attDspBtn":
                        ITestProtocol attDspDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol);
                        (attDspDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        // Matrix rows are 1-based and attachment lines are 0-based, and -1 is
                        // treated as no selection. Example: with 2 attachments, selecting row 3
                        // gives 3 - 1 = 2, which is not below 2, so nothing is displayed.
                        int currentRowID = GetSelectedRow(form, "tprAttMtx");
                        if (currentRowID == -1 || currentRowID - 1 >= attDspDocTestProtocol.Attachments.Count) break;
                        attDspDocTestProtocol.Attachments.SetCurrentLine(currentRowID - 1);
                        // A line with an empty path has nothing to display. In that case the flag
                        // stays unchanged and no click is simulated.
                        if (string.IsNullOrEmpty(attDspDocTestProtocol.Attachments.U_FullPath)) break;
                        // The flag is set before the regular click on column 5, so the press that
                        // click produces on tprAttMtx passes the gate at the top of this method.
                        this.isDisplayAttachment = true;
                        Matrix displayMtx = form.Items.Item("tprAttMtx").Specific as Matrix;
                        displayMtx.Columns.Item(5).Cells.Item(currentRowID).Click(BoCellClickType.ct_Regular);
                        break;
                    case "attDelBtn":
                        try
                        {
                            // The form is frozen while the attachment lines are reloaded, and it
                            // is always unfrozen in the finally block.
                            form.Freeze(true);
                            ITestProtocol attDelDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol);
                            (attDelDocTestProtocol as UIUDOBean).LoadFromForm(form);
                            int currentDeleteLine = GetSelectedRow(form, "tprAttMtx");
                            if (currentDeleteLine != -1 && currentDeleteLine - 1 < attDelDocTestProtocol.Attachments.Count)
                            {
                                attDelDocTestProtocol.Attachments.SetCurrentLine(currentDeleteLine - 1);
                                if (!string.IsNullOrEmpty(attDelDocTestProtocol.Attachments.U_FullPath))
                                {
                                    attDelDocTestProtocol.Attachments.DelRowAtPos(currentDeleteLine - 1);
                                    (attDelDocTestProtocol as UIUDOBean).LoadToForm(form);
                                }
                            }
                            // The form is switched to update mode even when no row was deleted.
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        break;
                    case "tprRvCLnk":
                        ITestProtocol rvDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol) as ITestProtocol;
                        (rvDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        // Bubbling is stopped before the checks, so the default link action never
                        // runs. It is stopped even when the lookup below finds nothing to open.
                        base.SetBubbleEvent(false);
                        if (string.IsNullOrEmpty(rvDocTestProtocol.U_ItemCode)) break;
                        IItemDetails item = UdoFactoryClass.CreateDocument("", ObjectTypes.item);
                        // The item is opened by its Code, found from the protocol's item code. If
                        // there is no item code, the lookup fails, or the Code is empty, no form
                        // opens.
                        if (!item.GetByItemCode(rvDocTestProtocol.U_ItemCode)) break;
                        if (string.IsNullOrEmpty(item.Code)) break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", item.Code, CylaLia.ProcessForce.API.Core.ObjectTypes.item, false);
                        break;
                    case "tprTCdLnk":
                        ITestProtocol TCdDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol) as ITestProtocol;
                        (TCdDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        // Turns the template code shown on the form into the Code of the matching
                        // @DORBEFEN_OTPT row, which is the key the template form opens by.
                        string testCode = QueryManager.ExecuteSimpleQuery<string>(""
                                                                                            , "@DORBEFEN_OTPT"
                                                                                            , "Code"
                                                                                            , "U_TemplateCode"
                                                                                            , TCdDocTestProtocol.U_TemplateCode);
                        // If no matching template row is found, nothing opens.
                        if (string.IsNullOrEmpty(testCode)) break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_60", testCode, API.Core.ObjectTypes.testTemplate, false);
                        break;
                    case "tprGrNLnk":
                        ITestProtocol GrNDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol) as ITestProtocol;
                        (GrNDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        // Same lookup for test groups, matching U_GrpCode in @DORBEFEN_OTCG.
                        string testGroupCode = QueryManager.ExecuteSimpleQuery<string>(""
                                                                                            , "@DORBEFEN_OTCG"
                                                                                            , "Code"
                                                                                            , "U_GrpCode"
                                                                                            , GrNDocTestProtocol.U_GrpCode);
                        // If no matching group row is found, nothing opens.
                        if (string.IsNullOrEmpty(testGroupCode)) break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", testGroupCode, API.Core.ObjectTypes.testGroup, false);

                        break;
                    case "trsOprLnk":

                        ITestProtocol trsOprDocTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.testProtocol) as ITestProtocol;
                        (trsOprDocTestProtocol as UIUDOBean).LoadFromForm(form);
                        base.SetBubbleEvent(false);
                        // The operation is found in @DORBEFEN_OOPR by U_OprCode, using the protocol's
                        // transaction operation code.
                        string opr = QueryManager.ExecuteSimpleQuery<string>(""
                                                                                            , "@DORBEFEN_OOPR"
                                                                                            , "Code"
                                                                                            , "U_OprCode"
                                                                                            , trsOprDocTestProtocol.U_TrsOprCode);
                        // If no matching operation row is found, nothing opens.
                        if (string.IsNullOrEmpty(opr)) break;
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", opr, API.Core.ObjectTypes.operation, false);


                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure in the branches above is reported through ExceptionHandler with its
                // message and the exception itself.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form reference taken from the event is released on every path, including the
                // early breaks.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles double-clicks on the file path column of the attachment matrix. This includes
        /// the double-click simulated by the browse button when it targets that column. Exceptions
        /// are not caught here; only the unfreeze and the release are guaranteed.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "tprAttMtx" && itemEvent.ColUID == "fpathCol")
                {
                    try
                    {
                        form.Freeze(true);
                        ITestProtocol docTestProtocol = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.testProtocol);
                        (docTestProtocol as UIUDOBean).LoadFromForm(form);

                        docTestProtocol.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // If the line already has a path, the form is simply reloaded from the
                        // document. The early return still runs both finally blocks, so the form
                        // is unfrozen and released.
                        if (!string.IsNullOrEmpty(docTestProtocol.Attachments.U_FullPath))
                        {
                            (docTestProtocol as UIUDOBean).LoadToForm(form);
                            return;
                        }
                        // An empty path on the clicked line sets this flag on TestProtocolForm.
                        // The double-click is then allowed to continue, because bubbling is not
                        // stopped here.
                        TestProtocolForm.IsFileDialogDisplayed = true;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                // The form reference is released whether or not the double-click was on the path
                // column.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
