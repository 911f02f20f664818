/*
 * Helpers for the vehicle inspection reason form that run form updates between Freeze(true) and
 * Freeze(false). One overload finds the form by its UID. The other acts only on item events from
 * seven named checkbox items: it loads a vehicle inspection reason document from the event's form
 * before freezing it. In both, the finally clause unfreezes the form even if the code inside
 * throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    class VehicleInspectionReasonTools
    {
        internal static void SetCheckBoxes(string FormUID, IVehicleInspectionReason udo)
        {
            // Here the form comes from the shared application connection by UID, not from an event
            // object.
            var form = ConnectionHolder.Application.Forms.Item(FormUID);            
            try
            {
                form.Freeze(true);
            }
            finally
            {                
                form.Freeze(false);
            }
            
        }

        internal static void SetCheckBoxes(string FormUID, PItemEvent itemEvent)
        {
            // Events from any other item fall through, and the method returns without creating a
            // document or touching the form.
            if (itemEvent.ItemUID == "PeInsCbx"
                || itemEvent.ItemUID == "PgInsCbx"
                || itemEvent.ItemUID == "TempCbx"
                || itemEvent.ItemUID == "ChSpCbx"
                || itemEvent.ItemUID == "OdInsCbx"
                || itemEvent.ItemUID == "SpPrCbx"
                || itemEvent.ItemUID == "RubbCbx")
            {
                var form = itemEvent.CurrentForm;
                // A fresh document created with an empty key and filled from the form, so it
                // matches what the form shows at the time of the click.
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspectionReason);
                udo.LoadFromForm(form);
                try
                {
                    form.Freeze(true);
                }
                finally
                {
                    // Without this in finally, an exception inside would leave the form frozen and
                    // not redrawn.
                    form.Freeze(false);
                }
                return;
                
            }
        }
    }
}
