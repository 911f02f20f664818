using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// Access of the PM schedule screen's controls, written from its callers: a meter unit is
    /// chosen only where a meter type is set (the callers clear the unit when the type goes).
    /// </summary>
    internal static class PMScheduleTools
    {
        /// <summary>The header's meter unit is editable only while the schedule has a meter type.</summary>
        internal static void SetControlsAccess(Form form, ISchedule schedule)
        {
            form.Items.Item("MetUnitCmb").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1,
                string.IsNullOrEmpty(schedule.U_MeterType) ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
        }

        /// <summary>On each serviced item row the meter unit cell is editable only while the row has a meter type.</summary>
        internal static void SetAccessToCelservicedMiMatrix(Form form, ISchedule schedule)
        {
            for (int row = 1; row <= schedule.ServicedMIs.Count; row++)
            {
                SetAccessToCelservicedMiMatrix(form, schedule, row);
            }
        }

        /// <summary>The same for one row of the serviced items matrix (1-based).</summary>
        internal static void SetAccessToCelservicedMiMatrix(Form form, ISchedule schedule, int row)
        {
            var matrix = (Matrix)form.Items.Item("DORBEFEN_PMS1").Specific;
            int column = 0;
            while (matrix.Columns.Item(column).UniqueID != "MeterUnit")
            {
                column++;
            }
            if (row > matrix.RowCount || row > schedule.ServicedMIs.Count)
                return;
            schedule.ServicedMIs.SetCurrentLine(row - 1);
            matrix.CommonSetting.SetCellEditable(row, column, !string.IsNullOrEmpty(schedule.ServicedMIs.U_EMType));
        }
    }
}
