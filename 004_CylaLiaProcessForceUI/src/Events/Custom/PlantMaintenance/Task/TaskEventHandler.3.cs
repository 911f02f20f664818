/*
 * Handles choose-from-list selections on the task form. When the user picks a record, the form is
 * loaded into a task document object. The chosen code, or for checkpoints many fields of the
 * chosen record, is written into the task header or the current checklist line. The object is then
 * pushed back to the form, and the form moves from OK to update mode so the change can be saved.
 * The form stays frozen while it changes, and the COM objects taken from the event are released in
 * nested finally blocks: rows first, then the selection, the event and the form.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a lookup list closes. Only row 0 of the selection is read, so if several
        /// records were chosen, all but the first are ignored.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEv = itemEvent.CFL_Event;
            var sObjs = cflEv.SelectedObjects;
            try
            {
                // Nothing is done in find mode, where the form holds search criteria rather than a
                // document being edited. Nothing is done either when SelectedObjects is null, as
                // it is when the user cancels the list.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && sObjs != null)
                {
                    var rows = sObjs.Rows;
                    try
                    {
                        if (rows.Count != 0)
                        {
                            try
                            {
                                // Freezing batches the form updates below into one redraw. The
                                // matching unfreeze is in a finally block, so the form never stays
                                // frozen after an exception.
                                form.Freeze(true);
                                ITask task;
                                // The document is created empty and then filled from the form, so
                                // every change starts from what is on screen, including edits that
                                // are not yet saved.
                                task = (ITask)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                    ObjectTypes.Task);
                                (task as UIUDOBean).LoadFromForm(form);
                                // The list UID decides which field is set. Any other UID matches
                                // no case and leaves the form and its mode untouched.
                                switch (cflEv.ChooseFromListUID)
                                {
                                    case "CFLClasses":
                                        var @class = sObjs.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(@class))
                                        {
                                            // The value goes into the task header and is pushed to
                                            // the form right away. An empty code is ignored, so
                                            // the previous value stays.
                                            task.U_Class = @class;
                                            (task as UIUDOBean).LoadToForm(form);
                                            // Only OK mode is moved to update mode, which marks
                                            // the document as changed so it can be saved. Add mode
                                            // is left as it is.
                                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    case "CFLTrades":
                                        var trade = sObjs.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(trade))
                                        {
                                            task.U_Trade = trade;
                                            (task as UIUDOBean).LoadToForm(form);
                                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    case "CFLCheckpoints":
                                        var checkCode = sObjs.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(checkCode))
                                        {
                                            // Values are read from the chosen checkpoint record as
                                            // strings and converted further down before they are
                                            // stored on the line.
                                            var checkScope = sObjs.GetValue("U_CheckScope", 0).ToString();
                                            var checkType = sObjs.GetValue("U_Type", 0).ToString();
                                            var checkRequired = sObjs.GetValue("U_RequiredEntry", 0).ToString();
                                            sObjs.GetValue("U_Done", 0).ToString();
                                            var meterType = sObjs.GetValue("U_MeterType", 0).ToString();
                                            var followUp = sObjs.GetValue("U_FollowUp", 0).ToString();
                                            var miCode = sObjs.GetValue("U_MICode", 0).ToString();
                                            var aspect = sObjs.GetValue("U_Aspect", 0).ToString();
                                            var aspectDescr = sObjs.GetValue("U_AspectDescription", 0).ToString();
                                            var pointType = sObjs.GetValue("U_PointType", 0).ToString();
                                            var pointTypeDescr = sObjs.GetValue("U_PointTypeDescription", 0).ToString();
                                            var templateMain = sObjs.GetValue("U_TemplateMainOrder", 0).ToString();
                                            var mainStatus = sObjs.GetValue("U_MainOrderStatus", 0).ToString();
                                            var mainPriority = sObjs.GetValue("U_MainOrderPriority", 0).ToString();
                                            ((IUDOChildBean)task.Checklists).SetCurrentLine(itemEvent.Row - 1);
                                            // The new sequence is the highest sequence across the
                                            // checklist lines plus 10. For example, lines numbered
                                            // 10, 20 and 30 give 40.
                                            task.Checklists.U_Sequence = task.Checklists.Select(x => x.U_Sequence).Max() + 10;
                                            task.Checklists.U_CheckCode = checkCode;
                                            task.Checklists.U_CheckScope = checkScope;
                                            // The checkpoint type and, below, the main order
                                            // status and priority are stored as converted values,
                                            // not as raw strings.
                                            task.Checklists.U_Type = CheckpointTypeConverter.Convert(checkType);
                                            // Only the exact string "Y" becomes Yes. Anything
                                            // else, including an empty value, becomes No. The
                                            // follow-up flag uses the same rule.
                                            task.Checklists.U_RequiredEntry = checkRequired == "Y" ? YesNoType.Yes : YesNoType.No;
                                            task.Checklists.U_MeterType = meterType;
                                            task.Checklists.U_MICode = miCode;
                                            task.Checklists.U_Aspect = aspect;
                                            task.Checklists.U_AspectDescription = aspectDescr;
                                            task.Checklists.U_PointType = pointType;
                                            task.Checklists.U_PointTypeDescription = pointTypeDescr;
                                            task.Checklists.U_FollowUp = followUp == "Y" ? YesNoType.Yes : YesNoType.No;
                                            task.Checklists.U_TemplateMainOrder = templateMain;
                                            task.Checklists.U_MainOrderStatus =
                                                MaintenanceOrderStatusConverter.Convert(mainStatus);
                                            task.Checklists.U_MainOrderPriority =
                                                MaintenanceOrderPriorityConverter.Convert(mainPriority);
                                            // The line is stamped with the user signature of the
                                            // current company connection and with today's date,
                                            // which carries no time of day.
                                            task.Checklists.U_UpdatedBy = CylaLia.Core.Connection.ConnectionHolder.GetCompany("")
                                                .UserSignature.ToString();
                                            task.Checklists.U_UpdateDate = System.DateTime.Today;
                                            (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();
                                            (task as UIUDOBean).LoadToForm(form);
                                            // Column access on the checkpoint matrix is recomputed
                                            // from the updated task after the form reload. A new
                                            // checkpoint can carry different values for the fields
                                            // that this depends on.
                                            Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form,
                                                task);

                                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    case "CFLMeterTypes":
                                        var meterTypeCode = sObjs.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(meterTypeCode))
                                        {
                                            ((IUDOChildBean)task.Checklists).SetCurrentLine(itemEvent.Row - 1);
                                            // Only the meter type of the current line changes. The
                                            // line's other fields, its sequence and its update
                                            // stamp are left as they were.
                                            task.Checklists.U_MeterType = meterTypeCode;
                                            (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();
                                            (task as UIUDOBean).LoadToForm(form);
                                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                    case "CFLMICodes":
                                        var mitemCode = sObjs.GetValue("Code", 0).ToString();
                                        if (!string.IsNullOrEmpty(mitemCode))
                                        {
                                            ((IUDOChildBean)task.Checklists).SetCurrentLine(itemEvent.Row - 1);
                                            // Only the code of the current line is replaced. The
                                            // same rules about row index, empty codes and mode
                                            // apply as for meter types.
                                            task.Checklists.U_MICode = mitemCode;
                                            (task as API.Documents.PlantMaintenance.Task.Task).UpdateChecklistDataSources();
                                            (task as UIUDOBean).LoadToForm(form);
                                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                        }

                                        break;
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                        }
                    }
                    finally
                    {
                        // The rows collection is released in its own finally block, so it is freed
                        // even when the switch throws. The outer finally cannot reach it, because
                        // rows is scoped inside the guard.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    }
                }
            }
            finally
            {
                // These releases run on every path, including find mode, a cancelled list and an
                // exception.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sObjs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEv);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
