using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbouiCOM;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateEventHandler
    {
        /// <summary>Empties the route's selected template line and its material list fields (as the order screen's handler does).</summary>
        internal static void ClearMaterialListDataSources(Form form)
        {
            var userDataSources = form.DataSources.UserDataSources;
            foreach (var uid in new[] { "RTempMO", "RMLCode", "RMLDesc", "RMLClass" })
            {
                var uds = userDataSources.Item(uid);
                uds.ValueEx = "";
                Memory.ReleaseComObject(uds);
            }
        }

        /// <summary>Empties the route's tasks, checklist, materials and tools of the selected template line.</summary>
        internal static void ClearCurrentTablesAndMatrixes(Form form)
        {
            ClearDataTable(form, "RouteTasks", "RouteTasks");
            ClearDataTable(form, "RouteCheck", "RouteCheck");
            ClearDataTable(form, "CurrMat", "CurrMat");
            ClearDataTable(form, "CurrTools", "CurrTools");
        }

        internal static void ClearDataTable(Form form, string dataTableId, string matrixId)
        {
            Schedule.ScheduleEventHandler.ClearDataTable(form, dataTableId, matrixId);
        }

        /// <summary>Fills the route template picker with the route's template lines (key: the line number, which RTempMO holds).</summary>
        internal static void LoadMaterialTemplatesComboValues(Form form, IMaintenanceOrderTemplate udo)
        {
            var item = form.Items.Item("RTempMoCmb");
            var validValues = ((ComboBox)item.Specific).ValidValues;
            try
            {
                for (int i = validValues.Count - 1; i >= 0; i--)
                    validValues.Remove(i, BoSearchKey.psk_Index);

                foreach (var line in udo.RouteTemplates)
                {
                    if (string.IsNullOrEmpty(line.U_TemplateCode))
                        continue;
                    validValues.Add(line.U_LineNum.ToString(), line.U_TemplateCode);
                }
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(item);
            }
        }
    }
}
