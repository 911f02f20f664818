namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    partial class MaintenanceOrderTemplateUITools
    {
        /// <summary>The template form's data tables, by their UIDs.</summary>
        internal enum eDataTables
        {
            Checklist,
        }

        /// <summary>The template form's user data sources, by their UIDs.</summary>
        internal enum eUserDataSources
        {
            TskSelRow,
        }
    }
}
