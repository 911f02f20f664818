/*
 * Reacts after the user picks values in a choose-from-list on the form named in the EnableEvent
 * attribute, and copies each pick into a quality control test document. Every branch follows the
 * same steps: build a new document object from the factory, fill it from the form with
 * LoadFromForm, change header fields or one line collection, then write it back with LoadToForm.
 * Line collections are TestResults, ItemProperties, Defects, Batches, Resources and Items, and
 * line-level branches use the clicked matrix row. No state is kept between events, because each
 * call rebuilds the document from the form. Any exception is passed to ExceptionHandler instead of
 * reaching the UI event loop.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.DataTable;
using CylaLia.Core.DI.Database.Queries.Extensions;
using CylaLia.Core.DI.Database.ResultSetRecord;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.ValidationErrors;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Custom.QualityControl.Test.Queries;
using CylaLia.ProcessForce.API.DI.Queries;
using CylaLia.ProcessForce.API.Documents.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Documents.UDO;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.WorkCenters;
using CylaLia.ProcessForce.SDK.ProductionOrders;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder.ProductionOrders;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder.ProductionStandards;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a choose-from-list closes and picks one branch by the list's UID. Header
        /// branches read only row 0 of the selection. Property, defect and batch branches can take
        /// several rows. Matrix row numbers from itemEvent.Row start at 1, while document lines
        /// start at 0, so branches call SetCurrentLine(itemEvent.Row - 1).
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The whole dispatch is inside one try, so a failure in any branch skips the rest of
            // that branch. A document changed in memory but not yet written with LoadToForm never
            // reaches the form.
            try
            {
                // The selection rows are read from SelectedObjects, with a column name and a row
                // index passed to GetValue.
                ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
                // If the list closes with nothing chosen (null or zero rows), the form is left as
                // it was and its mode does not change.
                if ((cfl_Event.SelectedObjects != null) && (cfl_Event.SelectedObjects.Rows.Count > 0))
                {
                    // The UID tells which list fired, so the same handler serves every list on the
                    // form.
                    string chooseFromListUID = cfl_Event.ChooseFromListUID;

                    // An unlisted UID matches no case, so nothing happens.
                    switch (chooseFromListUID)
                    {
                        // Header field for the test protocol. Besides the protocol code, this
                        // branch also fills in some defaults and recolours both property matrices.
                        case "CFL_TestProtocolNo":
                            Form currentForm = itemEvent.CurrentForm;
                            // A new document object is made each time and filled from the form on
                            // the next line. All edits must come between LoadFromForm and
                            // LoadToForm. A field set after LoadToForm does not pass through that
                            // call.
                            IQualityControlTest2 test = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test as API.Core.UIUDOBean).LoadFromForm(currentForm);

                            // Only the first selected row is used, even if the list returned more.
                            test.U_TestProtocolNo = cfl_Event.SelectedObjects.GetValue("U_TestPrclCode", 0);
                            // SetDefaultSeries is called in this branch and in the item,
                            // warehouse, complaint, project and inspector branches, but in no
                            // line-level branch.
                            test.SetDefaultSeries();
                            // The creation date is set only while the status is in progress, and
                            // it uses the company date from ConnectionHolder rather than the local
                            // clock. Any other status keeps its stored date.
                            if (test.U_Status == QCDocumentStatus.qdsInProgress)
                            {
                                test.U_Created = ConnectionHolder.GetCompanyDate("");
                            }
                            // U_InvMove gets "PS" only when it is null or empty, so a value
                            // already on the form is kept.
                            if (string.IsNullOrEmpty(test.U_InvMove))
                            {
                                test.U_InvMove = "PS";
                            }
                            // U_TransType gets "PG" on the same rule, so a transaction type
                            // already on the form is kept.
                            if (string.IsNullOrEmpty(test.U_TransType))
                            {
                                test.U_TransType = "PG";
                            }
                            (test as API.Core.UIUDOBean).LoadToForm(currentForm);
                            // Colouring runs after LoadToForm and uses the updated test object. It
                            // passes row 0 here, while the line-level branches pass a real 1-based
                            // row.
                            FormTools.ColorQCTestFormTestPropertyMatrix(currentForm, test, 0);
                            FormTools.ColorQCTestFormItemPropertyMatrix(currentForm, test, 0);
                            // Every branch ends with this rule. A form in add mode stays in add
                            // mode; any other mode becomes update mode so the changed document can
                            // be saved.
                            if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Header item. Code and name both come from row 0 of the item list.
                        case "CFL_ItemCode":
                            Form form2 = itemEvent.CurrentForm;
                            IQualityControlTest2 test2 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test2 as API.Core.UIUDOBean).LoadFromForm(form2);

                            test2.U_ItemCode = cfl_Event.SelectedObjects.GetValue("ItemCode", 0);
                            test2.U_ItemName = cfl_Event.SelectedObjects.GetValue("ItemName", 0);
                            // After LoadToForm, this branch also writes the item code straight
                            // into the ItmCodTbx edit text, so that item shows the new code too.
                            test2.SetDefaultSeries();
                            (test2 as API.Core.UIUDOBean).LoadToForm(form2);
                            (form2.Items.Item("ItmCodTbx").Specific as EditText).Value = test2.U_ItemCode;
                            if (form2.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form2.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Header warehouse. Changing it can also clear the bin.
                        case "CFL_WarehouseCode":
                            Form form3 = itemEvent.CurrentForm;
                            IQualityControlTest2 test3 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test3 as API.Core.UIUDOBean).LoadFromForm(form3);

                            test3.U_WhsCode = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                            // The current bin is checked against the new warehouse. For example,
                            // if bin B1 was valid for warehouse 01 and the user picks 02, and the
                            // check fails for 02 and B1, the bin becomes empty and is not carried
                            // over.
                            if (!ItemUtils.BinLocationExists(string.Empty, test3.U_WhsCode, test3.U_BinCode))
                            {
                                test3.U_BinCode = string.Empty;
                            }
                            test3.SetDefaultSeries();
                            (test3 as API.Core.UIUDOBean).LoadToForm(form3);
                            if (form3.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form3.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Links a complaint document to the test and fills the display fields that
                        // describe it.
                        case "CFL_ComplaintNo":
                            Form form4 = itemEvent.CurrentForm;
                            IQualityControlTest2 test4 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test4 as API.Core.UIUDOBean).LoadFromForm(form4);

                            test4.U_ComplaintNo = cfl_Event.SelectedObjects.GetValue("U_ComplaintNo", 0);
                            // The complaint's DocEntry is kept for the link, and its DocNum is
                            // stored as text for display.
                            test4.DS_ComplaintDocEntry = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            test4.DS_ComplaintDocNo = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // The numeric Series of the picked complaint is turned into a series
                            // name by GetSeriesName, using the "DORBEFEN_Complaint" object
                            // identifier and this form.
                            test4.DS_ComplaintSeries = this.GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), "DORBEFEN_Complaint", form4);
                            // The display number mirrors U_ComplaintNo as text, so both hold the
                            // same value after this branch.
                            test4.DS_ComplaintNo = test4.U_ComplaintNo.ToString();
                            test4.SetDefaultSeries();
                            (test4 as API.Core.UIUDOBean).LoadToForm(form4);
                            if (form4.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form4.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Header project code, taken from PrjCode of the first selected row.
                        case "CFL_ProjectCode":
                            Form form5 = itemEvent.CurrentForm;
                            IQualityControlTest2 test5 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test5 as API.Core.UIUDOBean).LoadFromForm(form5);
                            test5.U_PrjCode = cfl_Event.SelectedObjects.GetValue("PrjCode", 0);
                            test5.SetDefaultSeries();
                            (test5 as API.Core.UIUDOBean).LoadToForm(form5);
                            if (form5.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form5.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // The inspector code is stored in U_InsCode. The row's table Code is kept
                        // separately in DS_InspectorTableCode.
                        case "CFL_InspectorCode":
                            Form form6 = itemEvent.CurrentForm;
                            IQualityControlTest2 test6 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test6 as API.Core.UIUDOBean).LoadFromForm(form6);
                            test6.U_InsCode = cfl_Event.SelectedObjects.GetValue("U_InsCode", 0);
                            test6.DS_InspectorTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            test6.SetDefaultSeries();
                            (test6 as API.Core.UIUDOBean).LoadToForm(form6);
                            if (form6.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form6.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Test property lines. One pick fills the clicked row; several picks fill
                        // and add lines from the current last line onward.
                        case "CFL_PropertyCode":
                            Form form7 = itemEvent.CurrentForm;
                            IQualityControlTest2 test7 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test7 as API.Core.UIUDOBean).LoadFromForm(form7);
                            SAPbouiCOM.DataTable selectedObjects = cfl_Event.SelectedObjects;
                            int rows = selectedObjects.Rows.Count;
                            // num3 is the index of the last existing test result line and is the
                            // starting line for the multi-pick path. With 3 lines, num3 is 2.
                            int num3 = test7.TestResults.Count - 1;
                            // With exactly one pick the clicked row is changed, wherever it sits
                            // in the matrix.
                            if (rows == 1)
                            {
                                test7.TestResults.SetCurrentLine(itemEvent.Row - 1);
                                // A line with sequence 0 gets the highest sequence plus 10. For
                                // example, with sequences 10, 20 and 0, the current line becomes
                                // 30. Lines that already have a sequence keep it.
                                if (test7.TestResults.U_Sequence == 0)
                                {
                                    test7.TestResults.U_Sequence = test7.TestResults.Max(x => x.U_Sequence) + 10;
                                }
                                test7.TestResults.U_PrpCode = selectedObjects.GetValue("U_TestPrpCode", 0);
                                test7.TestResults.DS_PrpName = selectedObjects.GetValue("U_TestPrpName", 0);
                                test7.TestResults.DS_PrpTableCode = selectedObjects.GetValue("Code", 0);
                                // New property lines start with the pass/fail value converted from
                                // the document's DefaultPropertyTestStatus.
                                test7.TestResults.U_PassFail = QCPassFailConverter.Convert(test7.DefaultPropertyTestStatus);
                            }
                            else
                            {
                                // Several picks start at the last line, not the clicked row. With
                                // 3 existing lines and 3 picks, j = 0, 1, 2 writes line indexes 2,
                                // 3 and 4.
                                for (int j = 0; j < rows; j++)
                                {
                                    test7.TestResults.SetCurrentLine(num3 + j);
                                    if (test7.TestResults.U_Sequence == 0)
                                    {
                                        test7.TestResults.U_Sequence = test7.TestResults.Max(x => x.U_Sequence) + 10;
                                    }
                                    test7.TestResults.U_PrpCode = selectedObjects.GetValue("U_TestPrpCode", j);
                                    test7.TestResults.DS_PrpName = selectedObjects.GetValue("U_TestPrpName", j);
                                    test7.TestResults.DS_PrpTableCode = selectedObjects.GetValue("Code", j);
                                    test7.TestResults.U_PassFail = QCPassFailConverter.Convert(test7.DefaultPropertyTestStatus);
                                    // Add runs only while j is below rows - 1, so for 3 picks it
                                    // runs twice: once after j = 0 and once after j = 1.
                                    if (j < (rows - 1))
                                    {
                                        test7.TestResults.Add();
                                    }
                                }
                            }
                            (test7 as API.Core.UIUDOBean).LoadToForm(form7);
                            // A single pick recolours only the clicked matrix row. Several picks
                            // recolour every line.
                            if (rows == 1)
                            {
                                FormTools.ColorQCTestFormTestPropertyMatrix(form7, test7, itemEvent.Row);
                            }
                            else
                            {
                                // The loop covers all TestResults lines, old ones included, and
                                // passes 1-based row numbers (i + 1).
                                for (int i = 0; i < test7.TestResults.Count; i++)
                                {
                                    FormTools.ColorQCTestFormTestPropertyMatrix(form7, test7, i + 1);
                                }
                            }
                            if (form7.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form7.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Reference word on a test result line. Code, name and table Code come
                        // from the word list columns.
                        case "CFL_ReferenceCode":
                            Form form8 = itemEvent.CurrentForm;
                            IQualityControlTest2 test8 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test8 as API.Core.UIUDOBean).LoadFromForm(form8);
                            // Only the clicked line changes; this branch reads just row 0 of the
                            // selection.
                            test8.TestResults.SetCurrentLine(itemEvent.Row - 1);
                            test8.TestResults.U_RefCode = cfl_Event.SelectedObjects.GetValue("U_WordCode", 0);
                            test8.TestResults.DS_RefName = cfl_Event.SelectedObjects.GetValue("U_WordName", 0);
                            test8.TestResults.DS_RefTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test8 as API.Core.UIUDOBean).LoadToForm(form8);
                            // The line's result status is recalculated from the form. This call
                            // must come after LoadToForm so it sees the new reference values.
                            QualityControlTestTools.SetTestPropertiesLineResultStatus(form8, itemEvent.Row);
                            if (form8.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form8.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Reason code on a test result line. It follows the same
                        // write-then-recalculate order as the reference branch.
                        case "CFL_ReasonCode":
                            Form form9 = itemEvent.CurrentForm;
                            IQualityControlTest2 test9 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test9 as API.Core.UIUDOBean).LoadFromForm(form9);
                            test9.TestResults.SetCurrentLine(itemEvent.Row - 1);
                            test9.TestResults.U_RsnCode = cfl_Event.SelectedObjects.GetValue("U_RsnCode", 0);
                            test9.TestResults.DS_RsnName = cfl_Event.SelectedObjects.GetValue("U_RsnName", 0);
                            test9.TestResults.DS_RsnTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test9 as API.Core.UIUDOBean).LoadToForm(form9);
                            // The status is recalculated only after the reason is on the form.
                            QualityControlTestTools.SetTestPropertiesLineResultStatus(form9, itemEvent.Row);
                            if (form9.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form9.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Tested reference word on a test result line. Like the reference branch,
                        // it takes word columns and then recalculates that row's status.
                        case "CFL_TestTestedRefCode":
                            Form form10 = itemEvent.CurrentForm;
                            IQualityControlTest2 test10 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test10 as API.Core.UIUDOBean).LoadFromForm(form10);
                            test10.TestResults.SetCurrentLine(itemEvent.Row - 1);
                            test10.TestResults.U_TestedRefCode = cfl_Event.SelectedObjects.GetValue("U_WordCode", 0);
                            test10.TestResults.DS_WrdName = cfl_Event.SelectedObjects.GetValue("U_WordName", 0);
                            test10.TestResults.DS_WrdTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test10 as API.Core.UIUDOBean).LoadToForm(form10);
                            QualityControlTestTools.SetTestPropertiesLineResultStatus(form10, itemEvent.Row);
                            if (form10.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form10.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Item property lines. This follows the test property branch, but it also
                        // copies unit of measure and create/update dates.
                        case "CFL_ItemPropsItemPropertyCode":
                            Form form11 = itemEvent.CurrentForm;
                            IQualityControlTest2 test11 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test11 as API.Core.UIUDOBean).LoadFromForm(form11);
                            SAPbouiCOM.DataTable table4 = cfl_Event.SelectedObjects;
                            int rowCount = table4.Rows.Count;
                            // num5 is the index of the last existing item property line.
                            // Multi-pick writes start there, and the colouring below uses it to
                            // find the new rows.
                            int num5 = test11.ItemProperties.Count - 1;
                            if (rowCount == 1)
                            {
                                test11.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                if (test11.ItemProperties.U_Sequence == 0)
                                {
                                    test11.ItemProperties.U_Sequence = test11.ItemProperties.Max(x => x.U_Sequence) + 10;
                                }
                                test11.ItemProperties.U_PrpCode = table4.GetValue("U_PrpCode", 0);
                                test11.ItemProperties.DS_PropertyName = table4.GetValue("U_PrpName", 0);
                                test11.ItemProperties.DS_PropertyTableCode = table4.GetValue("Code", 0);
                                test11.ItemProperties.DS_UnitOfMeasure = table4.GetValue("U_UoM", 0);
                                // CreateDate is formatted as "yyyy-MM-dd" text for the display
                                // field.
                                test11.ItemProperties.DS_CreateDate = table4.GetValue("CreateDate", 0).ToString("yyyy-MM-dd");
                                // UpdateDate is formatted only when it is not null, so with a null
                                // value the line keeps the DS_UpdateDate it had before.
                                if (table4.GetValue("UpdateDate", 0) != null)
                                {
                                    test11.ItemProperties.DS_UpdateDate = table4.GetValue("UpdateDate", 0).ToString("yyyy-MM-dd");
                                }
                                test11.ItemProperties.U_PassFail = QCPassFailConverter.Convert(test11.DefaultPropertyTestStatus);
                            }
                            else
                            {
                                for (int j = 0; j < rowCount; j++)
                                {
                                    test11.ItemProperties.SetCurrentLine(num5 + j);
                                    if (test11.ItemProperties.U_Sequence == 0)
                                    {
                                        test11.ItemProperties.U_Sequence = test11.ItemProperties.Max(x => x.U_Sequence) + 10;
                                    }
                                    test11.ItemProperties.U_PrpCode = table4.GetValue("U_PrpCode", j);
                                    test11.ItemProperties.DS_PropertyName = table4.GetValue("U_PrpName", j);
                                    test11.ItemProperties.DS_PropertyTableCode = table4.GetValue("Code", j);
                                    test11.ItemProperties.DS_UnitOfMeasure = table4.GetValue("U_UoM", j);
                                    test11.ItemProperties.DS_CreateDate = table4.GetValue("CreateDate", j).ToString("yyyy-MM-dd");
                                    if (table4.GetValue("UpdateDate", j) != null)
                                    {
                                        test11.ItemProperties.DS_UpdateDate = table4.GetValue("UpdateDate", j).ToString("yyyy-MM-dd");
                                    }
                                    test11.ItemProperties.U_PassFail = QCPassFailConverter.Convert(test11.DefaultPropertyTestStatus);
                                    // This also skips Add after the last pick.
                                    if (j < (rowCount - 1))
                                    {
                                        test11.ItemProperties.Add();
                                    }
                                }
                            }
                            (test11 as API.Core.UIUDOBean).LoadToForm(form11);
                            // Unlike test properties, the multi-pick path here recolours only the
                            // written rows, not the whole matrix.
                            if (rowCount == 1)
                            {
                                FormTools.ColorQCTestFormItemPropertyMatrix(form11, test11, itemEvent.Row);
                            }
                            else
                            {
                                for (int i = 0; i < rowCount; i++)
                                {
                                    // 1-based matrix rows start at num5 + 1. With num5 = 1 and 2
                                    // picks, rows 2 and 3 are coloured.
                                    FormTools.ColorQCTestFormItemPropertyMatrix(form11, test11, num5 + 1 + i);
                                }
                            }
                            if (form11.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form11.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Reference word on an item property line. The line result status is
                        // recalculated after the form is updated.
                        case "CFL_ItemPropsReferenceCode":
                            Form form12 = itemEvent.CurrentForm;
                            IQualityControlTest2 test12 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test12 as API.Core.UIUDOBean).LoadFromForm(form12);
                            test12.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                            test12.ItemProperties.U_RefCode = cfl_Event.SelectedObjects.GetValue("U_WordCode", 0);
                            test12.ItemProperties.DS_ReferenceName = cfl_Event.SelectedObjects.GetValue("U_WordName", 0);
                            test12.ItemProperties.DS_ReferenceTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test12 as API.Core.UIUDOBean).LoadToForm(form12);
                            // The recalculation reads the form, so it must follow LoadToForm.
                            QualityControlTestTools.SetItemPropertiesLineResultStatus(form12, itemEvent.Row);
                            if (form12.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form12.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Reason code on an item property line. It uses the same row and order as
                        // the reference branch.
                        case "CFL_ItemPropsReasonCode":
                            Form form13 = itemEvent.CurrentForm;
                            IQualityControlTest2 test13 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test13 as API.Core.UIUDOBean).LoadFromForm(form13);
                            test13.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                            test13.ItemProperties.U_RsnCode = cfl_Event.SelectedObjects.GetValue("U_RsnCode", 0);
                            test13.ItemProperties.DS_RsnName = cfl_Event.SelectedObjects.GetValue("U_RsnName", 0);
                            test13.ItemProperties.DS_RsnTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test13 as API.Core.UIUDOBean).LoadToForm(form13);
                            QualityControlTestTools.SetItemPropertiesLineResultStatus(form13, itemEvent.Row);
                            if (form13.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form13.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Tested reference word on an item property line. Its word columns go into
                        // the DS_Wrd fields.
                        case "CFL_ItemTestedRefCode":
                            Form form14 = itemEvent.CurrentForm;
                            IQualityControlTest2 test14 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test14 as API.Core.UIUDOBean).LoadFromForm(form14);
                            test14.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                            test14.ItemProperties.U_TestedRefCode = cfl_Event.SelectedObjects.GetValue("U_WordCode", 0);
                            test14.ItemProperties.DS_WrdName = cfl_Event.SelectedObjects.GetValue("U_WordName", 0);
                            test14.ItemProperties.DS_WrdTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test14 as API.Core.UIUDOBean).LoadToForm(form14);
                            QualityControlTestTools.SetItemPropertiesLineResultStatus(form14, itemEvent.Row);
                            if (form14.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form14.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // NCMR inspector on the header. Unlike the main inspector branch, it does
                        // not call SetDefaultSeries.
                        case "CFL_NcmrInspectorCode":
                            Form form15 = itemEvent.CurrentForm;
                            IQualityControlTest2 test15 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test15 as API.Core.UIUDOBean).LoadFromForm(form15);
                            test15.U_NcmrInsCode = cfl_Event.SelectedObjects.GetValue("U_InsCode", 0);
                            // As with the main inspector, the row's table Code is kept beside the
                            // inspector code.
                            test15.DS_NcmrInspectorTableCode = cfl_Event.SelectedObjects.GetValue("Code", 0);
                            (test15 as API.Core.UIUDOBean).LoadToForm(form15);
                            if (form15.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form15.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Defect lines. Editing starts at the clicked row and moves through every
                        // selected defect.
                        case "CFL_DefectCode":
                            Form form16 = itemEvent.CurrentForm;
                            IQualityControlTest2 test16 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test16 as API.Core.UIUDOBean).LoadFromForm(form16);
                            test16.Defects.SetCurrentLine(itemEvent.Row - 1);
                            // Add runs after every pick, including the last, so the number of Add
                            // calls equals the number of picks.
                            for (int i = 0; i < cfl_Event.SelectedObjects.Rows.Count; i++)
                            {
                                test16.Defects.U_DefCode = cfl_Event.SelectedObjects.GetValue("U_DefCode", i);
                                test16.Defects.DS_DefName = cfl_Event.SelectedObjects.GetValue("U_DefName", i);
                                test16.Defects.DS_DefTableCode = cfl_Event.SelectedObjects.GetValue("Code", i);
                                test16.Defects.Add();
                            }
                            (test16 as API.Core.UIUDOBean).LoadToForm(form16);
                            if (form16.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form16.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Choosing a business partner clears the whole manufacturing link: the
                        // order entry is set to 0 and the operation code and its display fields
                        // are emptied.
                        case "CFL_BusinessPartnerCode":
                            Form form17 = itemEvent.CurrentForm;
                            IQualityControlTest2 test17 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test17 as API.Core.UIUDOBean).LoadFromForm(form17);
                            test17.U_BpCode = cfl_Event.SelectedObjects.GetValue("CardCode", 0);
                            // Zero is the value used here for "no order", and empty strings are
                            // used for the text fields.
                            test17.U_MnfOrder = 0;
                            test17.U_MnfOprCode = "";
                            test17.DS_ManufacturingDocNum = "";
                            test17.DS_ManufacturingOperationName = "";
                            test17.DS_ManufacturingOperationStatus = "";
                            test17.DS_ManufacturingOperationTableCode = "";
                            (test17 as API.Core.UIUDOBean).LoadToForm(form17);
                            if (form17.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form17.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Manufacturing order header link. The order's DocEntry goes into
                        // U_MnfOrder, and DocNum and series name are kept for display.
                        case "CFL_ManOrderDocNum":
                            Form form18 = itemEvent.CurrentForm;
                            IQualityControlTest2 test18 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test18 as API.Core.UIUDOBean).LoadFromForm(form18);
                            test18.U_MnfOrder = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            test18.DS_ManufacturingDocNum = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // The series name is looked up with the "DORBEFEN_ManufacOrd" object
                            // identifier.
                            test18.DS_ManufacturingSeries = this.GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), "DORBEFEN_ManufacOrd", form18);

                            // The operation code is cleared only when the event reports the item
                            // as changed. Re-picking without a change keeps the operation.
                            if (itemEvent.ItemChanged)
                                test18.U_MnfOprCode = "";

                            (test18 as API.Core.UIUDOBean).LoadToForm(form18);
                            if (form18.Mode != BoFormMode.fm_ADD_MODE)
                                form18.Mode = BoFormMode.fm_UPDATE_MODE;

                            // The operation code box is enabled only when the transaction type is
                            // exactly "MO". For any other type it is disabled after each order
                            // pick.
                            form18.Items.Item("MnfOCdTbx").Enabled = test18.U_TransType == "MO";
                            break;

                        // Manufacturing operation on the header. The operation name is looked up
                        // from the picked U_OprCode.
                        case "CFL_MnfOper":
                            Form form19 = itemEvent.CurrentForm;
                            IQualityControlTest2 test19 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test19 as API.Core.UIUDOBean).LoadFromForm(form19);
                            test19.U_MnfOprCode = cfl_Event.SelectedObjects.GetValue("U_OprCode", 0);
                            test19.DS_ManufacturingOperationName = API.Tools.ItemUtils.Technology.GetOperationName("", cfl_Event.SelectedObjects.GetValue("U_OprCode", 0));
                            (test19 as API.Core.UIUDOBean).LoadToForm(form19);
                            if (form19.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form19.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // These lists share one branch. Whatever document type is picked, its
                        // DocEntry, DocNum and series go into the same manufacturing fields.
                        case "CFL_GoodsReceiptPO":
                        case "CFL_GoodsReceipt":
                        case "CFL_PickReceipt":
                        case "CFL_PurchaseOrder":
                        case "CFL_APInvoice":
                        case "CFL_SalesOrder":
                        case "CFL_Delivery":
                        case "CFL_ARInvoice":
                        case "CFL_StockTransfer":
                            Form form20 = itemEvent.CurrentForm;
                            IQualityControlTest2 test20 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test20 as API.Core.UIUDOBean).LoadFromForm(form20);
                            // U_MnfOrder holds the DocEntry of whichever document was picked, not
                            // only manufacturing orders.
                            test20.U_MnfOrder = cfl_Event.SelectedObjects.GetValue("DocEntry", 0);
                            test20.DS_ManufacturingDocNum = cfl_Event.SelectedObjects.GetValue("DocNum", 0).ToString();
                            // The series lookup uses the object identifier that GetTransactionType
                            // gives for the current U_TransType, so a series number is resolved
                            // against the matching document type.
                            test20.DS_ManufacturingSeries = this.GetSeriesName(cfl_Event.SelectedObjects.GetValue("Series", 0), GetTransactionType(test20.U_TransType), form20);
                            // The operation code and name are always cleared here, because an
                            // operation from an earlier link would not match the new document.
                            test20.U_MnfOprCode = "";
                            test20.DS_ManufacturingOperationName = "";
                            (test20 as API.Core.UIUDOBean).LoadToForm(form20);
                            if (form20.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form20.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Batch lines. Each selected BatchNum fills the current line and then Add
                        // is called, starting at the clicked row.
                        case "CFL_Batch":
                            Form form21 = itemEvent.CurrentForm;
                            IQualityControlTest2 test21 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test21 as API.Core.UIUDOBean).LoadFromForm(form21);
                            test21.Batches.SetCurrentLine(itemEvent.Row - 1);
                            for (int i = 0; i < cfl_Event.SelectedObjects.Rows.Count; i++)
                            {
                                test21.Batches.U_Batch = cfl_Event.SelectedObjects.GetValue("BatchNum", i);
                                test21.Batches.Add();
                            }
                            (test21 as API.Core.UIUDOBean).LoadToForm(form21);
                            if (form21.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form21.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Resource lines. A pick fills code, name and inventory unit of measure,
                        // and sets a planned quantity and default warehouse.
                        case "CFL_RscRscCode":
                            Form form22 = itemEvent.CurrentForm;
                            IQualityControlTest2 test22 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            // The item code is read into a dynamic before the form is loaded. It
                            // is used both as the resource code and for the warehouse lookups.
                            dynamic obj2 = cfl_Event.SelectedObjects.GetValue("ItemCode", 0);
                            (test22 as API.Core.UIUDOBean).LoadFromForm(form22);
                            test22.Resources.SetCurrentLine(itemEvent.Row - 1);
                            test22.Resources.U_RscCode = obj2;
                            test22.Resources.DS_RscName = cfl_Event.SelectedObjects.GetValue("ItemName", 0);
                            test22.Resources.DS_RscUoM = cfl_Event.SelectedObjects.GetValue("InvntryUom", 0);
                            // A newly picked resource always starts with a planned quantity of
                            // 1.0, replacing any quantity already on the line.
                            test22.Resources.U_PlannedQty = 1.0;
                            test22.Resources.U_WhsCode = API.Tools.ItemUtils.GetDefaultWarehouseForItem(string.Empty, obj2);
                            // When the default warehouse check fails, only a status bar message is
                            // shown. The resource and the looked-up warehouse are still written to
                            // the line.
                            if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, obj2))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                            }
                            (test22 as API.Core.UIUDOBean).LoadToForm(form22);
                            if (form22.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form22.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Resource line warehouse. Only U_WhsCode of the clicked line changes.
                        case "CFL_RscWhsCode":
                            Form form23 = itemEvent.CurrentForm;
                            IQualityControlTest2 test23 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test23 as API.Core.UIUDOBean).LoadFromForm(form23);
                            test23.Resources.SetCurrentLine(itemEvent.Row - 1);
                            test23.Resources.U_WhsCode = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                            (test23 as API.Core.UIUDOBean).LoadToForm(form23);
                            if (form23.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form23.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Header bin code. No bin-in-warehouse check runs here, unlike the
                        // warehouse branch.
                        case "CFL_BinCode":
                            Form form24 = itemEvent.CurrentForm;
                            IQualityControlTest2 test24 = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test24 as API.Core.UIUDOBean).LoadFromForm(form24);
                            test24.U_BinCode = cfl_Event.SelectedObjects.GetValue("BinCode", 0);
                            (test24 as API.Core.UIUDOBean).LoadToForm(form24);
                            if (form24.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form24.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Item lines. A pick sets code, name, unit, a planned quantity of 1.0 and
                        // the item's default warehouse.
                        case "CFL_ItmItmCode":
                            Form form25 = itemEvent.CurrentForm;
                            IQualityControlTest2 test25 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test25 as API.Core.UIUDOBean).LoadFromForm(form25);
                            test25.Items.SetCurrentLine(itemEvent.Row - 1);
                            test25.Items.U_ItemCode = cfl_Event.SelectedObjects.GetValue("ItemCode", 0);
                            test25.Items.DS_ItemName = cfl_Event.SelectedObjects.GetValue("ItemName", 0);
                            test25.Items.DS_ItemUoM = cfl_Event.SelectedObjects.GetValue("InvntryUom", 0);
                            test25.Items.U_PlannedQty = 1.0;
                            // The warehouse is looked up from the code just written to the line.
                            // If the default warehouse check fails, a message is shown but the
                            // line is still written.
                            test25.Items.U_WhsCode = ItemUtils.GetDefaultWarehouseForItem("", test25.Items.U_ItemCode);
                            if (!API.Tools.ItemUtils.CheckDefaultWarehouse(string.Empty, test25.Items.U_ItemCode))
                            {
                                StatusBarTools.DisplayMessage("DORBEFEN_BillOfMaterials_CannotAssignItemWithoutDefaultWarehouse");
                            }
                            (test25 as API.Core.UIUDOBean).LoadToForm(form25);
                            if (form25.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form25.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;

                        // Item line warehouse. Only U_WhsCode of the clicked line changes.
                        case "CFL_ItmWhsCode":
                            Form form26 = itemEvent.CurrentForm;
                            IQualityControlTest2 test26 = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                            (test26 as API.Core.UIUDOBean).LoadFromForm(form26);
                            test26.Items.SetCurrentLine(itemEvent.Row - 1);
                            test26.Items.U_WhsCode = cfl_Event.SelectedObjects.GetValue("WhsCode", 0);
                            (test26 as API.Core.UIUDOBean).LoadToForm(form26);
                            if (form26.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form26.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is registered with its message and the exception, and nothing is
                // rethrown. The event ends normally, and any edits not yet written by LoadToForm
                // are lost.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
