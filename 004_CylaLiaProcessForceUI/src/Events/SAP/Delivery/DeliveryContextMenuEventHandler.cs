/*
 * Handles clicks on the delivery form's context menu. When the vehicle-inspection entry is chosen,
 * it reads the document number and date from the form's header data source and opens a new vehicle
 * inspection form. It fills a new inspection object with those values and writes it back to that
 * form. The menu UID compared here is the one the context menu initializer registers.
 */
using System;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;

using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal class DeliveryContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Only the vehicle-inspection entry is acted on, and every other menu click passes
                // through untouched.
                if (menuEvent.MenuUID == "DORBEFEN_Delivery_CreateVehicleInspectionMenu")
                {
                    CreateVehicleInspection(menuEvent);
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        private static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            var  grcodeValue = string.Empty;
            var  grDateValue = string.Empty;
            // The data source chain is kept in locals so the finally block can release each COM
            // wrapper even if reading a value throws.
            DataSource sources = form.DataSources;
            DBDataSources dBDataSources = sources.DBDataSources;
            DBDataSource dBDataSource = dBDataSources.Item("ODLN");
            try
            {
				// Row 0 is read, and the date comes back as a yyyyMMdd string, which the
				// ParseExact call below relies on.
				grDateValue = dBDataSource.GetValue("DocDate", 0);
				grcodeValue = dBDataSource.GetValue("DocNum", 0);
			}			
			finally
            {
						CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBDataSource,  dBDataSources, sources);
            }			
            string activeGR = grcodeValue;
            // The form is loaded before the inspection object exists because LoadFromForm takes
            // the object's starting state from it.
            var vehicleInspectionForm = global::CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm(null);

			var vehicleInspection = (IVehicleInspection) API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.VehicleInspection);
			vehicleInspection.LoadFromForm(vehicleInspectionForm);
			vehicleInspection.U_GRCode = activeGR;
			vehicleInspection.U_ObjType = "15";
            // ParseExact throws if the date is empty or not exactly eight yyyyMMdd digits, and the
            // form is left open unfilled.
            vehicleInspection.U_Created = DateTime.ParseExact(grDateValue, "yyyyMMdd", null);
            vehicleInspection.SetDefaultSeries();
			vehicleInspection.LoadToForm(vehicleInspectionForm);
		}
    }
}
