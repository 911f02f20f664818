/*
 * Handles context-menu clicks on a plant-maintenance schedule form once they have happened. It can
 * duplicate the schedule, open a maintenance-orders report from data stored by
 * ScheduleContextMenuInitializer, or add and delete matrix rows through MatrixContextMenuManager.
 * Both switches are evaluated for every click, so one menu UID can match a case in each. The form
 * COM object is released in finally, whichever branch ran.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{

    [EnableEvent("DORBEFEN_PMSchedule")]
    internal class ScheduleContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only defers to the base handler; nothing schedule-specific happens before the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var _form = menuEvent.CurrentForm;
            try
            {
                switch (menuEvent.MenuUID)
                {
                    case "Duplicate":
                        Duplicate(_form);
                        break;
                    case "MaintenanceOrdersReport":
                        // The key joins the form's unique ID and the menu UID, e.g. form "F_12"
                        // gives "F_12_MaintenanceOrdersReport". If the dictionary is null or has
                        // no such key, the click does nothing.
                        var key = string.Format("{0}_{1}", _form.UniqueID, menuEvent.MenuUID);
                        if (ScheduleContextMenuInitializer.PMScheduleData != null && ScheduleContextMenuInitializer.PMScheduleData.ContainsKey(key))
                        {
                            var _pmScheduleInfo = ScheduleContextMenuInitializer.PMScheduleData[key];
                            PlantMaintenanceTools.MaintenanceOrdersReport(_pmScheduleInfo.Item1, _pmScheduleInfo.Item2, _pmScheduleInfo.Item3, _pmScheduleInfo.Item4, _pmScheduleInfo.Item5);
                        }
                        break;
                }

                // Matrix add and delete each get a fresh schedule document, and the context menu
                // is disposed afterwards.
                switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Duplicate:
                        MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.enPMSchedule));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.enPMSchedule));
                        MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                        break;
                }
            }
            finally
            {
                // Runs even when a branch throws, so _form must not be used after this point.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_form);
            }
        }

        private static void Duplicate(Form form)
        {
            try
            {
                form.Freeze(true);
                // The current form values are loaded into a new document before menu "1282" is
                // activated, so they are captured as the form stood. The form is set to OK mode
                // before the activation, and LoadToFormWithDuplicate then writes the captured
                // values back.
                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.enPMSchedule);
                (doc as UIUDOBean).LoadFromForm(form, true);
                form.Mode = BoFormMode.fm_OK_MODE;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1282").Activate();
                (doc as UIUDOBean).LoadToFormWithDuplicate(form);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when a step fails.
                form.Freeze(false);
            }
        }
    }
}
