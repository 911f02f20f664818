/*
 * Handles item events for the operation time recording form. A resize after the form changes size
 * goes first to a restore-adjust helper and then, if the form is visible, to a layout loaded from
 * the form's XML definition. In add mode, pressing the item "1" or the "useRscCbx" item reads the
 * form into a new operation time recording document, changes it, and writes it back to the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.CapacityCalendarControl.Interface;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the XML-based layout first and then the restore helper; OnFormResizeAfter uses
        /// both.
        /// </summary>
        public OperationTimeRecordingsEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is relative to the current working directory, so the XML must be under
                // UI\Forms\Custom\OperationTimeRecordings there; any load error propagates out of
                // the constructor.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OperationTimeRecordings\DORBEFEN_OperationTimeRecordingsForm.xml");
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper's DisableEventAfterResize flag is set, the whole resize is
                // ignored.
                if (!formRestoreAdjHelper.DisableEventAfterResize)
                {
                    var form = application.Forms.Item(itemEvent.FormUID);
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                    // Even when the form is hidden, the helper still receives the event; only the
                    // layout step is skipped.
                    if (form.Visible)
                        formresizer.Resize(ref form);
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "1":
                        {
                            Form form = itemEvent.CurrentForm;
                            // Only in add mode, the form's current content is loaded into a fresh
                            // document, its Series is replaced with the default series, and the
                            // result is written back, so the form shows the default series.
                            if (form.Mode == BoFormMode.fm_ADD_MODE)
                            {
                                UIUDOBean udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                                udo.LoadFromForm(form);
                                (udo as API.Documents.OperationTimeRecording.OperationTimeRecording).Series = OperationTimeRecordingsForm.GetDefaultSeries();
                                udo.LoadToForm(form);
                            }
                        }
                        break;

                    case "useRscCbx":
                        {
                            Form form = itemEvent.CurrentForm;
                            var useRscUDS = form.DataSources.UserDataSources.Item("rscUDS");
                            if (form.Mode == BoFormMode.fm_ADD_MODE)
                            {
                                IOperationTimeRecording udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                                udo.LoadFromForm(form);
                                // "Y" in any letter case, for example "y", selects durations from
                                // the resource calendar; any other value, including an empty one,
                                // uses the plain duration calculation.
                                if (useRscUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    foreach (var line in udo.Lines)
                                    {
                                        line.CalculateDurationBaseOnResourceCalendar();
                                    }
                                }
                                else
                                {
                                    foreach (var line in udo.Lines)
                                    {
                                        line.CalculateDuration();
                                    }
                                }
                                // Recalculated durations reach the form only through this
                                // write-back; outside add mode the press changes nothing.
                                udo.LoadToForm(form);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
