/*
 * Handles item events on the task form: an item press goes to ChangeFolder, and a double-click on
 * the Path column of the attachments matrix runs in two phases that share the static
 * TaskForm.IsFileDialogDisplayed flag. The before phase either joins the row's directory and file
 * name into the Path cell or, when the path is empty, sets the flag. The after phase then splits a
 * full path back into directory and file name. Both phases reload the task from the form and write
 * it back, and each handler releases the COM form object in a finally block.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using System.IO;

    using SAPbouiCOM;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events;

    [EnableEvent("DORBEFEN_Task")]
    internal class TaskEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                ChangeFolder(form, itemEvent.ItemUID);
            }
            finally
            {
                // Releases the form's COM reference even when ChangeFolder throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if ((itemEvent.ItemUID == "DORBEFEN_TSK4") && (itemEvent.ColUID == "Path"))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while fields are rewritten; the finally
                    // block always unfreezes it.
                    form.Freeze(true);
                    ITask obj = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                    (obj as UIUDOBean).LoadFromForm(form);
                    obj.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(obj.Attachments.U_Path))
                    {
                        // For example, directory C:\Docs and file a.pdf give C:\Docs\a.pdf in the
                        // Path cell.
                        obj.Attachments.U_Path = Path.Combine(obj.Attachments.U_Path, obj.Attachments.U_FileName);
                        (obj as UIUDOBean).LoadToForm(form);
                    }
                    else
                    {
                        // An empty path marks this double-click, so the after phase treats the
                        // Path cell as a newly chosen full path.
                        TaskForm.IsFileDialogDisplayed = true;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if ((itemEvent.ItemUID == "DORBEFEN_TSK4") && (itemEvent.ColUID == "Path"))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITask obj = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                    (obj as UIUDOBean).LoadFromForm(form);
                    if (TaskForm.IsFileDialogDisplayed)
                    {
                        // The flag is cleared first so the next double-click is not mistaken for a
                        // new selection.
                        TaskForm.IsFileDialogDisplayed = false;
                        obj.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(obj.Attachments.U_Path))
                        {
                            var path = obj.Attachments.U_Path;
                            // For example, C:\Docs\a.pdf is split into the directory C:\Docs and
                            // the file name a.pdf, and today's date is stamped on the line.
                            obj.Attachments.U_Path = Path.GetDirectoryName(path);
                            obj.Attachments.U_AttDate = DateTime.Today;
                            obj.Attachments.U_FileName = Path.GetFileName(path);
                            // The form is moved into update mode so the edit counts as a change,
                            // but add mode is left as it is.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                    }
                    else
                    {
                        obj.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // Reverses the before phase's join, turning C:\Docs\a.pdf back into
                        // C:\Docs.
                        obj.Attachments.U_Path = Path.GetDirectoryName(obj.Attachments.U_Path);
                    }
                    (obj as UIUDOBean).LoadToForm(form);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
