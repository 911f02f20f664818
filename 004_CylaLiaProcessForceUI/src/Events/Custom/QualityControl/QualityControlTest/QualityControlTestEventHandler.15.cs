using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.UserObjects;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent(QualityControlTestForm.FormUID)]
    internal partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "QctAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form sapform = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the bean is read from it and possibly written
                    // back. The finally block unfreezes it even if loading throws.
                    sapform.Freeze(true);
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    // Status is compared with Equals, so a null U_Status throws here rather than
                    // counting as not closed.
                    if (!qualityControlTest.U_Status.Equals("CL"))
                    {
                        // Matrix rows are 1-based and the Attachments lines are 0-based, so row 1
                        // selects line 0.
                        qualityControlTest.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(qualityControlTest.Attachments.U_FullPath))
                        {
                            // An attachment that already has a full path gets its folder and file
                            // name joined into U_Path, and the form is reloaded from the bean.
                            // Only a blank full path falls through to the file dialog.
                            qualityControlTest.Attachments.U_Path = Path.Combine(qualityControlTest.Attachments.U_Path, qualityControlTest.Attachments.U_FileName);
                            (qualityControlTest as UIUDOBean).LoadToForm(sapform);
                        }
                        else
                            QualityControlTestForm.IsFileDialogDisplayed = true;
                    }
                    else
                    {
                        // A closed test ("CL") never opens the picker, and cancelling the
                        // double-click also stops the default handling on the attachment cell.
                        QualityControlTestForm.IsFileDialogDisplayed = false;
                        SetBubbleEvent(false);
                    }

                }
                finally
                {
                    sapform.Freeze(false);
                }
            }
        }
        /// <summary>
        /// Each matrix branch rebuilds the test bean from the current form and positions it on the
        /// clicked row before resolving a master code. The bubble is cancelled only when a master
        /// form is actually opened, except for batches.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "QctTsRMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    qualityControlTest.TestResults.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "prpCodCol")
                    {
                        // This looks up the test-property master by its property code. An empty
                        // result leaves the event bubbling, so the default link behaviour still
                        // runs.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTPR", "Code", "U_TestPrpCode", qualityControlTest.TestResults.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_49", code, ObjectTypes.ttTestProperty_Line, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "refCodCol")
                    {
                        // The reference, tested-reference and item-property reference columns all
                        // resolve against the same reference-word table and open the same master
                        // form.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.TestResults.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "rsnCodCol")
                    {
                        // Reason codes open the same master form from both the result matrix and
                        // the item-property matrix.
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSN", "Code", "U_RsnCode", qualityControlTest.TestResults.U_RsnCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_44", code, ObjectTypes.ttNote, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "tstRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.TestResults.U_TestedRefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Lookup or load failures are reported through ExceptionHandler instead of
                    // propagating out of the UI event. The bubble flag is then left unchanged.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctIPrMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    qualityControlTest.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "iprCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OIPR", "Code", "U_PrpCode", qualityControlTest.ItemProperties.U_PrpCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_33", code, ObjectTypes.ttItemProperty, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "iprRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.ItemProperties.U_RefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "rsnCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSN", "Code", "U_RsnCode", qualityControlTest.ItemProperties.U_RsnCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_44", code, ObjectTypes.ttNote, false);
                            SetBubbleEvent(false);
                        }
                    }
                    else if (itemEvent.ColUID == "tstRfCCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.ItemProperties.U_TestedRefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.ttReferenceWord, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctDefMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    qualityControlTest.Defects.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "defCodCol")
                    {
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ODEF", "Code", "U_DefCode", qualityControlTest.Defects.U_DefCode);
                        if (!string.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_42", code, ObjectTypes.ttDefect, false);
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            else if (itemEvent.ItemUID == "QctBnMtx")
            {
                try
                {
                    Form sapform = itemEvent.CurrentForm;
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                    (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                    qualityControlTest.Batches.SetCurrentLine(itemEvent.Row - 1);
                    if (itemEvent.ColUID == "bnCol")
                    {
                        if (!string.IsNullOrEmpty(qualityControlTest.Batches.U_Batch))
                        {
                            // The additional batch details are keyed by the test's item code plus
                            // the batch number.
                            string code = QualityControlTools.GetAdditionalBatchDetailsCode(string.Empty, qualityControlTest.U_ItemCode, qualityControlTest.Batches.U_Batch);
                            if (!string.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_85", code, ObjectTypes.ttAdditionalBatchInformation, false);
                            }
                        }
                        // Unlike the other columns, a batch link press is always cancelled, even
                        // when the batch is blank or no details record exists. Because of this,
                        // the default link never opens for batches.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            // This is a separate if, not part of the else-if chain, and it has no try/catch. Any
            // exception from the serial lookup or OpenForm therefore escapes the handler.
            if (itemEvent.ItemUID == "QctSnMtx")
            {
                Form sapform = itemEvent.CurrentForm;
                IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument<IQualityControlTest2>();
                (qualityControlTest as UIUDOBean).LoadFromForm(sapform);
                // For transaction type "PR" the serial link is left to its default handling.
                if (qualityControlTest.U_TransType != "PR")
                {
                    qualityControlTest.SerialNumbers.SetCurrentLine(itemEvent.Row - 1);
                    // The serial record is found by item code plus system number. If no row
                    // matches, the docentry passed to OpenForm is whatever ExecuteSimpleQuery
                    // returns for a missing value.
                    int docentry = QueryManager.ExecuteSimpleQuery<int>("", "OSRN", "AbsEntry", new string[] { "ItemCode", "SysNumber" }, qualityControlTest.U_ItemCode, qualityControlTest.SerialNumbers.U_SysNumber);
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_SerialNumbersDetails, "", docentry.ToString());
                    SetBubbleEvent(false);
                }
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int c = 0;
                // "Load" is a user data source used as a pending-skip counter. Each positive value
                // cancels exactly one matrix load.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out c) && c > 0)
                {
                    SetBubbleEvent(false);
                    // Each skipped reload uses up one unit of the "Load" counter, so a value of 2
                    // suppresses the next two matrix loads and then lets later ones run. A value
                    // that is empty, non-numeric or zero never blocks a load.
                    form.DataSources.UserDataSources.Item("Load").Value = (c - 1).ToString();
                }
            }
            catch { }
        }
    }
}
