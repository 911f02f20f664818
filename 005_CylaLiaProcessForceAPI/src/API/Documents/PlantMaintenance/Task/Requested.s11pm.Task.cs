namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task
{
    public partial interface IChecklist
    {
        /// <summary>The item that physically carries the line item's effective meter of U_MeterType (its U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class Checklist
    {
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class Task
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines from the effective meter of the line's meter
        /// type on the line's maintainable item (as the maintenance order template's lines). The
        /// current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources()
        {
            int current = checklists.CurrentPos;
            for (int line = 0; line < checklists.Count; line++)
            {
                checklists.SetCurrentLine(line);
                string[] meter = MaintenanceOrder.MaintenanceOrder.GetEffectiveMeter(Token, checklists.U_MICode, checklists.U_MeterType);
                checklists.DS_PhysicalMICode = meter[2];
            }
            if (current >= 0 && current < checklists.Count)
                checklists.SetCurrentLine(current);
        }
    }
}
