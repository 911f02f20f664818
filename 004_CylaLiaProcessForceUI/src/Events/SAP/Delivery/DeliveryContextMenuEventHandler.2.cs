/*
 * Creates a vehicle inspection from a delivery when its context menu entry is clicked on form type
 * "140". The handler reads the document date and number from the header data source and opens a
 * new inspection form. It then loads an inspection document from that form, sets the delivery's
 * number, object type, creation date and default series, and writes it back so the form shows
 * them.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Other menu clicks pass through untouched.
            if (menuEvent.MenuUID == "DORBEFEN_Delivery_CreateVehicleInspectionMenu")
            {
                CreateVehicleInspection(menuEvent);
            }
        }

        private static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            var createDate = string.Empty;
            var documentNumber = string.Empty;
            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            // Only row 0 is read, which is the header of the delivery open on the form.
            var dbDataSource = dbDataSources.Item("ODLN");
            try
            {
                createDate = dbDataSource.GetValue("DocDate", 0);
                documentNumber = dbDataSource.GetValue("DocNum", 0);
            }
            finally
            {
                // This runs in a finally block so the COM objects are released even when reading a
                // value throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSource, dbDataSources, dataSources);
            }

            var newForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_VIC")
                .LoadForm(null);
            var vehicleInspection = (IVehicleInspection)UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.VehicleInspection);

            ((UIUDOBean)(vehicleInspection as UIUDOBean)).LoadFromForm(newForm);

            vehicleInspection.U_GRCode = documentNumber;
            vehicleInspection.U_ObjType = "15";
            // DocDate arrives as an eight-digit yyyyMMdd string, and any other shape makes
            // ParseExact throw FormatException.
            vehicleInspection.U_Created = DateTime.ParseExact(createDate, "yyyyMMdd", null);
            vehicleInspection.SetDefaultSeries();

            ((UIUDOBean)(vehicleInspection as UIUDOBean)).LoadToForm(newForm);
        }
    }
}
