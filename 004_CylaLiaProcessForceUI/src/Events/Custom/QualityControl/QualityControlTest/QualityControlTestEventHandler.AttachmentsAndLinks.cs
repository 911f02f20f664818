/*
 * Handles double-clicks and link-arrow presses on the quality control test form's matrices. A
 * double-click on the attachments matrix goes to a shared attachments helper. That helper reports
 * whether a file dialog opened and whether to cancel the event, and the dialog flag is stored on
 * the form class. A link press on the test results, item properties, defects or batches matrix
 * first reloads the whole test document from the form and moves the matching child collection to
 * the pressed row. It then looks up the master data code for that row's value and opens the
 * matching form, cancelling default handling when it does. Serial number links open the standard
 * inventory serial numbers form instead, except when the test's transaction type is "PR".
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{

     [PostSharp.Patterns.Diagnostics.LogAttribute]
     partial class QualityControlTestEventHandler : ApplicationItemEvent
     {
          // double click (open attachment)
          public override void OnDoubleClickBefore(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
          {
               // Only the attachments matrix is handled here; double-clicks on any other item keep
               // their default behaviour.
               if(itemEvent.ItemUID == "QctAttMtx"){
                    bool isFileDialogDisplayed;
                    bool cancelBubble;
                    // The helper receives the matrix ID, the column IDs and the test's object
                    // type, and returns its two results through the out parameters declared above.
                    Attachments.AttachmentsMatrixOnDoubleClickBefore("QctAttMtx", "fpathCol", new List<string> { "attPthCol", "attFNmCol", "attADtCol" }, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest, itemEvent, out isFileDialogDisplayed, out cancelBubble);
                    // The flag is written to a static property of the form class, so its value is
                    // shared by every instance of that form rather than kept per window.
                    CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.IsFileDialogDisplayed = isFileDialogDisplayed;
                    // Cancelling the bubble stops SAP from also running its own double-click
                    // processing once the helper has handled the row.
                    if (cancelBubble) base.SetBubbleEvent(false);
               }
          }

          // show the element from a matrix
          public override void OnMatrixLinkPressedBefore(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
          {
               #region QualityControlTest

               // Each matrix branch below follows the same steps: load the document from the form,
               // select the pressed row in one child collection, resolve that row's value to a
               // master data Code, then open the form and cancel the bubble.
               if (itemEvent.ItemUID == "QctTsRMtx")
               {
                    try
                    {
                         Form form = itemEvent.CurrentForm;
                         // A new document object is created on every press and filled from the
                         // form, rather than read from the database by key.
                         IQualityControlTest2 testHeader = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                         testHeader.LoadFromForm(form);
                         testHeader.TestResults.SetCurrentLine(itemEvent.Row - 1);
                         if (itemEvent.ColUID == "prpCodCol")//property
                         {
                              // Finds the property record whose U_TestPrpCode equals the row's
                              // U_PrpCode; an empty result means no match, and the press then
                              // falls through to default handling.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", testHeader.TestResults.U_PrpCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   // The form is opened and the bubble cancelled together, so SAP
                                   // does not also run its own link action for this cell.
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_49", propCode, ObjectTypes.ElementProperty);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "refCodCol")//reference
                         {
                              // The reference and tested-reference columns resolve against the
                              // same table and field, differing only in which row value they pass.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", testHeader.TestResults.U_RefCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", propCode, ObjectTypes.Reference);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "rsnCodCol")//reason
                         {
                              // Reasons are matched by U_RsnCode, and the result opens the reason
                              // master data form.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_ORSN", "Code", "U_RsnCode", testHeader.TestResults.U_RsnCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_44", propCode, ObjectTypes.Reason);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "tstRfCCol")//testedReference
                         {
                              // Uses the row's tested reference value but opens the same form as
                              // the reference column.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", testHeader.TestResults.U_TestedRefCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", propCode, ObjectTypes.Reference);
                                   base.SetBubbleEvent(false);
                              }
                         }
                    }
                    catch (Exception e)
                    {
                         // Any failure in loading, selecting the line, the lookup or opening the
                         // form is passed to ExceptionHandler, and the bubble is left as it was at
                         // the point of failure.
                         ExceptionHandler.RegisterError(e.Message, true, e);
                    }
               }
               else if (itemEvent.ItemUID == "QctIPrMtx")
               {
                    try
                    {
                         Form form = itemEvent.CurrentForm;

                         IQualityControlTest2 testHeader = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                         testHeader.LoadFromForm(form);
                         // Same 1-based to 0-based row mapping, applied to the item properties
                         // collection.
                         testHeader.ItemProperties.SetCurrentLine(itemEvent.Row -1);
                         if (itemEvent.ColUID == "iprCodCol")
                         {
                              // Item properties are looked up in their own table through
                              // U_PrpCode, unlike the test results property column, which matches
                              // on U_TestPrpCode.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OIPR", "Code", "U_PrpCode", testHeader.ItemProperties.U_PrpCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_33", propCode, ObjectTypes.ItemProperty);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "iprRfCCol")
                         {
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", testHeader.ItemProperties.U_RefCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", propCode, ObjectTypes.Reference);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "rsnCodCol")
                         {
                              // The reason column has the same ID in both matrices; the branches
                              // are separate because each reads its value from a different
                              // collection.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_ORSN", "Code", "U_RsnCode", testHeader.ItemProperties.U_RsnCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_44", propCode, ObjectTypes.Reason);
                                   base.SetBubbleEvent(false);
                              }
                         }
                         else if (itemEvent.ColUID == "tstRfCCol")
                         {
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_OWRD", "Code", "U_WordCode", testHeader.ItemProperties.U_TestedRefCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_34", propCode, ObjectTypes.Reference);
                                   base.SetBubbleEvent(false);
                              }
                         }
                    }
                    catch (Exception e)
                    {
                         // Errors in the item properties branch are reported the same way as in
                         // the test results branch.
                         ExceptionHandler.RegisterError(e.Message, true, e);
                    }
               }
               else if (itemEvent.ItemUID == "QctDefMtx")
               {
                    try
                    {
                         Form form = itemEvent.CurrentForm;

                         IQualityControlTest2 testHeader = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                         testHeader.LoadFromForm(form);
                         // Selects the pressed row of the defects collection; only the defect code
                         // column is handled in this matrix.
                         testHeader.Defects.SetCurrentLine(itemEvent.Row - 1);
                         if (itemEvent.ColUID == "defCodCol")
                         {
                              // The defect code is matched against U_DefCode, and the found Code
                              // opens the defect form.
                              string propCode = QueryManager.ExecuteSimpleQuery<String>(String.Empty, "@DORBEFEN_ODEF", "Code", "U_DefCode", testHeader.Defects.U_DefCode);
                              if (!String.IsNullOrEmpty(propCode))
                              {
                                   CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_42",propCode, ObjectTypes.Defect);
                                   base.SetBubbleEvent(false);
                              }
                         }
                    }
                    catch (Exception e)
                    {
                         ExceptionHandler.RegisterError(e.Message, true, e);
                    }                         
               }
               else if (itemEvent.ItemUID == "QctBnMtx")
               {
                    try
                    {
                         Form form = itemEvent.CurrentForm;

                         IQualityControlTest2 testHeader = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                         testHeader.LoadFromForm(form);
                         testHeader.Batches.SetCurrentLine(itemEvent.Row -1);
                         if (itemEvent.ColUID == "bnCol")
                         {
                              // An empty batch skips the lookup, but the bubble below is still
                              // cancelled.
                              if (!String.IsNullOrEmpty(testHeader.Batches.U_Batch))
                              {
                                   // The additional batch details record is found from the
                                   // header's item code together with the row's batch, so the same
                                   // batch number under another item resolves separately.
                                   String code = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, testHeader.U_ItemCode, testHeader.Batches.U_Batch);
                                   if (!String.IsNullOrEmpty(code))
                                   {
                                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", code, ObjectTypes.AdditionalBatchDetails);
                                   }
                                   else
                                   {
                                        // When no additional details record exists, the user sees
                                        // a translated error on the status bar instead of a form.
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AddtBatchNotCreated"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                   }
                              }
                              // Unlike the other branches, this one cancels the bubble on every
                              // press in the batch column, whether or not a form was opened.
                              base.SetBubbleEvent(false);
                         }
                    }
                    catch (Exception e)
                    {
                         ExceptionHandler.RegisterError(e.Message, true, e);
                    }                         
               }
               #endregion
               #region serials & batches
               else if (itemEvent.ItemUID == "QctSnMtx")
               {
                   // This branch has no try/catch, so any exception from loading or the query
                   // reaches the caller instead of ExceptionHandler.
                   Form form = itemEvent.CurrentForm;
                   IQualityControlTest2 testHeader = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                   testHeader.LoadFromForm(form);
                   // For transaction type "PR" nothing is done here and the default link behaviour
                   // goes ahead.
                   if (testHeader.U_TransType != "PR")
                   {
                       testHeader.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);
                       // Reads AbsEntry from OSRN by matching both ItemCode and SysNumber, because
                       // the serial numbers form is opened by that key.
                       int SerialCode = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "OSRN", "AbsEntry", new string[] { "ItemCode", "SysNumber" }, new object[] { testHeader.U_ItemCode, testHeader.SerialNumbers.U_SysNumber });
                       // The key is passed to OpenForm as a string, and the bubble is then
                       // cancelled so only this form opens.
                       ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_InventorySNs, string.Empty, SerialCode.ToString());
                       base.SetBubbleEvent(false);
                   }
               }
               #endregion
          }
     }
}
