/*
 * Handles item events for DORBEFEN_OperTRecAdj forms. The constructor sets up the resize info and
 * restore-adjust helper that the resize handler uses. Pressing item 1 in add mode saves an
 * operation time recording adjustment document here and stops the event. On success the form stays
 * in add mode with the default series; on failure a transaction opened during the save is rolled
 * back and the error goes to the status bar.
 */
#region

using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Common;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.Core.UI.Attributes;

using SAPbouiCOM;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    internal class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            InitializeFormResizeInfo();

            formRestoreAdjHelper = new FormRestoreAdjustHelper();

        }

        public void InitializeFormResizeInfo()
        {
            // The layout file is resolved against the process's current directory, so it depends
            // on where the application was started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
        }
        #endregion

        #region Methods

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While this flag is set, neither the helper nor the resizer runs for the resize.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form form = base.application.Forms.Item(itemEvent.FormUID);
            

            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // Item layout is only recomputed for a visible form, though the helper sees every
            // resize that passes the flag.
            if (form.Visible)
                formresizer.Resize(ref form);
        }
        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
        
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1" & form.Mode == BoFormMode.fm_ADD_MODE)
            {
                // Remembered so the catch rolls back only a transaction begun during this save,
                // not one already open.
                bool TransactionRunning = ConnectionHolder.InTransaction();

                var mainForm = itemEvent.CurrentForm;

                try
                {
                    // Stops redraws while the form is read and refilled; the finally block always
                    // unfreezes it.
                    mainForm.Freeze(true);

                    var controller = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfotOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;

                    (controller as UIUDOBean).LoadFromForm(mainForm);
                    // Any code other than 0 raises the document's error description, which the
                    // catch shows.
                    if (controller.Add() == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText($"Operation completed successfully.",
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        mainForm.Mode = BoFormMode.fm_ADD_MODE;
                        controller = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfotOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;

                        // Series goes into row 0 of the header data source before loading, so the
                        // new document takes it and writes it back to the form.
                        int myDefaultSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        mainForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, myDefaultSeries.ToString());

                        (controller as UDOBean).LoadFromForm(mainForm);
                        (controller as UDOBean).LoadToForm(mainForm);
                        // Cancelling keeps the form's own add handling from running after the
                        // document was added here.
                        SetBubbleEvent(false);
                    }
                    else
                        throw new Exception(controller.ErrorDescription);

                }
                catch (Exception ex)
                {
                    if (!TransactionRunning && ConnectionHolder.InTransaction())
                        ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);

                    // Also cancelled on failure, so the form does not try its own add.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText($"{ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    mainForm.Freeze(false);
                }
            }
        }

        #endregion
    }
}
