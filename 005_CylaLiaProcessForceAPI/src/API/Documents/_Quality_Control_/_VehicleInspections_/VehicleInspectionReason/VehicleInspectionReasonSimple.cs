namespace CylaLia.ProcessForce.API.Documents._Quality_Control_._VehicleInspections_.VehicleInspectionReason
{
    /// <summary>A vehicle inspection reason as the inspection screen lists it: its code, name and the checks it is for.</summary>
    public class VehicleInspectionReasonSimple
    {
        public string RsnCode { get; set; }
        public string RsnName { get; set; }
        public bool ChemicalCheck { get; set; }
        public bool RubbishCheck { get; set; }
        public bool SpoledCheck { get; set; }
        public bool OdorCheck { get; set; }
        public bool PestCheck { get; set; }
        public bool PcgCheck { get; set; }
        public bool TempCheck { get; set; }
    }
}
