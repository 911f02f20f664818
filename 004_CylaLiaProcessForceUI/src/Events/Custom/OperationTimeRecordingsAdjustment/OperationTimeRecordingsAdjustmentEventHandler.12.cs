/*
 * Handles SAP Business One item events for the form type "DORBEFEN_OperTRecAdj": it lays the form
 * out from an XML resize description and performs the Add itself. On resize, a restore-adjust
 * helper runs first, and its flag can skip the handler entirely. When item "1" is pressed in add
 * mode, the form is frozen, its data is loaded into a new adjustment document and added, and then
 * the form is reset for the next entry with the default series. On failure, the handler rolls back
 * a transaction that was opened during the add and shows the error on the status bar.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingsAdjustmentEventHandler() : base()
        {
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout XML must sit
            // under that folder.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\OperationTimeRecordingsAdjustment\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper reports DisableEventAfterResize, both the helper call and the
            // layout resize are skipped.
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
                return;

            Form form = base.application.Forms.Item(itemEvent.FormUID);
            this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler processes only events whose FormTypeEx equals "DORBEFEN_OperTRecAdj".
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var uiForm = itemEvent.CurrentForm;
            // The non-short-circuit & evaluates both operands, so uiForm.Mode is read even when
            // another item was pressed.
            if (itemEvent.ItemUID == "1" & uiForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                // This records whether a transaction was already open, so the catch block rolls
                // back only a transaction that started during this add.
                var alreadyInTransaction = CylaLia.Core.Connection.ConnectionHolder.InTransaction("");

                var currentForm = itemEvent.CurrentForm;
                try
                {
                    currentForm.Freeze(true);

                    #region add
                    IOperationTimeRecordingAdjustment item;
                    item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment)
                        as IOperationTimeRecordingAdjustment;

                    (item as UIUDOBean).LoadFromForm(currentForm);
                    var result = ((IUDOBean)item).Add();

                    // A result of 0 means the add succeeded; any other value is raised with the
                    // document's ErrorDescription.
                    if (result == 0)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        currentForm.Mode = BoFormMode.fm_ADD_MODE;
                        item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_OperationTimeRecordingAdjustment)
                                as IOperationTimeRecordingAdjustment;

                        var defaultSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        // The series is written into row 0 of the header data source before the
                        // fresh document reloads the form, so the next entry starts on the default
                        // series.
                        currentForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, defaultSeries.ToString());

                        (item as UDOBean).LoadFromForm(currentForm);
                        (item as UDOBean).LoadToForm(currentForm);
                        // This cancels the form's own Add handling, because the document has
                        // already been added here.
                        SetBubbleEvent(false);
                    }
                    else
                        throw new Exception(((IUDOBean)item).ErrorDescription);
                    #endregion add
                }
                catch (Exception ex)
                {
                    if (alreadyInTransaction == false & CylaLia.Core.Connection.ConnectionHolder.InTransaction(""))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    }
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing in finally means the form is released on success and on error
                    // alike.
                    currentForm.Freeze(false);
                }
            }
        }
    }
}
