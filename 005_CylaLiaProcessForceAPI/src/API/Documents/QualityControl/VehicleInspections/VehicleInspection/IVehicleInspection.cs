using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents._Quality_Control_._VehicleInspections_.VehicleInspectionReason;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection
{
    /// <summary>
    /// Vehicle inspection of a goods receipt (UDO DORBEFEN_VehInsp, document table DORBEFEN_OCVI):
    /// the receipt it belongs to (U_ObjType, U_GRCode) and the checks of the vehicle.
    /// </summary>
    public interface IVehicleInspection : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_Status { get; set; }
        DateTime? U_Created { get; set; }
        string U_GRCode { get; set; }
        string U_ObjType { get; set; }

        /// <summary>Takes the default series of the document for the current user.</summary>
        void SetDefaultSeries();

        /// <summary>Every vehicle inspection reason with the checks it may be given for.</summary>
        List<VehicleInspectionReasonSimple> GetAllVehicleInspectionReasons();
    }
}
