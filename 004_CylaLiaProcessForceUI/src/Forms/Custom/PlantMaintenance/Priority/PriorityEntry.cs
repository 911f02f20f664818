/*
 * Holds one priority entry's code, name, sort order, default flag and a second code property, and
 * starts each with an empty, zero or No value.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority
{
    class PriorityEntry
    {
        public String Code { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public API.Enumerators.YesNoType IsDefault { get; set; }
        public String OriginalCode { get; set; }
        /// <summary>
        /// Every string property starts as an empty string, not null.
        /// </summary>
        public PriorityEntry()
        {
            Code = "";
            Name = "";
            Order = 0;
            IsDefault = API.Enumerators.YesNoType.No;
            OriginalCode = "";
        }
    }
}
