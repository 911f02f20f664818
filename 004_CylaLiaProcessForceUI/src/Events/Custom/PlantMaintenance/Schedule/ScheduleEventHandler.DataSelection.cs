/*
 * Handles what the route template picker returns on the PM schedule form. The chosen template's
 * code is applied to the template line held in CurrentTemplateRowNo: the schedule document is
 * loaded from the form, that line is filled from the template, the material list fields are
 * cleared and the template picker refilled, and the document is written back to the form. Once
 * past the form check, the selector's shared state is always disposed and the row reset.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    // The template picker's return, moved here from ScheduleEventHandler.ConstructorAndCombo.cs, which stays out of the
    // build (its combo handler needs the schedule's frequency checks and trigger date calculation,
    // which nothing in the repo describes); the picker opens in ScheduleEventHandler.OnChooseFromListBefore.cs.
    partial class ScheduleEventHandler
    {
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Both checks come before the try, so on another form or with no pending selector the
            // cleanup below does not run.
            if (String.IsNullOrEmpty(DataSelectorHolder.FormUid) || ConnectionHolder.Application.Forms.Item(FormUid).TypeEx != "DORBEFEN_PMSchedule")
                return;
            var form = ConnectionHolder.Application.Forms.Item(FormUid);
            try
            {
                form.Freeze(true);
                // Needs a returned first row with fields and a recorded line; only that first
                // row's Code is used.
                if (data.Count > 0 && data[data.Keys[0]].Count > 0 && CurrentTemplateRowNo >= 0)
                {
                    ISchedule udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Schedule);
                    // Taking the form's current values first keeps unsaved edits when the document
                    // is written back below.
                    udo.LoadFromForm(form, true);
                    string Code = data[data.Keys[0]]["Code"].ToString();
                    GetTemplateData(Code, udo, CurrentTemplateRowNo);
                    ClearMaterialListData(form);
                    LoadMaterialTemplates(form, udo);
                    udo.LoadToForm(form);
                    // Update mode marks the form as changed so the change can be saved.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception err)
            {
                ExceptionHandler.RegisterError(err.Message, true, err);
            }
            finally
            {
                form.Freeze(false);
                DataSelectorForm.Dispose();
                DataSelectorHolder.Dispose();
                Memory.ReleaseComObject(form);
                // With -1, a later return with no recorded line applies nothing.
                CurrentTemplateRowNo = -1;
            }
        }
    }
}
