/*
 * Builds and drives the right-click menu for forms of type DORBEFEN_PMSchedule, adding one static
 * "MaintenanceOrdersReport" entry. Before the menu opens, the handler prepares the menu manager,
 * adds matrix-specific entries when the click lands on one of five listed items, and then
 * finalizes the menu; after the click, the manager handles the follow-up. The entry's enable
 * callback reads the clicked serviced-item row and stores its values in a shared static
 * dictionary. Every path that takes the current form releases that COM object in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    [EnableEvent("DORBEFEN_PMSchedule")]
    [ExtremeLogging]
    class ScheduleContextMenuInitializer : ApplicationRightClickEvent
    {
        private const string MatrixTitle = "DORBEFEN_PMS1";

        /// <summary>
        /// Keyed by "{form.UniqueID}_MaintenanceOrdersReport", so each open form keeps only the row
        /// captured by its latest right-click. Being static, it is shared by all instances and
        /// outlives the forms.
        /// </summary>
        public static Dictionary<string, Tuple<string, string, string, string, int>> PMScheduleData = new Dictionary<string, Tuple<string, string, string, string, int>>();

        private ContextMenuManager _contextMenuManager;

        public ScheduleContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            _contextMenuManager.Add(new ContextMenuItem(
                "MaintenanceOrdersReport",
                "DORBEFEN_MaintainableItem_MaintenanceOrdersReport",
                ContextMenuType.String,
                ContextMenuItemType.Static,
                IsMaintenanceOrdersReportEnabled,
                null), 0);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PMSchedule")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    // Matrix entries are added only for these five item IDs. Clicks on any other
                    // item still get the static entry through the manager.
                    if (eventInfo.ItemUID == MatrixTitle || eventInfo.ItemUID == "DORBEFEN_PMS2" || eventInfo.ItemUID == "DORBEFEN_PMS4" || eventInfo.ItemUID == "CT_PFPMS10" || eventInfo.ItemUID == "CT_PFPMS11")
                    {
                        // The matrix collection is built lazily on the first matching click and
                        // reused after that.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                    }

                    _contextMenuManager.FinalInitializeMenu(form);
                }
                finally
                {
                    // The form is released even if menu building throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_PMSchedule")
            {
                var form = eventInfo.CurrentForm;
                try
                {
                    _contextMenuManager.AfterRightClickEx(form);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Returns true only in an editable mode, on the MatrixTitle matrix, and on a row whose
        /// item code is non-empty and whose U_LineNum is positive. As a side effect it records that
        /// row.
        /// </summary>
        private bool IsMaintenanceOrdersReportEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE)
            {
                return false;
            }

            if (eventInfo.ItemUID != MatrixTitle)
            {
                return false;
            }

            ISchedule udoBean = null;

            // When no document is passed in, one is loaded from the form and handed back through
            // the ref parameter, so the caller receives the loaded object.
            if (udo == null)
            {
                udoBean = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                udoBean.LoadFromForm(form);
                udo = udoBean;
            }
            else
            {
                udoBean = udo as ISchedule;
            }

            // Event rows are 1-based, but ServicedMIs is indexed from 0. For example, Row 3 maps
            // to index 2 and needs at least 3 lines, while Row 0 gives -1 and is rejected.
            var row = eventInfo.Row - 1;
            if (row < 0 || row >= udoBean.ServicedMIs.Count)
            {
                return false;
            }

            udoBean.ServicedMIs.SetCurrentLine(row);
            if (!string.IsNullOrEmpty(udoBean.ServicedMIs.U_MICode) && udoBean.ServicedMIs.U_LineNum > 0)
            {

                var dataTuple = Tuple.Create(udoBean.ServicedMIs.U_MICode,
                    udoBean.ServicedMIs.U_Description,
                    udoBean.ServicedMIs.Code,
                    udoBean.ServicedMIs.U_LineCode,
                    udoBean.ServicedMIs.U_LineNum);
                string key = $"{form.UniqueID}_MaintenanceOrdersReport";

                // The entry is overwritten rather than added again, which avoids a duplicate-key
                // exception on repeated clicks in the same form.
                if (PMScheduleData.ContainsKey(key))
                {
                    PMScheduleData[key] = dataTuple;
                }
                else
                {
                    PMScheduleData.Add(key, dataTuple);
                }

                return true;
            }

            return false;
        }
    }
}
