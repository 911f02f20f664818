/*
 * Drives the Qualification form's matrix "DataMtx" through QualificationManager. When item "1" is
 * pressed in Update mode, the handler first deletes the entries collected for deletion and then
 * saves the remaining entries. After a save it reloads the matrix from the database and adds an
 * empty row. Any failure is shown on the status bar and cancels the press. Choosing a class from
 * "CFL_QFClass" writes its Code into the row's Class cell. A link press in that column opens the
 * "DORBEFEN_Class" form. HandleEvent limits every handler here to form type "DORBEFEN_Qualifctn".
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Base;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Core.Authorization;
using CylaLia.ProcessForce.UI.Forms.Custom.Containers;
using Application = SAPbouiCOM.Framework.Application;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.Connection;
using ItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.ProcessForce.CustomFields;
using FormMode = SAPbouiCOM.BoFormMode;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Core.Models;
using CylaLia.ProcessForce.Core.Repository;
using CylaLia.ProcessForce.Core.Inferastructure.Managers;
using System.Collections.Generic;
using CylaLia.Core.UI.Forms;

[EnableEvent("DORBEFEN_Qualifctn")]
class QualificationEventHandler : ApplicationItemEvent
{
    public override void OnItemPressedBefore(string FormUID, ref ItemEvent itemEvent)
    {
        Form _manager = itemEvent.CurrentForm;
        try
        {
            switch (itemEvent.ItemUID)
            {
                case "1":
                    // In any other mode the press passes through untouched.
                    if (_manager.Mode == FormMode.fm_UPDATE_MODE)
                    {
                        _manager.Freeze(true);
                        try
                        {
                            string message = "";
                            //1. Delete
                            List<QualificationEntry> deletedQualificationList = QualificationManager.GetDeletedFormData(_manager);
                            // ClearDeletedData runs only when DeleteData returned no message, so
                            // after a failed deletion the pending entries stay on the form for the
                            // next press.
                            if (deletedQualificationList.Count > 0)
                            {
                                message = QualificationManager.DeleteData(deletedQualificationList);

                                if (!String.IsNullOrEmpty(message))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    // Cancelling the press keeps the form in Update mode with the
                                    // user's data, so the user can correct it and press again.
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                QualificationManager.ClearDeletedData(_manager);
                            }

                            //2. Add/Update
                            List<QualificationEntry> qualificationList = QualificationManager.GetFormData(_manager);
                            if (qualificationList.Count > 0)
                            {
                                message = QualificationManager.SaveData(qualificationList);

                                if (!String.IsNullOrEmpty(message))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                // After a successful save, the matrix is rebuilt from the database
                                // and a blank row is appended for new input. When GetFormData
                                // returns nothing, the matrix is left as it is.
                                var qualifications = QualificationManager.GetDatabaseData();
                                QualificationManager.LoadData(_manager, qualifications);
                                QualificationManager.AddEmptyRow(_manager);
                            }

                        }
                        catch (Exception e)
                        {
                            // Exceptions from either step are shown on the status bar and also
                            // cancel the press. The finally block still unfreezes the form.
                            ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            this.SetBubbleEvent(false);
                        }
                        finally
                        {
                            _manager.Freeze(false);
                        }
                    }
                    break;
            }

        }
        finally
        {
            Memory.ReleaseComObject(_manager);
        }
    }

    public override void OnChooseFromListAfter(string FormUID, ref ItemEvent itemEvent)
    {
        Form _manager = itemEvent.CurrentForm;
        ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
        DataTable cflResult = chooseFromListEvent.SelectedObjects; // To get the datatable
        try
        {
            // No value is written in Find mode, or when the selection is null or has no rows. The
            // outer finally blocks release the objects on each of these returns.
            if (_manager.Mode == FormMode.fm_FIND_MODE)
                return;
            if (cflResult == null)
                return;
            DataRows rows = cflResult.Rows;
            try
            {
                if (rows.Count == 0)
                    return;
                try
                {
                    _manager.Freeze(true);
                    switch (chooseFromListEvent.ChooseFromListUID)
                    {
                        case "CFL_QFClass":
                            {
                                // Only the first selected row is used, and an empty Code leaves
                                // the cell unchanged.
                                var code = cflResult.GetValue("Code", 0).ToString();
                                if (String.IsNullOrEmpty(code))
                                    return;
                                var eItem = _manager.Items.Item("DataMtx");
                                Matrix mtx = eItem.Specific as Matrix;
                                var cols = mtx.Columns;
                                var value = cols.Item("Class");
                                var cells = value.Cells;
                                // itemEvent.Row is the matrix row whose Class cell opened the
                                // list.
                                var cell = cells.Item(itemEvent.Row);
                                EditText item = cell.Specific as EditText;
                                // A failure while setting the value is swallowed, so the objects
                                // are still released and the mode change below still runs.
                                try
                                {
                                    item.Value = code;
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(cell);
                                    Memory.ReleaseComObject(cells);
                                    Memory.ReleaseComObject(value);
                                    Memory.ReleaseComObject(cols);
                                    Memory.ReleaseComObject(mtx);
                                    Memory.ReleaseComObject(eItem);
                                }
                                // Switching from OK to Update mode makes the save branch of
                                // OnItemPressedBefore run on the next press of item "1".
                                if (_manager.Mode == FormMode.fm_OK_MODE)
                                {
                                    _manager.Mode = FormMode.fm_UPDATE_MODE;
                                }

                                break;
                            }
                        default:
                            break;
                    }
                }
                finally
                {
                    _manager.Freeze(false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }
        finally
        {
            Memory.ReleaseComObject(cflResult);
            Memory.ReleaseComObject(chooseFromListEvent);
            Memory.ReleaseComObject(_manager);
        }
    }

    public override void OnMatrixLinkPressedBefore(string FormUID, ref ItemEvent itemEvent)
    {
        Form _manager = itemEvent.CurrentForm;
        try
        {
            // Only the link arrow in the Class column of "DataMtx" is intercepted. Other link
            // presses keep their default behaviour.
            if (itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Class")
            {
                try
                {
                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                }
                finally
                {
                    // Done in finally, so the default link action is cancelled even if loading the
                    // Class form throws.
                    SetBubbleEvent(false);
                }
            }
        }
        finally
        {
            Memory.ReleaseComObject(_manager);
        }
    }

    /// <summary>
    /// Returns true only for form type "DORBEFEN_Qualifctn", so forms of any other type are not
    /// handled here.
    /// </summary>
    public override bool HandleEvent(ref ItemEvent itemEvent)
    {
        return itemEvent.FormTypeEx == "DORBEFEN_Qualifctn";
    }
}
