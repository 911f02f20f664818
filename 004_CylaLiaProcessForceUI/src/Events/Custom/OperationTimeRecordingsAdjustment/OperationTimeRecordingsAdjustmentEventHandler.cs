/*
 * Handles item events for the "DORBEFEN_OperTRecAdj" form type. It keeps the layout in step on
 * resize, saves a new adjustment when item "1" is pressed in add mode, and recalculates line
 * durations when the resource-calendar checkbox is pressed. Both press paths build a document from
 * the form with LoadFromForm, act on it, and write it back with LoadToForm, so the form's data
 * sources hold the shared state. Resizing runs first through the restore helper and then through a
 * FormResizeInfo built from the form's XML layout file.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using DlhSoft.ProjectData.GanttChart.Model;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using CylaLia.ProcessForce.BaseClasses;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using Factory = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.API.Documents.ProductionConfirmation;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using DlhSoft.ProjectData.PertChart.LightWPF.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Events.PreFilter;
using CylaLia.ProcessForce.API.Tracking.Jobs;
using Form = SAPbouiCOM.Form;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The registered form type must match the string that HandleEvent compares against, or events
    /// for this form are filtered out.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            // A missing or unreadable layout file is rethrown, so the handler cannot be
            // constructed.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {

                // The path is built from the process's current directory, so the layout is found
                // only when the application runs from its install folder.
                formresizer = new Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
            }
            catch (Exception Exc)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper has this flag set, the resize is ignored completely, including
                // the layout step.
                if(formRestoreAdjHelper.DisableEventAfterResize)
                return;
                Form form = application.Forms.Item(itemEvent.FormUID);

                // The helper sees every resize, including those of hidden forms; only the layout
                // step further down depends on visibility.
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }

            }
            catch (Exception Exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is case-sensitive and ordinal, so any other form type returns
                // false and its events are not handled here.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            }
            catch (Exception Exc)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "1" & form.Mode == BoFormMode.fm_ADD_MODE)
                {

                    // Records whether a transaction was already open before the add. The catch
                    // then rolls back only a transaction that was started during this add.
                    bool InTr = ConnectionHolder.InTransaction("");
                    Form oform;
                    oform = itemEvent.CurrentForm;

                    try
                    {
                        oform.Freeze(true);
                        var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTRAdjust) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                        (doc as UIUDOBean).LoadFromForm(oform);
                        // Add returns 0 on success. Any other code becomes an exception carrying
                        // ErrorDescription, which the catch below shows on the status bar.
                        if (doc.Add() == 0)
                        {
                            ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short,
                                                           BoStatusBarMessageType.smt_Success);

                            // The form stays in add mode so the next adjustment can be entered
                            // straight away.
                            oform.Mode = BoFormMode.fm_ADD_MODE;

                            //load new adjustment
                            doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OTRAdjust) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                            // The default series is written into row 0 of the header data source
                            // first. The fresh document then picks it up in LoadFromForm, and
                            // LoadToForm pushes the cleared document back to the form.
                            int newSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                            oform.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0,
                                                                                                                    newSeries.ToString());


                            (doc as UDOBean).LoadFromForm(oform);
                            (doc as UDOBean).LoadToForm(oform);

                            // The document has already been added in code, so bubbling is stopped
                            // to keep the platform from running its own add.
                            this.SetBubbleEvent(false);
                        }
                        else
                        {
                            throw new Exception(doc.ErrorDescription);
                        }
                    }
                    catch (Exception Exc)
                    {
                        // Rolls back only when no transaction existed before and one is open now.
                        if (!InTr & ConnectionHolder.InTransaction(""))
                        {
                            ConnectionHolder.EndTransaction("", BoWfTransOpt.wf_RollBack);
                        }
                        // On failure the default processing is also cancelled. The error is shown
                        // as a status message instead of being thrown.
                        this.SetBubbleEvent(false);
                        ConnectionHolder.Application.StatusBar.SetText(Exc.Message, BoMessageTime.bmt_Short,
                                                       BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Runs in finally so the form is never left frozen after an error.
                        oform.Freeze(false);

                    }
                }
                // Toggling the resource-calendar checkbox recalculates every line's duration,
                // only in add mode. The value is read before the press toggles it: any value other
                // than "Y" means the box is being ticked and durations follow the resource calendar.
                if (itemEvent.ItemUID == ("useRscCbx"))
                {
                    // Each COM object in the chain is held in a variable so that all three can be
                    // released in the finally block.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var useRsc = userDataSources.Item("rscUDS");
                    try
                    {
                        // Outside add mode nothing is recalculated, but the COM objects are still
                        // released.
                        if (form.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            var doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTRAdjust) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                            (doc as UIUDOBean).LoadFromForm(form);
                            if (!useRsc.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                            {
                                foreach (var line in doc.Lines)
                                {
                                    line.CalculateDurationBaseOnResourceCalendar();
                                }
                            }
                            else
                            {
                                foreach (var line in doc.Lines)
                                {
                                    line.CalculateDuration();
                                }
                            }
                            (doc as UIUDOBean).LoadToForm(form);

                        }


                    }
                    finally
                    {

                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useRsc, userDataSources, dataSources);
                    }


                }
            }
            catch (Exception Exc)
            {
                // Every exception caught here is rethrown unchanged to the event framework.
                throw;
            }
        }
    }
}
