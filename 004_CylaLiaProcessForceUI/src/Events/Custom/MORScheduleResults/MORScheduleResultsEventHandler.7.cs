/*
 * Switches a schedule-results form between its schedule pane and its resource-load pane when one
 * of the two tab items is clicked. The load pane is filled from a model stored per form in
 * FormDataHolder under the form's unique ID. Pane changes run between Freeze(true) and
 * Freeze(false), and any exception unfreezes the form and shows its message on the status bar.
 */
using System;
using SAPbobsCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using Unit = CylaLia.ProcessForce.Models.Unit;
using ICompany = CylaLia.Core.DI.Database.ICompany;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Generic;
using CylaLia.Core.Linq;
using CylaLia.CRP.UI;
using CylaLia.ProcessForce.Packages.CapacityTool;
using CylaLia.ProcessForce.Helpers;
using CylaLia.ProcessForce.Tools.DocumentExtensions;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.CapacityCalendarControl.Gadget;
using Attributes = CylaLia.Core.UI.Attributes.Attributes;
using CylaLia.ProcessForce.Models.Structures;
using System.Dynamic;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "schTab")
                {
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                if (itemEvent.ItemUID == "rscLoadTab")
                {
                    form.Freeze(true);
                    form.PaneLevel = 2;
                    ScheduleResultModel scheduleResultModel = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "Model");
                    // The load report model is created on the first visit to this tab and kept on
                    // the shared model for later visits.
                    if (scheduleResultModel.loadReportModel == null)
                    {
                        scheduleResultModel.loadReportModel = new LoadReportModel();
                    }
                    // Refilled from the scheduling results on every visit, so the pane reflects
                    // the current results.
                    scheduleResultModel.loadReportModel.LoadResourcesFromSchedulingModel(scheduleResultModel.Results.Results);
                    scheduleResultModel.loadReportModel.LoadDataToForm(itemEvent.CurrentForm);
                    // Skipped when a step above throws; the catch below then unfreezes the form.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Runs on every path, including clicks on other items, releasing the form's COM
                // reference.
                Memory.ReleaseComObject(form);
            }
        }
    }
}
