/*
 * Handles SAP Business One item events for forms of type DORBEFEN_OperTRecAdj, which are used to
 * adjust operation time recordings. HandleEvent admits only those forms. Resize events pass
 * through a restore helper and then a layout resizer built from an XML form definition. Pressing
 * item "1" in add mode saves the form as a time-recordings-adjustment document, resets the form
 * for the next entry, and suppresses the default handling.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_OperTRecAdj")]
    internal class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Creates both helpers up front, because OnFormResizeAfter uses them on every resize.
        /// </summary>
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        [Log]
        public void InitializeFormResizeInfo()
        {
            // The layout file is found relative to the process's current directory, so a different
            // working directory points at a different path.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports this flag, the resize is skipped entirely, and neither
            // helper nor resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize) { return; }

            var form = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
         {
             bool BubbleEvent = true;
             // Replaces the default true, so only forms whose FormTypeEx matches exactly are
             // handled.
             BubbleEvent = itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
             return BubbleEvent;
         }

        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // Both operands are evaluated because & does not short-circuit; the save runs only for
            // item "1" when the form is in add mode.
            if (itemEvent.ItemUID == "1" & currentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                // Records whether a transaction was already open, so the catch block rolls back
                // only one started during this save.
                var isInTransaction = ConnectionHolder.InTransaction("");
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
					
                    var d = UdoFactoryClass.CreateDocument("", ObjectTypes.TimeRecordingsAdjustment) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                    (d as UIUDOBean).LoadFromForm(form);
                    // Add returns 0 on success; any other value is turned into an exception
                    // carrying the document's error text.
                    if (d.Add() == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        form.Mode = BoFormMode.fm_ADD_MODE;
                        d = UdoFactoryClass.CreateDocument("", ObjectTypes.TimeRecordingsAdjustment) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                        // After the reset to add mode, Series is set to the default and the form
                        // is round-tripped through a fresh document, so the form shows that
                        // document's initial values.
                        int defaultSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, defaultSeries.ToString());
                        (d as UDOBean).LoadFromForm(form);
                        (d as UDOBean).LoadToForm(form);
                        // Cancels the default processing of the press, since the document has
                        // already been added here.
                        SetBubbleEvent(false);
                    }
                    else
                        throw new Exception(d.ErrorDescription);
                }
                catch (Exception ex)
                {
                    if (!isInTransaction & ConnectionHolder.InTransaction(""))
                        ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen.
                    form.Freeze(false);
                }
            }
        }
    }
}
