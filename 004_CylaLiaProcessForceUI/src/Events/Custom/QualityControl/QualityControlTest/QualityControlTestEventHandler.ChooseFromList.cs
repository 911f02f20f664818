/*
 * Handles Choose From List selections on the quality control test form and copies the chosen
 * values into header fields or into lines of the TestResults, ItemProperties, Defects, Batches,
 * Items and Resources collections. Each handled list follows the same round trip. It builds an
 * empty quality control test document through UdoFactoryClass and fills it from the current form
 * with LoadFromForm. It then changes fields from the selection, writes the document back with
 * LoadToForm, and switches any form mode other than Add to Update. The document is created inside
 * each case, so nothing carries over between selections. Exceptions go to ExceptionHandler instead
 * of leaving the event handler.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using FormTools = CylaLia.ProcessForce.API.UI.Tools.FormTools;
using QualityControlTest2 = CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {

        #region---------------------ChooseFromList---------------------

        /// <summary>
        /// Runs after the user confirms a Choose From List, which is identified by
        /// ChooseFromListUID. Most cases read only row 0 of the selection. The property, item
        /// property, defect and batch cases walk every selected row. itemEvent.Row is the matrix
        /// row the list was opened from. It is 1-based, so line cases subtract one before
        /// SetCurrentLine: row 3 on screen is line index 2.
        /// </summary>
        public override void OnChooseFromListAfter(System.String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var sboCFL = itemEvent.CFL_Event;
                // A selection with SelectedObjects null or with zero rows is skipped completely,
                // so no case reads row 0 of an empty table and the form stays unchanged.
                if (null != sboCFL.SelectedObjects && sboCFL.SelectedObjects.Rows.Count > 0)
                {
                    // The list ID decides which field or collection receives the value. Each
                    // branch declares its own objectForm and qcDoc inside braces, which is why the
                    // same names repeat from case to case without clashing.
                    switch (sboCFL.ChooseFromListUID)
                    {
                        case "CFL_TestProtocolNo":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                // The document starts empty and is then filled from the form. The
                                // edits below therefore begin from the values currently on screen
                                // rather than from a fresh document.
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                // Unlike every other case in this switch, LoadFromForm is called
                                // here without the second argument true.
                                qcDoc
                                    .LoadFromForm(objectForm);
                                // Only row 0 is read. The protocol code is stored before
                                // SetDefaultSeries and the default checks below run, so those
                                // steps see the new protocol on the document.
                                qcDoc.U_TestProtocolNo = sboCFL.SelectedObjects.GetValue("U_TestPrclCode", 0);
                                // SetDefaultSeries runs on the edited document before it is
                                // written back. It is called in this and several other cases, but
                                // not in all of them.
                                qcDoc.SetDefaultSeries();
                                // For a document whose status is still New, U_Created is set to
                                // the company date each time a protocol is chosen. Picking a
                                // protocol again refreshes the date.
                                if(qcDoc.U_Status == QCDocumentStatus.qcdsNew)
                                {
                                    qcDoc.U_Created = ConnectionHolder.GetCompanyDate("");
                                }
                                // U_InvMove gets "PS" only when it is null or empty, so a value
                                // already on the form survives choosing another protocol.
                                if (string.IsNullOrEmpty(qcDoc.U_InvMove))
                                {
                                    qcDoc.U_InvMove = "PS";
                                }
                                // U_TransType gets "PG" under the same null-or-empty rule, so an
                                // existing transaction type is kept.
                                if (string.IsNullOrEmpty(qcDoc.U_TransType))
                                {
                                    qcDoc.U_TransType = "PG";
                                }
                                // Every change to qcDoc has to happen before this call. The form
                                // shows only what LoadToForm writes, and edits made to qcDoc
                                // afterwards would not appear on screen.
                                qcDoc
                                    .LoadToForm(objectForm);
                                // The transaction-type handler of this partial class runs after
                                // the form already holds the new U_TransType, including a "PG"
                                // default just applied. Anything it reads from the form is
                                // therefore the updated value.
                                TransactionTypeComboBoxSelectedAfter(objectForm, true);
                                // Both the testing-stage and the property-test matrices are
                                // recoloured here, with no row argument, unlike the line cases
                                // further down.
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkTestingStage);
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc,
                                    FormTools.QCMatrixKind.qmkPropertyTests);
                                // Add mode is kept for a document that is not yet created. Any
                                // other mode becomes Update, so the form treats the change as an
                                // edit to be saved.
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Copies the chosen item's ItemCode and ItemName from row 0 into the
                        // header.
                        case "CFL_ItemCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                // Here and in every later case, LoadFromForm receives true as its
                                // second argument.
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.U_ItemCode = sboCFL.SelectedObjects.GetValue("ItemCode", 0);
                                qcDoc.U_ItemName = sboCFL.SelectedObjects.GetValue("ItemName", 0);
                                qcDoc.SetDefaultSeries();
                                // After LoadToForm, the ItmCodTbx edit text is also set directly
                                // to the same U_ItemCode, so that box ends up with the chosen
                                // code.
                                qcDoc
                                    .LoadToForm(objectForm);
                                (objectForm.Items.Item("ItmCodTbx").Specific as SAPbouiCOM.EditText).Value = qcDoc.U_ItemCode;
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Stores the chosen warehouse in the header and then checks whether the
                        // current bin still fits it.
                        case "CFL_WarehouseCode":
                        {
                            var objectForm = itemEvent.CurrentForm;
                    QualityControlTest2.IQualityControlTest2 qcDoc =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                    qcDoc
                        .LoadFromForm(objectForm, true);
                    qcDoc.U_WhsCode = sboCFL.SelectedObjects.GetValue("WhsCode", 0);
                    // BinLocationExists is asked whether the header's existing U_BinCode exists in
                    // the newly chosen warehouse. When it does not, the bin is blanked rather than
                    // keeping a bin from the previous warehouse.
                    if (!ItemUtils.BinLocationExists(string.Empty, qcDoc.U_WhsCode, qcDoc.U_BinCode))
                    {
                        qcDoc.U_BinCode = string.Empty;
                    }
                    qcDoc.SetDefaultSeries();
                    qcDoc
                        .LoadToForm(objectForm);
                    if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                        objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                            break;
                        // Links the test to a complaint chosen from the list. Code, DocEntry,
                        // DocNum and series name are copied into the header and its display
                        // fields.
                        case "CFL_ComplaintNo":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.U_ComplaintNo = sboCFL.SelectedObjects.GetValue("U_ComplaintNo", 0);
                                // DocEntry is stored as GetValue returns it, while DocNum is
                                // turned into a string for its display field.
                                qcDoc.DS_ComplaintDocEntry = sboCFL.SelectedObjects.GetValue("DocEntry", 0);
                                qcDoc.DS_ComplaintDocNo = sboCFL.SelectedObjects.GetValue("DocNum", 0).ToString();
                                // GetSeriesName, a member of this class, turns the selected Series
                                // value into a series name using the given resource key and the
                                // form.
                                qcDoc.DS_ComplaintSeries = this.GetSeriesName(sboCFL.SelectedObjects.GetValue("Series", 0), "DORBEFEN_Complaint", objectForm);
                                // DS_ComplaintNo is the text form of U_ComplaintNo, so it has to
                                // be assigned after U_ComplaintNo is set two lines above.
                                qcDoc.DS_ComplaintNo = qcDoc.U_ComplaintNo.ToString();
                                qcDoc.SetDefaultSeries();
                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Only U_PrjCode changes, followed by the default series.
                        case "CFL_ProjectCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.U_PrjCode = sboCFL.SelectedObjects.GetValue("PrjCode", 0);
                                qcDoc.SetDefaultSeries();
                                qcDoc
                                    .LoadToForm(objectForm);

                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // U_InsCode keeps the inspector code, and DS_InspectorTableCode keeps the
                        // Code key of the chosen list row.
                        case "CFL_InspectorCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.U_InsCode = sboCFL.SelectedObjects.GetValue("U_InsCode", 0);
                                qcDoc.DS_InspectorTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);
                                qcDoc.SetDefaultSeries();
                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Writes test properties into TestResults lines. One selected property
                        // edits the row the list was opened from. Several selected properties
                        // ignore that row: they fill the last existing line and then lines
                        // appended after it.
                        case "CFL_PropertyCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);

                                // The selection is read once into selectedObjects and indexed by i
                                // in the loop below.
                                var selectedObjects = sboCFL.SelectedObjects;
                                var rows = selectedObjects.Rows.Count;
                                // currentRow is the index of the last TestResults line, taken
                                // before any line is added. With 3 lines it is 2.
                                var currentRow = qcDoc.TestResults.Count - 1;
                                if (rows == 1)
                                {
                                    // Converts the 1-based matrix row to the 0-based line index
                                    // that SetCurrentLine takes.
                                    qcDoc.TestResults.SetCurrentLine(itemEvent.Row-1);
                                    if (qcDoc.TestResults.U_Sequence == 0)
                                    {
                                        // A line without a sequence gets 10 above the highest
                                        // sequence in TestResults. For example, lines numbered 10,
                                        // 20 and 0 give 20 + 10 = 30 to the zero line. If every
                                        // line is 0, the result is 10.
                                        qcDoc.TestResults.U_Sequence = qcDoc.TestResults.Max(x => x.U_Sequence) + 10;
                                    }

                                    // U_TestPrpCode from the list goes into the line's U_PrpCode.
                                    // The name and the table Code follow into the display fields.
                                    qcDoc.TestResults.U_PrpCode = selectedObjects.GetValue("U_TestPrpCode", 0);

                                    qcDoc.TestResults.DS_PrpName = selectedObjects.GetValue("U_TestPrpName", 0);

                                    qcDoc.TestResults.DS_PrpTableCode = selectedObjects.GetValue("Code", 0);
                                    // The line's U_PassFail is reset to the document's
                                    // DefaultPropertyTestStatus, converted by QCPassFailConverter.
                                    // Any earlier result on that line is overwritten.
                                    qcDoc.TestResults.U_PassFail =
                                            QCPassFailConverter.Convert(qcDoc.DefaultPropertyTestStatus);
                                }
                                else
                                {

                                    for (var i = 0; i < rows; i++)
                                    {
                                        qcDoc.TestResults.SetCurrentLine(currentRow+i);
                                        if (qcDoc.TestResults.U_Sequence == 0)
                                        {
                                            // Max is taken after the earlier passes have numbered
                                            // their lines, so consecutive new lines get ascending
                                            // sequences, such as 30 and then 40.
                                            qcDoc.TestResults.U_Sequence = qcDoc.TestResults.Max(x => x.U_Sequence) + 10;
                                        }

                                        qcDoc.TestResults.U_PrpCode = selectedObjects.GetValue("U_TestPrpCode", i);

                                        qcDoc.TestResults.DS_PrpName = selectedObjects.GetValue("U_TestPrpName", i);

                                        qcDoc.TestResults.DS_PrpTableCode = selectedObjects.GetValue("Code", i);
                                        qcDoc.TestResults.U_PassFail =
                                            QCPassFailConverter.Convert(qcDoc.DefaultPropertyTestStatus);
                                        // Add is skipped on the last pass, so no line is appended
                                        // after the final selection.
                                        if (i < rows - 1)
                                        {
                                            qcDoc.TestResults.Add();
                                        }
                                    }
                                }

                                // All lines are written back in one LoadToForm call, after the
                                // whole loop has finished.
                                qcDoc
                                    .LoadToForm(objectForm);

                                // For a single selection, the clicked row of the qmkTestingStage
                                // matrix is passed. For several selections, 0 is passed instead.
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkTestingStage, rows == 1 ? itemEvent.Row : 0);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Fills the reference code of the clicked TestResults line. It uses the
                        // U_WordCode, U_WordName and Code columns of the chosen row.
                        case "CFL_ReferenceCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.TestResults.SetCurrentLine(itemEvent.Row - 1);

                                qcDoc.TestResults.U_RefCode = sboCFL.SelectedObjects.GetValue("U_WordCode", 0);

                                qcDoc.TestResults.DS_RefName = sboCFL.SelectedObjects.GetValue("U_WordName", 0);

                                qcDoc.TestResults.DS_RefTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);
                                qcDoc
                                    .LoadToForm(objectForm);
                                // Recolours only the changed row of the testing-stage matrix,
                                // using the 1-based event row.
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkTestingStage, itemEvent.Row);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Sets the reason code, name and table code on the clicked TestResults
                        // line. Unlike the reference cases, this one does not recolour the matrix.
                        case "CFL_ReasonCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.TestResults.SetCurrentLine(itemEvent.Row - 1);
                                qcDoc.TestResults.U_RsnCode = sboCFL.SelectedObjects.GetValue("U_RsnCode", 0);

                                qcDoc.TestResults.DS_RsnName = sboCFL.SelectedObjects.GetValue("U_RsnName", 0);

                                qcDoc.TestResults.DS_RsnTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);
                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Reads the same U_WordCode and U_WordName columns as CFL_ReferenceCode,
                        // but writes U_TestedRefCode and the DS_Wrd display fields of the clicked
                        // TestResults line.
                        case "CFL_TestTestedRefCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.TestResults.SetCurrentLine(itemEvent.Row - 1);

                                qcDoc.TestResults.U_TestedRefCode = sboCFL.SelectedObjects.GetValue("U_WordCode", 0);

                                qcDoc.TestResults.DS_WrdName = sboCFL.SelectedObjects.GetValue("U_WordName", 0);

                                qcDoc.TestResults.DS_WrdTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);
                                qcDoc
                                    .LoadToForm(objectForm);
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkTestingStage, itemEvent.Row);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Mirrors CFL_PropertyCode for the ItemProperties collection, with the
                        // same single-versus-multiple rule and the same sequence numbering. It
                        // also copies U_UoM and the property's create and update dates.
                        case "CFL_ItemPropsItemPropertyCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                var selectedObjects = sboCFL.SelectedObjects;
                                var rows = selectedObjects.Rows.Count;
                                // currentRow is the last existing ItemProperties line. The
                                // multi-row branch starts writing there and appends after it.
                                var currentRow = qcDoc.ItemProperties.Count - 1;
                                if (rows == 1)
                                {
                                    // A single selection edits the clicked row, converted from
                                    // 1-based to 0-based.
                                    qcDoc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                    if (qcDoc.ItemProperties.U_Sequence == 0)
                                    {
                                        // A zero sequence becomes the highest ItemProperties
                                        // sequence plus 10. For example, 10 and 40 give 50.
                                        qcDoc.ItemProperties.U_Sequence = qcDoc.ItemProperties.Max(x => x.U_Sequence) + 10;
                                    }

                                    qcDoc.ItemProperties.U_PrpCode = selectedObjects.GetValue("U_PrpCode", 0);

                                    qcDoc.ItemProperties.DS_PropertyName = selectedObjects.GetValue("U_PrpName", 0);

                                    qcDoc.ItemProperties.DS_PropertyTableCode = selectedObjects.GetValue("Code", 0);

                                    qcDoc.ItemProperties.DS_UnitOfMeasure = selectedObjects.GetValue("U_UoM", 0);

                                    // CreateDate is cast straight to DateTime. A null or non-date
                                    // value throws and ends in the catch at the bottom before
                                    // anything reaches the form. The date is shown as a four-digit
                                    // year, month and day.
                                    qcDoc.ItemProperties.DS_CreateDate = ((DateTime)selectedObjects.GetValue("CreateDate", 0)).ToString("yyyy-MM-dd");

                                    // UpdateDate may be null. In that case DS_UpdateDate is not
                                    // assigned, so the line keeps whatever value it already had.
                                    if (selectedObjects.GetValue("UpdateDate", 0) != null)
                                    {
                                        qcDoc.ItemProperties.DS_UpdateDate = ((DateTime)selectedObjects.GetValue("UpdateDate", 0)).ToString("yyyy-MM-dd");
                                    }

                                    // The pass/fail field is reset to the converted document
                                    // default, as in the test result lines.
                                    qcDoc.ItemProperties.U_PassFail =
                                        QCPassFailConverter.Convert(qcDoc.DefaultPropertyTestStatus);
                                }
                                else
                                {

                                    for (var i = 0; i < rows; i++)
                                    {
                                        // Each pass moves to currentRow + i. From the second pass
                                        // on, that line exists only because of the Add at the end
                                        // of the previous pass.
                                        qcDoc.ItemProperties.SetCurrentLine(currentRow + i);
                                        if (qcDoc.ItemProperties.U_Sequence == 0)
                                        {
                                            // Numbering again uses the current maximum, so several
                                            // new lines get increasing sequences 10 apart.
                                            qcDoc.ItemProperties.U_Sequence = qcDoc.ItemProperties.Max(x => x.U_Sequence) + 10;
                                        }

                                        qcDoc.ItemProperties.U_PrpCode = selectedObjects.GetValue("U_PrpCode", i);

                                        qcDoc.ItemProperties.DS_PropertyName = selectedObjects.GetValue("U_PrpName", i);

                                        qcDoc.ItemProperties.DS_PropertyTableCode = selectedObjects.GetValue("Code", i);

                                        qcDoc.ItemProperties.DS_UnitOfMeasure = selectedObjects.GetValue("U_UoM", i);

                                        // The same DateTime cast as in the single-row branch: a
                                        // bad CreateDate on any selected row aborts the whole
                                        // selection.
                                        qcDoc.ItemProperties.DS_CreateDate = ((DateTime)selectedObjects.GetValue("CreateDate", i)).ToString("yyyy-MM-dd");

                                        if (selectedObjects.GetValue("UpdateDate", i) != null)
                                        {
                                            qcDoc.ItemProperties.DS_UpdateDate = ((DateTime)selectedObjects.GetValue("UpdateDate", i)).ToString("yyyy-MM-dd");
                                        }
                                        qcDoc.ItemProperties.U_PassFail =
                                            QCPassFailConverter.Convert(qcDoc.DefaultPropertyTestStatus);
                                        // No Add after the last selection, so the appended lines
                                        // match the number of selected rows after the first.
                                        if (i < rows - 1)
                                        {
                                            qcDoc.ItemProperties.Add();
                                        }
                                    }
                                }

                                qcDoc
                                    .LoadToForm(objectForm);

                                // For a single selection, the clicked row of the property-test
                                // matrix is recoloured. For several selections, 0 is passed.
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkPropertyTests, rows == 1 ? itemEvent.Row : 0);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Fills the reference code of the clicked ItemProperties line from
                        // U_WordCode, with its name and table Code.
                        case "CFL_ItemPropsReferenceCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                qcDoc.ItemProperties.U_RefCode = sboCFL.SelectedObjects.GetValue("U_WordCode", 0);

                                qcDoc.ItemProperties.DS_ReferenceName = sboCFL.SelectedObjects.GetValue("U_WordName", 0);

                                qcDoc.ItemProperties.DS_ReferenceTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);
                                qcDoc
                                    .LoadToForm(objectForm);
                                // Recolours just that row of the property-test matrix.
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkPropertyTests, itemEvent.Row);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Sets reason code, name and table code on the clicked ItemProperties
                        // line. No recolouring happens here.
                        case "CFL_ItemPropsReasonCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                qcDoc.ItemProperties.U_RsnCode = sboCFL.SelectedObjects.GetValue("U_RsnCode", 0);

                                qcDoc.ItemProperties.DS_RsnName = sboCFL.SelectedObjects.GetValue("U_RsnName", 0);

                                qcDoc.ItemProperties.DS_RsnTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);

                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Writes the tested reference code and its DS_Wrd display fields on the
                        // clicked ItemProperties line, then recolours that row.
                        case "CFL_ItemTestedRefCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.ItemProperties.SetCurrentLine(itemEvent.Row - 1);

                                qcDoc.ItemProperties.U_TestedRefCode = sboCFL.SelectedObjects.GetValue("U_WordCode", 0);

                                qcDoc.ItemProperties.DS_WrdName = sboCFL.SelectedObjects.GetValue("U_WordName", 0);

                                qcDoc.ItemProperties.DS_WrdTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);

                                qcDoc
                                    .LoadToForm(objectForm);
                                FormTools.SetFontColorInMatrix(objectForm, qcDoc, FormTools.QCMatrixKind.qmkPropertyTests, itemEvent.Row);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Uses the same U_InsCode and Code columns as CFL_InspectorCode, but
                        // writes U_NcmrInsCode and its table code. SetDefaultSeries is not called
                        // here.
                        case "CFL_NcmrInspectorCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                qcDoc.U_NcmrInsCode = sboCFL.SelectedObjects.GetValue("U_InsCode", 0);
                                qcDoc.DS_NcmrInspectorTableCode = sboCFL.SelectedObjects.GetValue("Code", 0);

                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Writes every selected defect into the Defects collection, starting at
                        // the clicked row.
                        case "CFL_DefectCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                // SetCurrentLine is called once, before the loop. Each pass writes
                                // to the current line and then calls Add, the last pass included,
                                // unlike the property loops, which skip Add on their final pass.
                                qcDoc.Defects.SetCurrentLine(itemEvent.Row - 1);
                                for (int i = 0; i < sboCFL.SelectedObjects.Rows.Count; ++i)
                                {
                                qcDoc.Defects.U_DefCode = sboCFL.SelectedObjects.GetValue("U_DefCode", i);
                                qcDoc.Defects.DS_DefName = sboCFL.SelectedObjects.GetValue("U_DefName", i);
                                qcDoc.Defects.DS_DefTableCode = sboCFL.SelectedObjects.GetValue("Code", i);
                                qcDoc.Defects.Add();
                                }
                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        // Stores the partner's CardCode. It also resets U_MnfOrder to 0 and blanks
                        // the operation code and the manufacturing display fields, so values from
                        // an earlier order choice are not kept.
                        case "CFL_BusinessPartnerCode":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            qcDoc
                                .LoadFromForm(objectForm, true);
                            qcDoc.U_BpCode = sboCFL.SelectedObjects.GetValue("CardCode", 0);

                            qcDoc.U_MnfOrder = 0;
                            qcDoc.U_MnfOprCode = "";
                            qcDoc.DS_ManufacturingDocNum = "";
                            qcDoc.DS_ManufacturingOperationName = "";
                            qcDoc.DS_ManufacturingOperationStatus = "";
                            qcDoc.DS_ManufacturingOperationTableCode = "";
                            qcDoc
                                .LoadToForm(objectForm);
                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                            break;


                        // Stores a manufacturing order: DocEntry goes into U_MnfOrder, and DocNum
                        // and the series name go into the display fields.
                        case "CFL_ManOrderDocNum":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            qcDoc
                                .LoadFromForm(objectForm, true);
                            qcDoc.U_MnfOrder = sboCFL.SelectedObjects.GetValue("DocEntry", 0);
                            qcDoc.DS_ManufacturingDocNum = sboCFL.SelectedObjects.GetValue("DocNum", 0).ToString();
                            qcDoc.DS_ManufacturingSeries = this.GetSeriesName(sboCFL.SelectedObjects.GetValue("Series", 0), "DORBEFEN_ManufacOrd", objectForm);
                            // ItemChanged marks that the selection changed the field's value. The
                            // operation code is cleared only then, so choosing the same order
                            // again keeps the operation.
                            if (itemEvent.ItemChanged)
                            {
                                qcDoc.U_MnfOprCode = "";
                            }
                            qcDoc
                                .LoadToForm(objectForm);
                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            // The operation-code box is enabled only when U_TransType equals "MO".
                            // This runs after LoadToForm and the mode change.
                            objectForm.Items.Item("MnfOCdTbx").Enabled = qcDoc.U_TransType == "MO";
                        }
                            break;
                        // Sets the manufacturing operation code from U_OprCode of row 0.
                        case "CFL_MnfOper":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            qcDoc
                                .LoadFromForm(objectForm, true);
                            qcDoc.U_MnfOprCode = sboCFL.SelectedObjects.GetValue("U_OprCode", 0);
                            // The operation name is looked up from the same U_OprCode through the
                            // Technology helper rather than taken from a list column.
                            qcDoc.DS_ManufacturingOperationName = API.Tools.ItemUtils.Technology.GetOperationName("", sboCFL.SelectedObjects.GetValue("U_OprCode", 0));
                            qcDoc
                                .LoadToForm(objectForm);
                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;

                        }
                            break;
                        // All these document lists share one branch. Each one writes the chosen
                        // document into the same header fields the manufacturing order case uses.
                        case "CFL_GoodsReceiptPO":
                        case "CFL_GoodsReceipt":
                        case "CFL_PickReceipt":
                        case "CFL_PurchaseOrder":
                        case "CFL_APInvoice":
                        case "CFL_SalesOrder":
                        case "CFL_Delivery":
                        case "CFL_ARInvoice":
                        case "CFL_StockTransfer":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            qcDoc
                                .LoadFromForm(objectForm, true);
                            // DocEntry goes into U_MnfOrder, and DocNum becomes the text of
                            // DS_ManufacturingDocNum.
                            qcDoc.U_MnfOrder = sboCFL.SelectedObjects.GetValue("DocEntry", 0);
                            qcDoc.DS_ManufacturingDocNum = sboCFL.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // The series-name key comes from GetTransactionType applied to the
                            // current U_TransType, so it depends on the transaction type already
                            // on the form rather than on a fixed key.
                            qcDoc.DS_ManufacturingSeries = this.GetSeriesName(sboCFL.SelectedObjects.GetValue("Series", 0), QualityControlTestTools.GetTransactionType(qcDoc.U_TransType), objectForm);

                            // The operation code and name are cleared on every pick here, whereas
                            // the manufacturing order case clears the code only when ItemChanged
                            // is set.
                            qcDoc.U_MnfOprCode = "";

                            qcDoc.DS_ManufacturingOperationName = "";


                            qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                            break;
                        // Writes every selected BatchNum into the Batches collection, starting at
                        // the clicked row.
                        case "CFL_Batch":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                qcDoc
                                    .LoadFromForm(objectForm, true);
                                // As with defects, the line is chosen once before the loop, and
                                // Add follows every pass, the last one included.
                                qcDoc.Batches.SetCurrentLine(itemEvent.Row - 1);
                                for (int i = 0; i < sboCFL.SelectedObjects.Rows.Count; ++i)
                                {
                                    qcDoc.Batches.U_Batch = sboCFL.SelectedObjects.GetValue("BatchNum", i);
                                    qcDoc.Batches.Add();
                                }
                                qcDoc
                                    .LoadToForm(objectForm);
                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;

                            }
                            break;

                        // Fills the clicked Items line with the chosen item's code, name and
                        // inventory unit.
                        case "CFL_ItmItmCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);

                                qcDoc
                                    .LoadFromForm(objectForm, true);

                                qcDoc.Items.SetCurrentLine(itemEvent.Row - 1);

                                qcDoc.Items.U_ItemCode = sboCFL.SelectedObjects.GetValue("ItemCode", 0);

                                qcDoc.Items.DS_ItemName = sboCFL.SelectedObjects.GetValue("ItemName", 0);

                                qcDoc.Items.DS_ItemUoM = sboCFL.SelectedObjects.GetValue("InvntryUom", 0);

                                // A newly chosen item starts with a planned quantity of 1 and the
                                // warehouse that GetDefaultWarehouseForItem returns for it.
                                qcDoc.Items.U_PlannedQty = 1;
                                qcDoc.Items.U_WhsCode = ItemUtils.GetDefaultWarehouseForItem(string.Empty, qcDoc.Items.U_ItemCode);

                                // When CheckDefaultWarehouse fails, a status bar message is shown.
                                // The line is still written back with the warehouse value obtained
                                // above.
                                if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, qcDoc.Items.U_ItemCode))
                                {
                                    StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                                }

                                qcDoc
                                    .LoadToForm(objectForm);

                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;

                        // Replaces only the warehouse of the clicked Items line.
                        case "CFL_ItmWhsCode":
                            {
                                var objectForm = itemEvent.CurrentForm;
                                QualityControlTest2.IQualityControlTest2 qcDoc =
                                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);

                                qcDoc
                                    .LoadFromForm(objectForm, true);

                                qcDoc.Items.SetCurrentLine(itemEvent.Row - 1);

                                qcDoc.Items.U_WhsCode = sboCFL.SelectedObjects.GetValue("WhsCode", 0);

                                qcDoc
                                    .LoadToForm(objectForm);

                                if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            break;

                        // Same steps as CFL_ItmItmCode, applied to the Resources collection: code,
                        // name and unit from the list, then planned quantity 1 and the default
                        // warehouse.
                        case "CFL_RscRscCode":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);

                            qcDoc
                                .LoadFromForm(objectForm, true);

                            qcDoc.Resources.SetCurrentLine(itemEvent.Row - 1);

                            qcDoc.Resources.U_RscCode = sboCFL.SelectedObjects.GetValue("ItemCode", 0);

                            qcDoc.Resources.DS_RscName = sboCFL.SelectedObjects.GetValue("ItemName", 0);

                            qcDoc.Resources.DS_RscUoM = sboCFL.SelectedObjects.GetValue("InvntryUom", 0);

                            qcDoc.Resources.U_PlannedQty = 1;

                            qcDoc.Resources.U_WhsCode = API.Tools.ItemUtils.GetDefaultWarehouseForItem(string.Empty, qcDoc.Resources.U_RscCode);

                            // The missing-default-warehouse message reuses the same resource key
                            // as the item case and does not stop the write-back.
                            if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, qcDoc.Resources.U_RscCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                            }

                            qcDoc
                                .LoadToForm(objectForm);

                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                            break;

                        // Replaces only the warehouse of the clicked Resources line.
                        case "CFL_RscWhsCode":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);

                            qcDoc
                                .LoadFromForm(objectForm, true);

                            qcDoc.Resources.SetCurrentLine(itemEvent.Row - 1);

                            qcDoc.Resources.U_WhsCode = sboCFL.SelectedObjects.GetValue("WhsCode", 0);

                            qcDoc
                                .LoadToForm(objectForm);

                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                            break;

                        // Stores the chosen BinCode in the header. Unlike the warehouse case, no
                        // check ties the bin to U_WhsCode here.
                        case "CFL_BinCode":
                        {
                            var objectForm = itemEvent.CurrentForm;
                            QualityControlTest2.IQualityControlTest2 qcDoc =
                                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as QualityControlTest2.IQualityControlTest2;

                            qcDoc
                                .LoadFromForm(objectForm, true);

                            qcDoc.U_BinCode = sboCFL.SelectedObjects.GetValue("BinCode", 0);

                            qcDoc
                                .LoadToForm(objectForm);

                            if (objectForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                objectForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                            break;

                        // Lists with any other ID change nothing.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the cases, such as a failed DateTime cast, ends here. Changes
                // made to qcDoc before the failure reach the form only if LoadToForm had already
                // run.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        #endregion
    }
}
