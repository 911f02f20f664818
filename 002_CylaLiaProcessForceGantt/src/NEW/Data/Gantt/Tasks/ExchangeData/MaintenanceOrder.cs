/*
 * Describes one maintenance order by document entry and number, the resource codes it occupies,
 * and its start and end times.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class MaintenanceOrder
    {
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public List<string> ResourcesCodes { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
