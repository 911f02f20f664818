/*
 * Handles item events for the operation time recording adjustment form. On resize it rescales the
 * form from an XML layout, and it intercepts presses before they bubble. Pressing item "1" in add
 * mode builds a document from the form and adds it; on success the form is reset to a fresh
 * document with the default series, and on failure the error is shown. Ticking "useRscCbx"
 * recalculates every line's duration and writes the results back to the form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Both helpers are built here because OnFormResizeAfter uses them on every resize event.
        /// </summary>
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        /// <summary>
        /// The layout path is built from the process's current directory, so the XML is looked up
        /// relative to where the add-on was started.
        /// </summary>
        public void InitializeFormResizeInfo() =>
            formresizer = new FormResizeInfo(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml"));
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper sets this flag, neither the helper nor the resizer runs for
            // this event.
            if(formRestoreAdjHelper.DisableEventAfterResize)
                return;
            
            var f = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(f, ref itemEvent);

            // The helper always sees the resize, but layout scaling is applied only to a visible
            // form.
            if (f.Visible)
                formresizer.Resize(ref f);
        }

       
        /// <summary>
        /// Only events whose form type matches the adjustment form's FormId reach the handlers
        /// below.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx.Equals(CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment.OperationTimeRecordingsAdjustmentForm.FormId);

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var targetForm = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" & targetForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                // Records whether a transaction was already open before the add, so the catch
                // block rolls back only one that began during this attempt.
                var ownTransaction = ConnectionHolder.InTransaction("");
                var formToClose = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form even after the early return or an
                    // exception.
                    formToClose.Freeze(true);
                    var op =  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                    (op as UIUDOBean).LoadFromForm(formToClose);
                    // A result of 0 means success; any other value becomes an exception carrying
                    // the document's ErrorDescription, which the catch block shows.
                    var operationResult = op.Add();
                    if (operationResult == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        formToClose.Mode = BoFormMode.fm_ADD_MODE;
                        op = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        // The default series is written to the header data source before the new
                        // empty document is loaded from the form, so the reset form shows that
                        // series.
                        var series = Forms.Custom.OperationTimeRecordingsAdjustment.OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        formToClose.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, series.ToString());
                        (op as UDOBean).LoadFromForm(formToClose);
                        (op as UDOBean).LoadToForm(formToClose);
                        // Bubbling is cancelled so the form's own handling of the press does not
                        // run after the document has already been added.
                        SetBubbleEvent(false);
                        return;
                    }
                    throw new Exception(op.ErrorDescription);
                }
                catch (Exception e)
                {
                    // Rolls back only when no transaction was open at entry but one is open now.
                    if (!ownTransaction && ConnectionHolder.InTransaction(""))
                    {
                        ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }

                    // Bubbling is also cancelled on failure, which keeps the form in add mode with
                    // the user's entered data.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    formToClose.Freeze(false);
                }
            }

            if (itemEvent.ItemUID == "useRscCbx")
            {
                var f = targetForm;
                var dses = f.DataSources;
                var uds = dses.UserDataSources;
                var uda = uds.Item("rscUDS");
                try
                {
                    // Outside add mode the press leaves the lines unchanged.
                    if (f.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        var op = UdoFactoryClass.CreateDocument("",ObjectTypes.DORBEFEN_OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        (op as UIUDOBean).LoadFromForm(f);
                        // The value is read before the press toggles it: any value other than "Y"
                        // (any case) means the box is being ticked and durations follow the
                        // resource calendar; "Y" uses plain duration calculation.
                        if (!uda.Value.Equals("Y", System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (var item in op.Lines)
                            {
                                item.CalculateDurationBaseOnResourceCalendar();
                            }
                        }
                        else
                        {
                            foreach (var item in op.Lines)
                            {
                                item.CalculateDuration();
                            }
                        }

                        (op as UIUDOBean).LoadToForm(f);
                    }
                }
                finally
                {
                    // The COM wrappers for the data sources are released even if recalculation
                    // throws.
                    Memory.ReleaseComObject(uda, uds, dses);

                }
            }
        }

    }
}
