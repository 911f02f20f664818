/*
 * Saves the qualification form when its item "1" is pressed in update mode. Rows marked as deleted
 * are removed first, then the form rows are saved, and after a save the matrix is reloaded from
 * the database with an empty row added. An error string or an exception is shown on the status bar
 * and cancels the event, so the press goes no further. HandleEvent limits the handler to forms of
 * type "DORBEFEN_QCQual".
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification;
using CoreTools = CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification;

[EnableEvent("DORBEFEN_QCQual")]
internal class QualificationEventHandler : ApplicationItemEvent
{
    [Log]
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
        var form = itemEvent.CurrentForm;
        try
        {
            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                // The form stays frozen while the matrix is rebuilt. The finally block unfreezes
                // it on every path, including the early returns.
                form.Freeze(true);
                try
                {
                    string? ret = string.Empty;
                    var data = QualificationManager.GetDeletedFormData(form);
                    if (data.Count > 0)
                    {
                        // A non-empty string from DeleteData is an error message. In that case the
                        // save step below is skipped and the deleted-row data is not cleared.
                        ret = QualificationManager.DeleteData(data);
                        if (!string.IsNullOrEmpty(ret))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ret, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            return;
                        }

                        // This runs only after DeleteData has returned no error.
                        QualificationManager.ClearDeletedData(form);
                    }

                    data = QualificationManager.GetFormData(form);
                    if (data.Count > 0)
                    {
                        ret = QualificationManager.SaveData(data);
                        if (!string.IsNullOrEmpty(ret))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ret, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            SetBubbleEvent(false);
                            return;
                        }

                        // The reload runs only when there was form data and SaveData returned no
                        // error. The matrix is then refilled from the database and an empty row is
                        // added at the end.
                        List<QualificationData>? dbdata = QualificationManager.GetDatabaseData();
                        QualificationManager.LoadData(form, dbdata);
                        QualificationManager.AddEmptyRow(form);
                    }
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        finally
        {
            CoreTools.Memory.ReleaseComObject(form);
        }
    }

    [Log]
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
        return itemEvent.FormTypeEx == "DORBEFEN_QCQual";
    }
}
