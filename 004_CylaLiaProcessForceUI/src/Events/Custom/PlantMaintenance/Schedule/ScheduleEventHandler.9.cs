/*
 * Handles double-clicks on the Path column of the attachment matrix CT_PFPMS11 by rewriting that
 * row's attachment fields before and after the double-click itself is processed. Before, a row
 * with a stored folder gets folder and file name joined into the Path cell; a row with an empty
 * path instead raises the static ScheduleForm.IsFileDialogDisplayed flag. After, that flag decides
 * whether the Path cell is split into folder, file name and today's date, or just cut back to its
 * folder. Each handler copies the whole document from the form into a UDO bean and back.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Schedule;
using System.IO;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;

    [EnableEvent("DORBEFEN_PMSchedule")]

    class ScheduleEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CT_PFPMS11" && itemEvent.ColUID == "Path")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ISchedule doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PlantMaintenanceScheduling);
                        (doc as UIUDOBean).LoadFromForm(form);
                        doc.Attachments.SetCurrentLine(itemEvent.Row-1);
                        if (!string.IsNullOrEmpty(doc.Attachments.U_Path))
                        {
                            // Example: folder C:\Docs and file a.pdf give C:\Docs\a.pdf in the
                            // Path cell; OnDoubleClickAfter later cuts this back to C:\Docs.
                            doc.Attachments.U_Path = Path.Combine(doc.Attachments.U_Path, doc.Attachments.U_FileName);
                            (doc as UIUDOBean).LoadToForm(form);
                        }
                        else
                        {
                            // This flag is the only state shared with OnDoubleClickAfter, so the
                            // Before handler must run first for the After handler to know the row
                            // started with an empty path.
                            ScheduleForm.IsFileDialogDisplayed = true;
                        }
                    }
                    finally
                    {
                        // Runs even when loading fails, so the form is not left frozen and the COM
                        // reference is released.
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CT_PFPMS11" && itemEvent.ColUID == "Path")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ISchedule doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PlantMaintenanceScheduling);
                        (doc as UIUDOBean).LoadFromForm(form);
                        if (ScheduleForm.IsFileDialogDisplayed)
                        {
                            // Cleared at once so the next double-click is not treated as a file
                            // selection.
                            ScheduleForm.IsFileDialogDisplayed = false;
                            doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(doc.Attachments.U_Path))
                            {
                                var path = doc.Attachments.U_Path;
                                // Splits the full path, e.g. C:\Docs\a.pdf becomes folder C:\Docs
                                // and file name a.pdf.
                                doc.Attachments.U_Path = System.IO.Path.GetDirectoryName(path);
                                doc.Attachments.U_AttDate = DateTime.Today;
                                doc.Attachments.U_FileName = System.IO.Path.GetFileName(path);
                                // A record still being added keeps add mode; only an existing
                                // record is switched to update mode so the change can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        else
                        {
                            doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            // Reverses the join made in OnDoubleClickBefore, leaving only the
                            // folder in the Path cell.
                            doc.Attachments.U_Path = Path.GetDirectoryName(doc.Attachments.U_Path);
                        }
                        (doc as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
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
