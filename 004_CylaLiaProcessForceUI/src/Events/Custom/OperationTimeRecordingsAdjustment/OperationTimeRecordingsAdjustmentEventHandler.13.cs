/*
 * Handles UI events for forms of type "DORBEFEN_OperTRecAdj". On resize, it re-lays out the form
 * from an XML layout unless a restore helper says to skip. When the button "1" is pressed in add
 * mode, it saves the document itself through a UDO object filled from the form, then resets the
 * form for the next entry. The platform's own handling of that press is always cancelled.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Agents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbobsCOM;
using SAPbouiCOM;
using FormResizeInfo = CylaLia.Core.UI.Tools.FormResizeInfo;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            // Both objects must exist before OnFormResizeAfter runs, since it uses each without a
            // null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout path depends on the process's current working directory, so starting the
            // add-on from another folder changes which file is read.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory +
                                             "\\UI\\Forms\\Custom\\OperationTimeRecordingsAdjustment\\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper flags this resize, neither the helper nor the layout resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }
            SAPbouiCOM.Form frm = application.Forms.Item(itemEvent.FormUID);
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The dispatcher routes events here only when the form type string matches exactly,
            // case-sensitively.
            bool res = itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            return res;
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1" & frm.Mode == BoFormMode.fm_ADD_MODE)
            {
                // Records whether a transaction was already open, so the catch block rolls back
                // only one that began during this add.
                bool inTransaction = CylaLia.Core.Connection.ConnectionHolder.InTransaction("");

                SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repainting while data moves between form and object, and the
                    // finally block always unfreezes.
                    activeForm.Freeze(true);

                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)77) as IOperationTimeRecordingAdjustment;
                    ((object)document as UIUDOBean).LoadFromForm(activeForm);

                    // A non-zero result from Add is turned into an exception, so success and
                    // failure each have a single exit path.
                    if (((IUDOBean)document).Add() == 0)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        // After a successful add, the form is reset with a fresh object and the
                        // default series written to row 0 of the header data source. Loading the
                        // object from the form and back refreshes the form's fields.
                        activeForm.Mode = BoFormMode.fm_ADD_MODE;

                        document = Factory.UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)77) as IOperationTimeRecordingAdjustment;
                        int default_Series = CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment.OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        activeForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, default_Series.ToString());
                        ((object)document as UDOBean).LoadFromForm(activeForm);
                        ((object)document as UDOBean).LoadToForm(activeForm);
                        // The document was already added here, so the platform's own add is
                        // cancelled.
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        throw new Exception(((IUDOBean)document).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    if (!inTransaction & ConnectionHolder.InTransaction(""))
                        CylaLia.Core.Connection.ConnectionHolder.EndTransaction("", BoWfTransOpt.wf_RollBack);

                    // On failure the platform add is also cancelled, so the user's input stays on
                    // the form beside the error.
                    SetBubbleEvent(false);
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
        }
    }
}
