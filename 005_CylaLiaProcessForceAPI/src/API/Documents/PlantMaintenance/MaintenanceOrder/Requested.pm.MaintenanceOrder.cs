using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    public partial interface IChecklist
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter (the effective meter's U_PhysicalMICode); not stored.</summary>
        string DS_PhysicalMICode { get; set; }

        /// <summary>The unit of that meter; not stored.</summary>
        string DS_MeterUnit { get; set; }

        /// <summary>The unit of the line's aspect point on its item; not stored.</summary>
        string DS_UoM { get; set; }
    }

    public partial interface IRouteChecklist
    {
        /// <summary>Entry type (R, D) of the line item's effective meter of U_MeterType; not stored.</summary>
        MeterReading.EntryType DS_EntryType { get; set; }

        /// <summary>The item that physically carries that meter; not stored.</summary>
        string DS_PhysicalMICode { get; set; }
    }

    public partial class MaintenanceOrderChecklists
    {
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_MeterUnit { get { return GetLineValue(); } set { SetLineValue(value); } }
        public string DS_UoM { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrderRouteChecklists
    {
        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }
    }

    public partial class MaintenanceOrder
    {
        /// <summary>
        /// Fills the DS_ values of the checklist lines (of the route's checklist lines when
        /// routeChecklists) from the maintainable items they name: the effective meter of the line's
        /// meter type (entry type, unit, physical item) and the unit of its aspect point or aspect.
        /// The current line is kept.
        /// </summary>
        public void UpdateChecklistDataSources(bool routeChecklists = false)
        {
            if (routeChecklists)
            {
                var lines = (MaintenanceOrderRouteChecklists)RouteChecklists;
                int current = lines.CurrentPos;
                for (int line = 0; line < lines.Count; line++)
                {
                    lines.SetCurrentLine(line);
                    string[] meter = GetEffectiveMeter(Token, lines.U_MICode, lines.U_MeterType);
                    lines.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                    lines.DS_PhysicalMICode = meter[2];
                }
                if (current >= 0 && current < lines.Count)
                    lines.SetCurrentLine(current);
                return;
            }
            var checklistLines = (MaintenanceOrderChecklists)Checklists;
            int currentLine = checklistLines.CurrentPos;
            for (int line = 0; line < checklistLines.Count; line++)
            {
                checklistLines.SetCurrentLine(line);
                string[] meter = GetEffectiveMeter(Token, checklistLines.U_MICode, checklistLines.U_MeterType);
                checklistLines.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                checklistLines.DS_MeterUnit = meter[1];
                checklistLines.DS_PhysicalMICode = meter[2];
                checklistLines.DS_UoM = GetAspectPointUoM(checklistLines.U_MICode, checklistLines.U_AspectPointId);
            }
            if (currentLine >= 0 && currentLine < checklistLines.Count)
                checklistLines.SetCurrentLine(currentLine);
        }

        /// <summary>Entry type, unit and physical item of the item's effective meter of the type (DORBEFEN_MIT1); the template's lines read it too.</summary>
        internal static string[] GetEffectiveMeter(string token, string miCode, string meterType)
        {
            var values = new[] { string.Empty, string.Empty, string.Empty };
            if (string.IsNullOrEmpty(miCode) || string.IsNullOrEmpty(meterType))
                return values;
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"U_EntryType\", \"U_MeterUnit\", \"U_PhysicalMICode\" FROM \"@DORBEFEN_MIT1\" WHERE \"Code\" = @p0 AND \"U_EMType\" = @p1", miCode, meterType);
                if (rs.RecordCount > 0)
                {
                    values[0] = Convert.ToString(rs.Fields.Item("U_EntryType").Value);
                    values[1] = Convert.ToString(rs.Fields.Item("U_MeterUnit").Value);
                    values[2] = Convert.ToString(rs.Fields.Item("U_PhysicalMICode").Value);
                }
            }
            return values;
        }

        /// <summary>The unit of the item's aspect point (DORBEFEN_MIT6).</summary>
        private string GetAspectPointUoM(string miCode, string aspectPointId)
        {
            if (string.IsNullOrEmpty(miCode) || string.IsNullOrEmpty(aspectPointId))
                return string.Empty;
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery("SELECT \"U_Uom\" FROM \"@DORBEFEN_MIT6\" WHERE \"Code\" = @p0 AND \"U_AspectPointId\" = @p1", miCode, aspectPointId);
                return rs.RecordCount == 0 ? string.Empty : Convert.ToString(rs.Fields.Item("U_Uom").Value);
            }
        }
    }
}
