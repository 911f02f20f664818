/*
 * Handles the DORBEFEN_Delivery_CreateVehicleInspectionMenu click on form type 140. It opens a
 * DORBEFEN_VIC form and prefills a new vehicle inspection from the delivery's ODLN DocNum and
 * DocDate.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    class DeliveryContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DORBEFEN_Delivery_CreateVehicleInspectionMenu")
            {
                CreateVehicleInspection(menuEvent);
            }
        }

        private static void CreateVehicleInspection(PMenuEvent menuEvent)
        {
            Form sapForm = menuEvent.CurrentForm;
            string date = string.Empty;
            string GRCode = string.Empty;
            DataSource SAPDataSource = sapForm.DataSources;
            DBDataSources SAPDBDataSources = SAPDataSource.DBDataSources;
            DBDataSource SAPDocumentDBDS = SAPDBDataSources.Item("ODLN");
            // The data source COM wrappers are released in finally, even if a read throws.
            try
            {
                date = SAPDocumentDBDS.GetValue("DocDate", 0);
                GRCode = SAPDocumentDBDS.GetValue("DocNum", 0);
            }
            finally
            {
                Memory.ReleaseComObject(SAPDocumentDBDS, SAPDBDataSources, SAPDataSource);
            }
            Form form = FormDispatcher.Dispatch("DORBEFEN_VIC").LoadForm();
            // The object reads the new form first, so the values set below overwrite the form's
            // own, and LoadToForm then writes the merged result back.
            IVehicleInspection vehicalInspection = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OVIC) as IVehicleInspection;

            (vehicalInspection as UIUDOBean).LoadFromForm(form);
            vehicalInspection.U_GRCode = GRCode;
            vehicalInspection.U_ObjType = "15";
            // DocDate comes back as an eight-digit year-month-day string. An empty or differently
            // shaped value makes ParseExact throw, which leaves the handler before LoadToForm.
            vehicalInspection.U_Created = DateTime.ParseExact(date, "yyyyMMdd", null);
            vehicalInspection.SetDefaultSeries();
            (vehicalInspection as UIUDOBean).LoadToForm(form);
        }
    }
}
