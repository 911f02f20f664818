/*
 * Handles item events for the operation time recording form. On resize, a restore-adjust helper
 * sees the event first, and a form that is visible is then laid out again from an XML layout file.
 * When item "1" or "useRscCbx" is pressed in add mode, the form is loaded into a new document
 * object, changed, and written back. The layout info and the helper are created once in the
 * constructor and reused by every later event.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    using CylaLia.ProcessForce.Tools;

    /// <summary>
    /// Registers this handler for item events of forms of type DORBEFEN_OperTimeRec only.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTimeRec")]
    class OperationTimeRecordingsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public OperationTimeRecordingsEventHandler()
        {
            // Any exception from loading the layout info is rethrown, so constructing the handler
            // fails.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();

        }


        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is relative to the process working directory, not the assembly folder,
                // so it depends on where the application was started.
                formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory
                    + "\\UI\\Forms\\Custom\\OperationTimeRecordings\\DORBEFEN_OperationTimeRecordingsForm.xml");
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Once the helper sets this flag, the handler returns before touching the form, so
                // neither the adjustment nor the re-layout runs.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                var form = application.Forms.Item(itemEvent.FormUID);
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                // The helper runs before the resize, and the re-layout happens only when the form
                // is visible.
                if (form.Visible)
                    this.formresizer.Resize(ref form);

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "1":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            // In any mode other than add, pressing "1" does nothing here.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                break;

                            // The form is loaded into a new document and only Series is changed,
                            // so the other loaded fields go back to the form with their values
                            // unchanged.
                            UIUDOBean oper = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording);
                            oper.LoadFromForm(form);
                            ((OperationTimeRecording)(object)oper).Series = Forms.Custom.OperationTimeRecordings.OperationTimeRecordingsForm.GetDefaultSeries();
                            oper.LoadToForm(form);

                            break;
                        }
                    case "useRscCbx":
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            SAPbouiCOM.UserDataSource useRscUDS = form.DataSources.UserDataSources.Item("rscUDS");
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                IOperationTimeRecording oper = UdoFactoryClass.CreateDocument("", ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                                (oper as UIUDOBean).LoadFromForm(form);

                                // Only "Y", in any letter case, selects durations based on the
                                // resource calendar. Any other value, including empty, uses the
                                // plain calculation.
                                if (useRscUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    foreach (var line in oper.Lines)
                                        line.CalculateDurationBaseOnResourceCalendar();
                                }
                                else
                                    foreach (var line in oper.Lines)
                                        line.CalculateDuration();

                                (oper as UIUDOBean).LoadToForm(form);

                            }
                            // Outside add mode, toggling the checkbox does not recompute
                            // durations.
                            break;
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
