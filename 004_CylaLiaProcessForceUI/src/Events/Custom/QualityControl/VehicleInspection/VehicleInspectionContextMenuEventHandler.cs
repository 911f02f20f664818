/*
 * Handles context-menu clicks, after SAP processes them, on DORBEFEN_VehInsp forms. The menu UID
 * picks one of three actions: copying the form data, creating an activity, or opening the related
 * activities report. The last two first load a vehicle inspection from the open form, so its
 * DocNum and DocEntry match what the user sees. Creating an activity also looks up a card code
 * with an OPDN query keyed on that DocNum.
 */
using System;
using System.Windows.Forms;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
using CylaLia.ProcessForce.UI.Events.SAP.Activity;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    internal class VehicleInspectionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        private void CreateActivity(SAPbouiCOM.Form form)
        {
            string cardCode = string.Empty;
            IVehicleInspection vehicleInspection = (IVehicleInspection)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoVehicleInspection);

            // Fills the document from the form's current fields, so unsaved edits are included.
            vehicleInspection.LoadFromForm(form);
            
            // An inspection with no matching OPDN row yields an empty card code, which is still
            // passed on to the assigner.
            cardCode = GetCardCode("", vehicleInspection.DocNum);
            AcctivityAssigner.AssignActivity("DORBEFEN_VehInsp", vehicleInspection.DocNum.ToString(), vehicleInspection.DocEntry.ToString(), "", cardCode);
        }

        public static string GetCardCode(string token, int docNumGRPO)
        {
            try
            {
                var qm = new CylaLia.Core.DI.Database.QueryManager();
                // Selects CardCode from OPDN, filtered on DocNum; the single where field pairs
                // with docNumGRPO in ExecuteSimpleParameters.
                qm.SimpleTableName = "OPDN";
                qm.SetSimpleResultFields(new string[] { "CardCode" });
                qm.SetSimpleWhereFields(new string[] { "DocNum" });
                // Only the first row of the result is read; if several receipts share the DocNum,
                // the first one returned wins. Without a matching receipt the code is empty.
                using (var rs = qm.ExecuteSimpleParameters(token, docNumGRPO))
                {
                    if (rs.RecordCount == 0)
                        return string.Empty;
                    return rs.Fields.Item("CardCode").Value.ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OpenActivityReport(SAPbouiCOM.Form form)
        {
            // Both static fields are set before the report form is dispatched, so they already
            // hold this inspection's values when LoadForm runs.
            ActivityReportForm.DocType = "DORBEFEN_VehInsp";
            IVehicleInspection vehicleInspection = (IVehicleInspection)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoVehicleInspection);

            vehicleInspection.LoadFromForm(form);
            ActivityReportForm.DocEntry = vehicleInspection.DocEntry.ToString();

            CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ActivRpt").LoadForm(null);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The three UIDs differ, so at most one branch runs per click; any other menu does
                // nothing.
                if (menuEvent.MenuUID == "vehInsCopyMn")
                    FormDataDuplicator.Duplicate(menuEvent.CurrentForm);

                if (menuEvent.MenuUID.Equals("DORBEFEN_NewActivity"))
                    CreateActivity(menuEvent.CurrentForm);

                if (menuEvent.MenuUID.Equals("DORBEFEN_RelatedActivities"))
                    OpenActivityReport(menuEvent.CurrentForm);                
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
