/*
 * Plain data holder for a finding, with code, description, general flag, original code, Guid and a
 * list of ClassEntry items.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    class FindingEntry
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public bool General { get; set; }
        public string OriginalCode { get; set; }
        public string Guid { get; set; }
        public List<ClassEntry> Classes { get; set; }

        public FindingEntry()
        {
            Code = "";
            Description = "";
            General = false;
            OriginalCode = "";
            Guid = "";
            // Starts as an empty list with capacity one, so callers can add entries without
            // checking for null.
            Classes = new List<ClassEntry>(1);
        }
    }
}
