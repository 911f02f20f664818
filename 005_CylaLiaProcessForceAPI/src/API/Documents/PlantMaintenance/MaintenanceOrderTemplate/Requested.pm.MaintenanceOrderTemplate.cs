using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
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
        private readonly Dictionary<string, string> formValues = new Dictionary<string, string>();

        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }

        private string GetLineValue([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            string value;
            return line >= 0 && line < Count && ((Checklist)Childs[line]).formValues.TryGetValue(property, out value) ? value : string.Empty;
        }

        private void SetLineValue(string value, [System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            if (line >= 0 && line < Count)
            {
                ((Checklist)Childs[line]).formValues[property] = value ?? string.Empty;
            }
        }
    }

    public partial class RouteChecklist
    {
        private readonly Dictionary<string, string> formValues = new Dictionary<string, string>();

        public MeterReading.EntryType DS_EntryType { get { return MeterReading.EntryTypeConverter.Convert(GetLineValue()); } set { SetLineValue(MeterReading.EntryTypeConverter.Convert(value)); } }
        public string DS_PhysicalMICode { get { return GetLineValue(); } set { SetLineValue(value); } }

        private string GetLineValue([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            string value;
            return line >= 0 && line < Count && ((RouteChecklist)Childs[line]).formValues.TryGetValue(property, out value) ? value : string.Empty;
        }

        private void SetLineValue(string value, [System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            int line = CurrentPos;
            if (line >= 0 && line < Count)
            {
                ((RouteChecklist)Childs[line]).formValues[property] = value ?? string.Empty;
            }
        }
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
                    string[] meter = GetEffectiveMeter(this.routeChecklists.U_MICode, this.routeChecklists.U_MeterType);
                    this.routeChecklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                    this.routeChecklists.DS_PhysicalMICode = meter[1];
                }
                if (currentRoute >= 0 && currentRoute < this.routeChecklists.Count)
                    this.routeChecklists.SetCurrentLine(currentRoute);
                return;
            }
            int current = checklists.CurrentPos;
            for (int line = 0; line < checklists.Count; line++)
            {
                checklists.SetCurrentLine(line);
                string[] meter = GetEffectiveMeter(checklists.U_MICode, checklists.U_MeterType);
                checklists.DS_EntryType = MeterReading.EntryTypeConverter.Convert(meter[0]);
                checklists.DS_PhysicalMICode = meter[1];
            }
            if (current >= 0 && current < checklists.Count)
                checklists.SetCurrentLine(current);
        }

        /// <summary>Entry type and physical item of the item's effective meter of the type (DORBEFEN_MIT1).</summary>
        private string[] GetEffectiveMeter(string miCode, string meterType)
        {
            var values = new[] { string.Empty, string.Empty };
            if (string.IsNullOrEmpty(miCode) || string.IsNullOrEmpty(meterType))
                return values;
            using (var rs = new CTRecordset(Token))
            {
                rs.DoQuery("SELECT \"U_EntryType\", \"U_PhysicalMICode\" FROM \"@DORBEFEN_MIT1\" WHERE \"Code\" = @p0 AND \"U_EMType\" = @p1", miCode, meterType);
                if (rs.RecordCount > 0)
                {
                    values[0] = Convert.ToString(rs.Fields.Item("U_EntryType").Value);
                    values[1] = Convert.ToString(rs.Fields.Item("U_PhysicalMICode").Value);
                }
            }
            return values;
        }
    }
}
