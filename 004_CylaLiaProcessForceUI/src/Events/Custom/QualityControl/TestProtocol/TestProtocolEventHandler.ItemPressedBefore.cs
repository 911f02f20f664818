/*
 * Handles the Test Protocol form's before-press and before-double-click events for its attachment
 * matrix buttons and its link buttons. Most branches follow one pattern: create an empty test
 * protocol document through the factory, fill it with LoadFromForm so it holds the form's current
 * values, and then act on that snapshot. Attachment actions work on the selected matrix row, and
 * deleting writes the changed document back with LoadToForm. Link buttons look up a code and open
 * the matching master data form. The event's form is released in a finally block on every path.
 */
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ImportExport.Import.Xslx;
using CylaLia.Core.ImportExport.Import.Xslx.ImportColumn;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.Irp;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// Registers this handler for forms of type DORBEFEN_TestPrcl; the other forms in the add-on do
    /// not reach these overrides.
    /// </summary>
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets the default and current sizes to the same 510 by 725, so the form's starting size
        /// counts as its default size. Both grids start with ascending sort.
        /// </summary>
        public TestProtocolEventHandler()
        {
            defaultFormHeight = 510;
            defaultFormWidth = 725;
            currentFormHeight = 510;
            currentFormWidth = 725;
            TestPropertiesSortType = BoGridSortType.gst_Ascending;
            ItemPropertiesSortType = BoGridSortType.gst_Ascending;
            // Lists the form items that take part in validation: header text boxes, the matrices
            // and one further item.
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
            // Runs after the sizes and sort types above are assigned.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is released in the outer finally block, so each branch below must finish
            // using it within this call.
            var form = itemEvent.CurrentForm;
            try
            {
                // Browse: double-clicks the column 5 cell in the row whose number equals the
                // attachment count. Rows are 1-based, so with 3 lines this is row 3, the last
                // line. The double-click raises the matrix's own double-click event.
                if (itemEvent.ItemUID == "attBrwBtn")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    Matrix matrixAtt = form.Items.Item("tprAttMtx").Specific as Matrix;
                    matrixAtt.SetCellFocus(testProtocol.Attachments.Count, 5);
                    matrixAtt.Columns.Item(5).Cells.Item(testProtocol.Attachments.Count).Click(BoCellClickType.ct_Double, 0);
                }
                else if (itemEvent.ItemUID == "attDspBtn")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    // GetSelectedRow returns -1 when no row is selected, and the button then does
                    // nothing.
                    var rowNo = GetSelectedRow(form, "tprAttMtx");
                    if (rowNo != -1)
                    {
                        if (rowNo - 1 < testProtocol.Attachments.Count)
                        {
                            testProtocol.Attachments.SetCurrentLine(rowNo - 1);
                            if (!string.IsNullOrEmpty(testProtocol.Attachments.U_FullPath))
                            {
                                Matrix matrixAtt = form.Items.Item("tprAttMtx").Specific as Matrix;
                                // Acts only on a line that has a stored path, by single-clicking
                                // its column 5 cell.
                                matrixAtt.Columns.Item(5).Cells.Item(rowNo).Click(BoCellClickType.ct_Regular, 0);
                            }
                            
                        }
                    }
                }
                else if (itemEvent.ItemUID == "attDelBtn")
                {
                    try
                    {
                        // The freeze holds back redraws while the line is removed and the form is
                        // refilled. The finally block unfreezes it even if one of these calls
                        // throws.
                        form.Freeze(true);
                        var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                        testProtocol.LoadFromForm(form);
                        var rowNo = GetSelectedRow(form, "tprAttMtx");
                        if (rowNo != -1)
                        {
                            if (rowNo - 1 < testProtocol.Attachments.Count)
                            {
                                testProtocol.Attachments.SetCurrentLine(rowNo - 1);
                                if (!string.IsNullOrEmpty(testProtocol.Attachments.U_FullPath))
                                {
                                    // Only a line with a path is removed. LoadToForm then writes
                                    // the shortened attachment list back into the matrix.
                                    testProtocol.Attachments.DelRowAtPos(rowNo - 1);
                                    testProtocol.LoadToForm(form);
                                }

                            }
                        }

                        // The mode is set to update even when nothing was deleted, so pressing the
                        // delete button always marks a saved form as changed; a new one stays in
                        // add mode.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "tprItCLnk")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    // The bubble flag is cleared before any lookup, so it is cleared even when no
                    // item code is set and no form opens.
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(testProtocol.U_ItemCode))
                    {
                        // A bill of materials found for the item and revision takes priority over
                        // the plain item master data form.
                        string billOfMaterialsCode = GetBillOfMaterialsCode(testProtocol.U_ItemCode, testProtocol.U_RevCode);
                        if (!String.IsNullOrEmpty(billOfMaterialsCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", billOfMaterialsCode, ObjectTypes.BillOfMaterials);
                        }
                        else
                        {
                            // Without a bill of materials, opens the standard Items form, switches
                            // it to find mode, puts the item code into item "5" and clicks item
                            // "1" to run the search. The frozen form is unfrozen and released even
                            // if one of these steps fails.
                            var itemsForm = ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", "");
                            try
                            {
                                itemsForm.Freeze(true);
                                itemsForm.Mode = BoFormMode.fm_FIND_MODE;
                                (itemsForm.Items.Item("5").Specific as EditText).Value = testProtocol.U_ItemCode;
                                itemsForm.Items.Item("1").Click(BoCellClickType.ct_Regular);
                            }
                            finally
                            {
                                itemsForm.Freeze(false);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemsForm);
                            }
                        }
                    }
                }
                else if (itemEvent.ItemUID == "tprRvCLnk")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    SetBubbleEvent(false);
                    if (!String.IsNullOrEmpty(testProtocol.U_ItemCode))
                    {
                        // This link opens the item details record found by item code alone. The
                        // revision is not used.
                        var itemDetails = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                        // Opens nothing when the lookup fails or returns an empty Code.
                        if (itemDetails.GetByItemCode(testProtocol.U_ItemCode) && !String.IsNullOrEmpty(itemDetails.Code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code, ObjectTypes.ItemDetails);
                        }

                    }
                }
                else if (itemEvent.ItemUID == "tprTCdLnk")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    SetBubbleEvent(false);
                    // Reads the Code from @DORBEFEN_OTPT where U_TemplateCode matches the
                    // protocol's template code. An empty result opens no form.
                    var code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTPT", "Code", "U_TemplateCode", testProtocol.U_TemplateCode);
                    if (!String.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_60", code);
                    }
                }
                else if (itemEvent.ItemUID == "tprGrNLnk")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    SetBubbleEvent(false);
                    // Same lookup against @DORBEFEN_OTCG by U_GrpCode, with the protocol's group
                    // code.
                    var code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCG", "Code", "U_GrpCode", testProtocol.U_GrpCode);
                    if (!String.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_52", code);
                    }

                }
                else if (itemEvent.ItemUID == "trsOprLnk")
                {
                    var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                    testProtocol.LoadFromForm(form);
                    SetBubbleEvent(false);
                    // The operation table's column is U_OprCode, matched against the protocol's
                    // U_TrsOprCode.
                    var code = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OOPR", "Code", "U_OprCode", testProtocol.U_TrsOprCode);
                    if (!String.IsNullOrEmpty(code))
                    {

                        FormOpener.OpenMasterDataForm("DORBEFEN_14", code);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches above is caught here and passed to RegisterError
                // with its message and the exception, so it does not leave the event handler.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Acts only on double-clicks in the fpathCol column of the attachment matrix. There is no
        /// catch block here, so exceptions pass to the caller after the form is unfrozen and
        /// released.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "tprAttMtx")
                {
                    if (itemEvent.ColUID == "fpathCol")
                    {
                        try
                        {
                            form.Freeze(true);
                            var testProtocol = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.TestProtocol) as ITestProtocol;
                            testProtocol.LoadFromForm(form);
                            // Row is 1-based, so the attachment index is Row - 1. The header and
                            // rows past the last attachment hold no line.
                            if (itemEvent.Row < 1 || itemEvent.Row > testProtocol.Attachments.Count)
                                return;
                            testProtocol.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            // A line with a path only reloads the form from the snapshot. An empty
                            // path sets the static IsFileDialogDisplayed flag on TestProtocolForm
                            // instead.
                            if (!string.IsNullOrEmpty(testProtocol.Attachments.U_FullPath)) { testProtocol.LoadToForm(form); }
                            else TestProtocolForm.IsFileDialogDisplayed = true;

                        }
                        finally
                        {
                            // Also runs after the early return above, so the form never stays
                            // frozen.
                            form.Freeze(false);
                        }
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
