/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_OperTRecAdj". On resize, it lays out
 * items from an XML description loaded in the constructor. When item "1" is pressed in add mode,
 * it builds the adjustment document from the form, adds it, and resets the form for the next
 * entry. A restore helper created in the constructor is consulted on each resize and can suppress
 * the layout step.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.ChooseFromList;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.SDK;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The attribute name matches the form type that HandleEvent tests for.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            // The XML path is built from the current working directory, so starting from another
            // directory makes loading fail, and the rethrown exception aborts construction.
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OperationTimeRecordingsAdjustment\\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
                // While the helper reports its flag, both the helper call and the XML-based resize
                // are skipped.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form form = application.Forms.Item(itemEvent.FormUID);
 
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
 
                // The layout is applied only to a visible form.
                if (form.Visible)
                    formresizer.Resize(ref form);
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is ordinal and case-sensitive, so only an exact match selects
                // this handler.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Only the press of item "1" in add mode is intercepted; every other press passes
                // through untouched.
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_ADD_MODE)
                {
                    // Records whether a transaction was already open, so the catch rolls back only
                    // one begun during the add.
                    var inTransaction = Core.Connection.ConnectionHolder.InTransaction();
                    var _form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the form is read and reset; the finally
                        // block unfreezes it even on failure.
                        _form.Freeze(true);
                        var operationTimeRecordingAdjustment = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        ((UIUDOBean)operationTimeRecordingAdjustment).LoadFromForm(_form);
                        // Add returns 0 on success; any other value is turned into an exception
                        // carrying ErrorDescription, which reaches the catch below.
                        if (operationTimeRecordingAdjustment.Add() == 0)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                            _form.Mode = BoFormMode.fm_ADD_MODE;
                            operationTimeRecordingAdjustment =
                                Factory.UdoFactoryClass.CreateDocument(string.Empty,
                                    ObjectTypes.otOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                            // After a successful add, the form is reset to an empty document and
                            // Series row 0 is set to the default series, then loaded back into the
                            // form.
                            var defaultSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                            _form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, defaultSeries.ToString());

                            ((UDOBean)operationTimeRecordingAdjustment).LoadFromForm(_form);
                            ((UDOBean)operationTimeRecordingAdjustment).LoadToForm(_form);

                            // Cancelling the bubble keeps the form's own add handling from running
                            // after the document has already been added here.
                            SetBubbleEvent(false);
                        }
                        else
                            throw new Exception(operationTimeRecordingAdjustment.ErrorDescription);
                    }
                    catch (Exception ex)
                    {
                        // A transaction is rolled back only if none was open before the press but
                        // one is open now.
                        if (!inTransaction && Core.Connection.ConnectionHolder.InTransaction())
                            Core.Connection.ConnectionHolder.EndTransaction(wf_Action: BoWfTransOpt.wf_RollBack);
                        this.SetBubbleEvent(false);
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        _form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
