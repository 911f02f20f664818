/*
 * Plain string holder for a class code, category code and Guid, each starting as an empty string
 * rather than null.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    class ClassEntry
    {
        public string ClassCode { get; set; }
        public string CategoryCode { get; set; }
        public string Guid { get; set; }

        public ClassEntry()
        {
            ClassCode = "";
            CategoryCode = "";
            Guid = "";
        }

    }
}
