using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate
{
    public partial interface IMaintenanceOrderTemplateChecklists
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter (the effective meter's U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial interface IMaintenanceOrderTemplateRouteChecklists
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter; not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class Checklist
    {
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class RouteChecklist
    {
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrderTemplate
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines (of the route's checklist lines when
        /// routeChecklists) from the effective meter of the line's meter type on the line's
        /// maintainable item (entry type, physical item). The current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources(bool routeChecklists = false)
        {
            if (routeChecklists)
            {
                int currentRoute = this.routeChecklists.CurrentPos;
                for (int line = 0; line < this.routeChecklists.Count; line++)
                {
                    this.routeChecklists.SetCurrentLine(line);
                    string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, this.routeChecklists.U_MICode, this.routeChecklists.U_MeterType);
                    this.routeChecklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                    this.routeChecklists.DS_PhysicalMICode = meter[2];
                }
                if (currentRoute >= 0 && currentRoute < this.routeChecklists.Count)
                    this.routeChecklists.SetCurrentLine(currentRoute);
                return;
            }
            int current = checklists.CurrentPos;
            for (int line = 0; line < checklists.Count; line++)
            {
                checklists.SetCurrentLine(line);
                string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, checklists.U_MICode, checklists.U_MeterType);
                checklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                checklists.DS_PhysicalMICode = meter[2];
            }
            if (current >= 0 && current < checklists.Count)
                checklists.SetCurrentLine(current);
        }
    }
}
