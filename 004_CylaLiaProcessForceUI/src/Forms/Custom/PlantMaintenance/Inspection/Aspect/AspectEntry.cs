/*
 * Plain mutable record of one entry's codes, description, meter unit and yes/no flags, with no
 * logic beyond default values.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect
{
    internal class AspectEntry
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public TimeDependencyType TimeDependency { get; set; }

        public string ClassCode { get; set; }

        public string MeterUnit { get; set; }

        public string MeterUnitName { get; set; }

        public YesNoType OutOfService { get; set; }

        public YesNoType RandomResult { get; set; }
        public string OriginalCode { get; set; }

        /// <summary>
        /// Sets every string to empty rather than null, so any text field can be read or compared
        /// right after construction; time dependency starts as Independent and both flags as No.
        /// </summary>
        public AspectEntry()
        {
            this.Code = "";
            this.Description = "";
            this.TimeDependency = TimeDependencyType.Independent;
            this.ClassCode = "";
            this.MeterUnit = "";
            this.MeterUnitName = "";
            this.OutOfService = YesNoType.No;
            this.RandomResult = YesNoType.No;
            this.OriginalCode = "";
        }
    }
}
