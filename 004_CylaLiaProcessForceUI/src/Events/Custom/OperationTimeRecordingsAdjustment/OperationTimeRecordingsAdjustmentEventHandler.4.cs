/*
 * Replaces the standard choose-from-list for the distribution rule field on the operation time
 * recording adjustment form with a distribution rule selection form, when UseMultiDimensions
 * returns 0. Codes already inserted into the matrix are first written straight onto the row if the
 * event came from the "lines" matrix. The selection form opens only when there are no such codes
 * or that write returns false. The selection form gets the parent form UID, row and object kind
 * through user data sources, and is preloaded with the row's five OCR codes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.Localization.Utils;
using System.Collections.Generic;
using System;
using CylaLia.ProcessForce.Database.Tables;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.Core.UI.Forms;
using SelectDRObjects = CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    internal class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the "CFLOcrCodeI" list is handled; any other choose-from-list event bubbles on
        /// unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cfl = (ChooseFromListEvent) itemEvent.CFL_Event;

                if (cfl.ChooseFromListUID == "CFLOcrCodeI")
                {
                    if (DistributionRules.Instance.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cfl.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        // Cancelling the bubble stops the standard list from opening over the form
                        // just opened.
                        SetBubbleEvent(false, "");
                        return;
                    }
                    else
                    {
                        DistributionRules.Instance.UseMultiDimensions();
                        return;
                    }
                    
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }

        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oParentForm = application.Forms.Item(ParentForm);

            // A non-empty result means codes were inserted into the matrix, so the row can be
            // filled without showing the selection form.
            string sInsertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            bool bManualyAddRow = false;
            if (String.IsNullOrEmpty(sInsertedOcrCodes) == false)
            {
                if (itemEvent.ItemUID.Equals("lines"))
                {
                    // Only the "lines" matrix is handled here; a false result still falls through
                    // to the selection form below.
                    bManualyAddRow = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.oPF_OperationTimeRecordingAdjustment, "lines", itemEvent.Row, oParentForm, sInsertedOcrCodes);
                }
            }

            if (String.IsNullOrEmpty(sInsertedOcrCodes) ||
                    //it's not line matrix or 
                    bManualyAddRow == false)
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // The form loaded on the previous line is taken to be the active form.
                SAPbouiCOM.Form selectDRuleForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing holds off redraws while the data sources are filled; the finally
                    // block unfreezes even if loading throws.
                    selectDRuleForm.Freeze(true);
                    selectDRuleForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    selectDRuleForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                    List<string> ocrCodesToLoad = new List<string>();

                    // The document is rebuilt from the parent form's current values so the row's
                    // codes can be read.
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument("", ObjectTypes.oPF_OperationTimeRecordingAdjustment);
                    
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    selectDRuleForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = SelectDRObjects.OperationTimeRecordingAdjustment.ToString();
                    operationTimeRecordingAdjustment.Lines.SetCurrentLine(row - 1);
                    // The five codes are added in dimension order, so array index 0 holds
                    // U_OcrCode and index 4 holds U_OcrCode5.
                    ocrCodesToLoad.Add(operationTimeRecordingAdjustment.Lines.U_OcrCode);
                    ocrCodesToLoad.Add(operationTimeRecordingAdjustment.Lines.U_OcrCode2);
                    ocrCodesToLoad.Add(operationTimeRecordingAdjustment.Lines.U_OcrCode3);
                    ocrCodesToLoad.Add(operationTimeRecordingAdjustment.Lines.U_OcrCode4);
                    ocrCodesToLoad.Add(operationTimeRecordingAdjustment.Lines.U_OcrCode5);

                    SelectDistributionRuleEventHandler.LoadDistributionRules(selectDRuleForm, ocrCodesToLoad.ToArray());
                }
                finally
                {
                    selectDRuleForm.Freeze(false);
                    // The bubble is cancelled in the finally block, so it is cancelled even when
                    // filling the selection form fails.
                    SetBubbleEvent(false, "");
                }
            }
        }
    }
}
