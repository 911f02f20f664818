/*
 * Takes over the press of item "1" on the Qualification form while it is in update mode. Pending
 * deletions are written first, then the edited rows, both through QualificationManager. Any error
 * text or exception is shown on the status bar and cancels the default handling through
 * SetBubbleEvent(false). After a successful save, the matrix is reloaded from the database and an
 * empty row is added at the end.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Misc;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification
{
    [EnableEvent("DORBEFEN_QCQual")]
    class QualificationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Presses in any other mode fall through to the outer finally and the default
                // handling.
                if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Freeze(true);
                    try
                    {
                        string errorText = "";
                        var deletedListFormData = QualificationManager.GetDeletedFormData(form);
                        if (deletedListFormData.Count > 0)
                        {
                            // A non-empty return value is treated as failure. The deleted list is
                            // then kept, since ClearDeletedData is reached only after a successful
                            // delete.
                            errorText = QualificationManager.DeleteData(deletedListFormData);
                            if (!string.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                base.SetBubbleEvent(false);
                                return;
                            }
                            QualificationManager.ClearDeletedData(form);
                        }
                        var listFormData = QualificationManager.GetFormData(form);
                        // When there are no rows to save, the form is neither reloaded nor given a
                        // new empty row.
                        if (listFormData.Count > 0)
                        {
                            errorText = QualificationManager.SaveData(listFormData);
                            if (!string.IsNullOrEmpty(errorText))
                            {
                                ConnectionHolder.Application.StatusBar.SetText(errorText, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                base.SetBubbleEvent(false);
                                return;
                            }

                            var listData = QualificationManager.GetDatabaseData();
                            QualificationManager.LoadData(form, listData);
                            QualificationManager.AddEmptyRow(form);
                        }

                        // Returning without changing the bubble event lets the default press
                        // handling continue after a successful save.
                        return;
                    }
                    catch (System.Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        base.SetBubbleEvent(false);
                        return;
                    }
                    finally
                    {
                        // Unfreezing here covers the success, error-text and exception paths
                        // alike; the outer finally then releases the form.
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCQual";
        }
    }
}
